/*
 * Shows HTTP request entries held by a native backend, grouped per client host, as a table of ten
 * rows per page, and copies all entries to the clipboard. calcPageCount reads the per-host entry
 * counts from the backend once. Those counts drive paging, the mapping of a flat row index to a
 * host and entry index, and the export loops. updateModelObjects fills a fixed pool of row objects
 * for the current page, and createViewRows puts the used ones into the DataGrid. Every paging
 * handler changes curPageNo_ and then reruns the same refresh of data, rows, labels and button
 * states.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace frontend_wpf
{
	public partial class HttpPerClientRequestTargetsTablePage : PageFunction<UInt32>
	{
		private MainWindow mainWindow_ = null;
		// native pointer to the backend data
		private IntPtr backendHandle_;
		// entire number of entries
		private int entriesCount_;
		// number of pages to display all entries
		private int pageCount_;
		// number of entries on last page
		private int entriesOnLastPage_;
		// entry count per host being stored inside the backend
		private int[] perHostEntryCounts_;
		// array of model objects, will be inserted into DataGrid
		EntryViewModel[] modelObjects_ = null;
		
		/// <summary>
		/// Fixed page size; createModelObjects sizes the row pool from it, so changing it after
		/// construction would also need that pool rebuilt.
		/// </summary>
		private int entriesPerPage_ = 10;

		// current page number to display
		private int curPageNo_ = 0;
		// the current local copies from the backend data used for displaying the current page
		BackendIPv4Addr beIpv4Addr_ = new BackendIPv4Addr();
		/// <summary>
		/// The three backend structs are reused as buffers for every backend read, so their
		/// contents only reflect the most recent call.
		/// </summary>
		BackendHttpRequestTarget beHttpRequestTarget_ = new BackendHttpRequestTarget();
		BackendHttpUserAgent beHttpUserAgent_ = new BackendHttpUserAgent();
		
		public HttpPerClientRequestTargetsTablePage(MainWindow mainWindow, IntPtr backendHandle)
		{
			mainWindow_ = mainWindow;
			backendHandle_ = backendHandle;
			
			InitializeComponent();
			
			// Each reused struct is prepared by the backend before any later read fills it by
			// reference.
			BackendInterface.initIPv4Addr(ref beIpv4Addr_);
			BackendInterface.initHttpRequestTarget(ref beHttpRequestTarget_);
			BackendInterface.initHttpUserAgent(ref beHttpUserAgent_);
			
			// calcPageCount must run first, because the labels, the buttons, the model update and
			// the row creation all read pageCount_, entriesOnLastPage_ or perHostEntryCounts_,
			// which it sets.
			calcPageCount();
			// update all GUI elements
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
			
			// Row objects are created once for a full page and are then overwritten in place on
			// every page change.
			createModelObjects();
			updateModelObjects();
			addColumns();
			createViewRows();
			
			// With no entries there is nothing to export, so both clipboard buttons are disabled.
			if (entriesCount_ == 0)
			{
				buttonExportCsvToClipboard.IsEnabled = false;
				buttonExportJsonToClipboard.IsEnabled = false;
			}
		}
		
		public void setWindowTitle(string title)
		{
			Title = title;
		}
		public void setHeadlineText(string text)
		{
			lblTitle.Content = text;
		}
		
		private void updateEntryCountLabel()
		{
			lblEntryCount.Content = entriesCount_.ToString();
		}
		
		private void updateCurPageNoLabel()
		{
			// curPageNo_ is zero-based, so the label shows it plus one; with no pages it reads 0 /
			// 0 rather than 1 / 0.
			if (pageCount_ > 0)
			{
				lblCurrentPage.Content = "Page " + ( curPageNo_ + 1 ) + " / " + pageCount_;
			}
			else
			{
				lblCurrentPage.Content = "Page 0 / 0";
			}
		}
		
		/// <summary>
		/// Each column binds by property name to EntryViewModel, so renaming a property there
		/// requires changing the matching string here.
		/// </summary>
		private void addColumns()
		{
			DataGridTextColumn ipv4 = new DataGridTextColumn();
			ipv4.Header = "IPv4 Addr";
			ipv4.Binding = new Binding("IPv4AddrStr");
			dataGrid.Columns.Add(ipv4);
			
			DataGridTextColumn timestamp = new DataGridTextColumn();
			timestamp.Header = "Timestamp";
			timestamp.Binding = new Binding("TimestampStr");
			dataGrid.Columns.Add(timestamp);
			
			DataGridTextColumn hostHeaderValue = new DataGridTextColumn();
			hostHeaderValue.Header = "Host Header";
			hostHeaderValue.Binding = new Binding("HostHeader");
			dataGrid.Columns.Add(hostHeaderValue);
			
			DataGridTextColumn requestTarget = new DataGridTextColumn();
			requestTarget.Header = "Request Target";
			requestTarget.Binding = new Binding("RequestTarget");
			dataGrid.Columns.Add(requestTarget);
			
			DataGridTextColumn userAgent = new DataGridTextColumn();
			userAgent.Header = "User Agent";
			userAgent.Binding = new Binding("UserAgent");
			dataGrid.Columns.Add(userAgent);
		}
		
		private void createModelObjects()
		{
			modelObjects_ = new EntryViewModel[entriesPerPage_];
			for (int i = 0; i < entriesPerPage_; i++)
			{
				modelObjects_[i] = new EntryViewModel();
			}
		}
		/// <summary>
		/// EntryViewModel raises no change notifications, so after updateModelObjects rewrites the
		/// pooled objects, the grid's item list is cleared and refilled.
		/// </summary>
		private void createViewRows()
		{
			dataGrid.Items.Clear();
			if (pageCount_ == 0)
			{
				// early exit
				return;
			}
			// check for the case where entries_on_last_page > 0 AND the current page number being pageNoMax - 1
			int numEntries = ( ( entriesOnLastPage_ > 0 ) && ( curPageNo_ == ( pageCount_ - 1 ) ) ) ? entriesOnLastPage_ : entriesPerPage_;
			
			// Only the first numEntries pooled objects are added. On a short last page, the
			// remaining objects still hold values from an earlier page but are not shown.
			for (int i = 0; i < numEntries; i++)
			{
				dataGrid.Items.Add(modelObjects_[i]);
			}
		}
		
		private void calcPageCount()
		{
			// The host count and the per-host counts are read here only; the page does not query
			// them again afterwards.
			int hostCount = BackendInterface.backendGetHttpPerClientHostEntryHostCount(backendHandle_);
			perHostEntryCounts_ = new int[hostCount];
			
			entriesCount_ = 0;
			for (int i = 0; i < hostCount; i++)
			{
				// get the concrete entry count per client IP address
				perHostEntryCounts_[i] = BackendInterface.backendGetHttpPerClientHostEntryCountHostAt(backendHandle_, i);
				// accumulate the entry count per host
				entriesCount_ += perHostEntryCounts_[i];
				
			}
			
			// Example: 23 entries at 10 per page gives 23 / 10 = 2 full pages and a remainder of
			// 3, so pageCount_ becomes 3 and the last page shows 3 rows. With 20 entries the
			// remainder is 0 and the last page is full.
			pageCount_ = entriesCount_ / entriesPerPage_;
			entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
			if (entriesOnLastPage_ > 0)
				pageCount_++;
		}
		
		private void endisablePagingButtons()
		{
			buttonPrevPage.IsEnabled = false;
			buttonNextPage.IsEnabled = false;
			buttonFirstPage.IsEnabled = false;
			buttonLastPage.IsEnabled = false;
			
			if (pageCount_ > 0)
			{
				// ahead means earlier pages exist and behind means later pages exist. For example,
				// with 3 pages and page index 2, ahead is true and behind is false, so only the
				// backward buttons are enabled.
				bool ahead = curPageNo_ > 0;
				bool behind = curPageNo_ < ( pageCount_ - 1 );
				
				buttonFirstPage.IsEnabled = ahead;
				buttonTenPagesBackward.IsEnabled = ahead;
				buttonPrevPage.IsEnabled = ahead;
				
				buttonNextPage.IsEnabled = behind;
				buttonTenPagesForward.IsEnabled = behind;
				buttonLastPage.IsEnabled = behind;
			}
			else
			{
				buttonFirstPage.IsEnabled = false;
				buttonTenPagesBackward.IsEnabled = false;
				buttonPrevPage.IsEnabled = false;
				
				buttonNextPage.IsEnabled = false;
				buttonTenPagesForward.IsEnabled = false;
				buttonLastPage.IsEnabled = false;
			}
		}
		
		
		/// <summary>
		/// Walks the cached per-host counts, subtracting each one until the flat index is used up.
		/// Example with counts {3, 2} and index 4: 4-3=1 moves to host 1, then 1-2=-1 moves to host
		/// 2. The negative result steps back to host 1 and gives entry 2 + (-1) = 1. Index 3
		/// reaches exactly 0 after host 0, giving host 1, entry 0. Callers pass an index below the
		/// total entry count.
		/// </summary>
		private void calcHostAndEntryIndexFromFlatIndex(out int hostIndexOut, out int entryIndexOut, int index)
		{
			int hostIndex = 0;
			
			int indexTmp = index;
			while (indexTmp > 0)
			{
				// subtract the number of entries of the current host
				indexTmp -= perHostEntryCounts_[hostIndex];
				// move to next host
				hostIndex++;
			}
			// check if indexTmp is below 0
			hostIndexOut = indexTmp < 0 ? hostIndex - 1 : hostIndex;
			entryIndexOut = indexTmp < 0 ? perHostEntryCounts_[hostIndex - 1] + indexTmp : 0;
		}
		
		private void updateModelObjects()
		{
			if (pageCount_ == 0)
				return;

			StringBuilder strBldr = new StringBuilder(32);
			
			int numEntries = ( ( entriesOnLastPage_ > 0 ) && ( curPageNo_ == ( pageCount_ - 1 ) ) ) ? entriesOnLastPage_ : entriesPerPage_;
			for (int i = 0; i < numEntries; i++)
			{
				// Flat index across all hosts in backend order; for example, page index 2 and row
				// 4 give 2 * 10 + 4 = 24.
				int index = curPageNo_ * entriesPerPage_ + i;
				
				int hostIndex, entryIndex;
				calcHostAndEntryIndexFromFlatIndex(out hostIndex, out entryIndex, index);
				
				// The backend writes the timestamp text into strBldr, with its capacity of 32
				// passed as the buffer size, and fills the reused structs by reference.
				BackendInterface.backendGetHttpPerClientHostEntryAt(backendHandle_, ref beIpv4Addr_, strBldr, strBldr.Capacity, ref beHttpRequestTarget_, ref beHttpUserAgent_, hostIndex, entryIndex);
				
				modelObjects_[i].IPv4AddrStr = Utils.formatIpv4Addr(beIpv4Addr_.addr);
				modelObjects_[i].TimestampStr = strBldr.ToString();
				modelObjects_[i].HostHeader = beHttpRequestTarget_.hostHeaderVal;
				modelObjects_[i].RequestTarget = beHttpRequestTarget_.requestTarget;
				modelObjects_[i].UserAgent = beHttpUserAgent_.userAgent;
			}
		}
		
		
		/// <summary>
		/// Plain row holder for the grid; its property names are the binding paths set in
		/// addColumns.
		/// </summary>
		private class EntryViewModel{
			
			public string IPv4AddrStr
			{
				get;
				set;
			}
			public string TimestampStr
			{
				get;
				set;
			}
			public string HostHeader
			{
				get;
				set;
			}
			public string RequestTarget
			{
				get;
				set;
			}
			public string UserAgent
			{
				get;
				set;
			}
		}
		
		void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			
		}
		
		void buttonFirstPage_Click(object sender, RoutedEventArgs e)
		{
			curPageNo_ = 0;
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonTenPagesBackward_Click(object sender, RoutedEventArgs e)
		{
			// Clamped at the first page, so from page index 4 it goes to 0.
			curPageNo_ = Math.Max(0, curPageNo_ - 10);
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonPrevPage_Click(object sender, RoutedEventArgs e)
		{
			// Keeps curPageNo_ from going negative, independent of the button's enabled state.
			if (curPageNo_ == 0)
				return;
			curPageNo_--;
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonNextPage_Click(object sender, RoutedEventArgs e)
		{
			if (!(curPageNo_ < pageCount_))
				return;
			curPageNo_++;
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
		{
			// Clamped to the last page index; for example, from index 7 with 12 pages it goes to
			// 11 rather than 17.
			curPageNo_ = Math.Min(curPageNo_ + 10, pageCount_ - 1);
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonLastPage_Click(object sender, RoutedEventArgs e)
		{
			// With no pages, the current page stays at index 0.
			curPageNo_ = pageCount_ > 0 ? ( pageCount_ - 1 ) : 0;
			
			updateModelObjects();
			createViewRows();
			updateEntryCountLabel();
			updateCurPageNoLabel();
			endisablePagingButtons();
		}
		
		void buttonEntryFilter_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		void buttonRemoveEntryFilter_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		void radiobuttonCaseSensitive_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		void radiobuttonCaseInsensitive_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		void buttonFilterFromScratchSpaceHost_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		void buttonFilterFromScratchSpaceReqTarget_Click(object sender, RoutedEventArgs e)
		{
			
		}
		
		static private readonly Action EmptyDelegate = delegate() { };
		
		private static string jsonEscape(string value)
		{
			// UnsafeRelaxedJsonEscaping escapes quotes, backslashes and control characters but
			// leaves characters such as < > & and non-ASCII text as they are, so the copied output
			// stays readable.
			return JsonEncodedText.Encode(value, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
		}
		
		void buttonExportToClipboard_Click(object sender, RoutedEventArgs e)
		{
			// Both export buttons share this handler; the sender decides between tab-separated
			// lines and a JSON document.
			bool csv = sender == buttonExportCsvToClipboard;
			
			StringBuilder strBldr = new StringBuilder();
			StringBuilder timestampStr = new StringBuilder(32);
			if (!csv)
			{
				strBldr.Append("{\n\t\"httpPerClientRequestTargets\" : [\n");
			}
			
			// The total is needed in advance so that the JSON loop can tell which object is last
			// and leave out its trailing comma.
			int totalEntryCount = 0;
			for (int i = 0; i < perHostEntryCounts_.Length; i++)
			{
				totalEntryCount += perHostEntryCounts_[i];
			}
			
			int curGlobalIndex = 0;
			// Unlike the table, export walks every host and every entry directly instead of only
			// the current page.
			for (int hostIndex = 0; hostIndex < perHostEntryCounts_.Length; hostIndex++)
			{
				for (int entryIndex = 0; entryIndex < perHostEntryCounts_[hostIndex]; entryIndex++)
				{
					BackendInterface.backendGetHttpPerClientHostEntryAt(backendHandle_, ref beIpv4Addr_, timestampStr, timestampStr.Capacity, ref beHttpRequestTarget_, ref beHttpUserAgent_, hostIndex, entryIndex);
					
					if (csv)
					{
						strBldr.Append(Utils.formatIpv4Addr(beIpv4Addr_.addr));
						strBldr.Append("\t");
						strBldr.Append(timestampStr.ToString());
						strBldr.Append("\t");
						strBldr.Append(beHttpRequestTarget_.hostHeaderVal);
						strBldr.Append("\t");
						strBldr.Append(beHttpRequestTarget_.requestTarget);
						strBldr.Append("\t");
						strBldr.Append(beHttpUserAgent_.userAgent);
						strBldr.Append("\n");
					}
					else
					{
						strBldr.Append("\t\t{\n\t\t\t\"clientIp\": \"");
						strBldr.Append(Utils.formatIpv4Addr(beIpv4Addr_.addr));
						strBldr.Append("\",\n\t\t\t\"timestamp\": \"");
						strBldr.Append(timestampStr.ToString());
						strBldr.Append("\",\n\t\t\t\"hostHeaderValue\": \"");
						strBldr.Append(jsonEscape(beHttpRequestTarget_.hostHeaderVal));
						strBldr.Append("\",\n\t\t\t\"requestTarget\": \"");
						strBldr.Append(jsonEscape(beHttpRequestTarget_.requestTarget));
						strBldr.Append("\",\n\t\t\t\"userAgent\": \"");
						strBldr.Append(jsonEscape(beHttpUserAgent_.userAgent));
						strBldr.Append("\"\n");
						
						// Every object except the last gets a trailing comma; for example, with 3
						// entries, the objects at indices 0 and 1 end with },.
						if (curGlobalIndex < totalEntryCount - 1)
						{
							strBldr.Append("\t\t},\n");
						}
						else
						{
							strBldr.Append("\t\t}\n");
						}
						curGlobalIndex++;
					}
				
				}
			}
			
			if (!csv)
			{
				strBldr.Append("\t]\n" + "}\n");
			}
			// The whole built text is placed on the clipboard in one call.
			Clipboard.SetText(strBldr.ToString());
		}
	}
} 
