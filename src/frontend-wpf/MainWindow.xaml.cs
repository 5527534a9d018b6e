/*
 * Hosts the application's main frame and acts as the hub that every page calls back into: each
 * navigation callback builds a page, hands it this window and the backend handle, and shows it in
 * mainFrame, usually after recording where the user is in state_. Capture file parsing runs on a
 * BackgroundWorker whose backend callbacks report progress to, and poll pause or cancel flags
 * from, the shared progressDialog_; when the worker completes, the frame is cleared and the menu
 * buttons are enabled again. A single ScratchSpace holds scalar and list entries, exposed to pages
 * through index-based and key-based accessors. Multi-step scratch space add and edit flows carry
 * their progress between callbacks in addEditListEntryActive_ and the two key fields. state_ also
 * records which list page asked for a scratch space filter, so the confirm and cancel callbacks
 * can rebuild that same page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace frontend_wpf
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		//
		// ---- types ----
		//

		private class CaptureFilesParsingProgress
		{
			/// <summary>
			/// Filled from the backend's progress callback on the worker thread.
			/// backgroundCaptureFileParsingProgress passes denominator before numerator to the
			/// dialog's updateProgress, so that call takes its arguments in a different order than
			/// this constructor.
			/// </summary>
			public ulong numerator;
			public ulong denominator;
			public uint packetsParsed;
			public string currentFilePath;

			/// <summary>
			/// Private, so code outside this nested class can only create an instance through the
			/// four-value constructor.
			/// </summary>
			private CaptureFilesParsingProgress()
			{ }

			public CaptureFilesParsingProgress(ulong numerator, ulong denominator, uint packetsParsed, string currentFilePath)
			{
				this.numerator = numerator;
				this.denominator = denominator;
				this.packetsParsed = packetsParsed;
				this.currentFilePath = currentFilePath;
			}
		}

		/// <summary>
		/// Passed in by the IPv4 menu page to ipv4Menu_clickedIPv4AddrListType. Every value except
		/// MulticastAddresses maps to an IpAddressesTablePage list type and an IPV4_ADDRESSES_*
		/// state.
		/// </summary>
		public enum eAddrListType
		{
			SourceAddresses,
			DestAddresses,
			SourceAndDestAddresses,
			SourceOnlyAddresses,
			DestOnlyAddresses,
			MulticastAddresses
		};

		/// <summary>
		/// Mirrors ScratchSpace.eEntryType for pages, with UNDEFINED added for an index past the
		/// end or a key that is not present.
		/// </summary>
		public enum eScratchSpaceEntryType
		{
			UNDEFINED,
			SCALAR,
			LIST
		};

		/// <summary>
		/// scratchSpaceAddEditScalarEntryConfirmed branches on this value. KEYMOD_VALUEFIXED is the
		/// branch that continues the list-add flow when addEditListEntryActive_ is set.
		/// </summary>
		public enum eScratchSpaceAddEditScalarEntryType
		{
			KEYMOD_VALUEMOD,    // Key is modifiable, Value is modifiable -> "New Entry"
			KEYFIXED_VALUEMOD,  // Key is fixed, Value is modifiable -> "Modify Entry"
			KEYMOD_VALUEFIXED   // Key is modifiable, Value is fixed -> "Modify Entry"
		};

		/// <summary>
		/// Assigned by the navigation callbacks. It is read by ipAddressesTable_selectedIPv4Addr,
		/// scratchSpaceSelectEntryConfirmed, scratchSpaceSelectEntryCanceled and
		/// clickedIpAddressesTablePageFilterFromScratchspace to decide what to show next. Several
		/// callbacks, such as the TCP and HTTP menu ones, do not assign it, so it can still hold an
		/// earlier value.
		/// </summary>
		private enum eState
		{
			MAINMENU,

			LAYER2_MENU,
			LAYER2_ETHSTATS,
			LAYER2_ETH_GENERALSTATS,
			LAYER2_ETH_FRAMESIZE_HISTO,
			LAYER2_ETH_ADDRESSES_SEEN,
			LAYER2_ETH_SOURCE_ADDRESSES_SEEN,
			LAYER2_ETH_DEST_ADDRESSES_SEEN,
			LAYER2_ETH_SOURCE_MULTIBCAST_ADDRESSES_SEEN,
			LAYER2_ETH_DEST_MULTIBCAST_ADDRESSES_SEEN,
			LAYER2_LINUXCOOKEDSTATS,
			LAYER2_LINUXCOOKED_FRAMESIZE_HISTO,
			LAYER2_ARPSTATS,
			LAYER2_ARP_ADDRESSMAPPINGS,
			LAYER2_ARP_ADDRESSMAPPINGS_PERADDRSTATS,

			IP_SUMMARY,
			IPV4_MENU,
			IPV4_ADDRESSES_SOURCE,
			IPV4_ADDRESSES_SOURCE_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_SOURCE
			IPV4_ADDRESSES_SOURCE_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_SOURCE
			IPV4_ADDRESSES_DEST,
			IPV4_ADDRESSES_DEST_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_DEST
			IPV4_ADDRESSES_DEST_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_DEST_CHOOSEFILTER
			IPV4_ADDRESSES_DEST_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_DEST_CHOOSEFILTER
			IPV4_ADDRESSES_SOURCEANDDEST,
			IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_SOURCEANDDEST
			IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER
			IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER
			IPV4_ADDRESSES_SOURCEONLY,
			IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_SOURCEONLY
			IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER
			IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER
			IPV4_ADDRESSES_DESTONLY,
			IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_DESTONLY
			IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER
			IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER
			IPV4_ADDRESSES_MULTICAST,
			IPV4_ADDRESSES_MULTICAST_CHOOSEFILTER,  // sub state of IPV4_ADDRESSES_MULTICAST
			IPV4_ADDRESSES_MULTICAST_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_MULTICAST_CHOOSEFILTER
			IPV4_ADDRESSES_MULTICAST_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of IPV4_ADDRESSES_MULTICAST_CHOOSEFILTER
			/// <summary>
			/// Steps of the two-address selection: CHOOSEADDR1 waits for the first address,
			/// CHOOSEADDR2 for the second, and STATS is set once the statistics window has been
			/// opened.
			/// </summary>
			IPV4_INTERADDR_CHOOSEADDR1,
			IPV4_INTERADDR_CHOOSEADDR2,
			IPV4_INTERADDR_STATS,

			DNSNAMES_QUERIED,  // queried DNS names
			DNSNAMES_RESOLVED,  // ipv4 addresses
			DNSNAMES_UNRESOLVED,  // unresolved names

			HTTP_SUMMARY,
			HTTP_REQTARGETS,
			HTTP_REQTARGETS_HOST_CHOOSEFILTER,
			HTTP_REQTARGETS_HOST_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of HTTP_REQTARGETS_HOST_CHOOSEFILTER
			HTTP_REQTARGETS_HOST_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of HTTP_REQTARGETS_HOST_CHOOSEFILTER
			HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER,
			HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER_ADDSCRATCHSPACEENTRY,  // sub state of HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER
			HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER_EDITSCRATCHSPACEENTRY,  // sub state of HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER
			HTTP_USERAGENTS
		};


		//
		// ---- member variables ----
		//

		nint backendHandle_;
		/// <summary>
		/// Starts at MAINMENU and is only changed on the UI thread, in the callbacks below.
		/// </summary>
		eState state_ = eState.MAINMENU;
		/// <summary>
		/// Keeps the first address chosen for inter-address statistics until the second one is
		/// picked. It is initialized through the backend in the constructor.
		/// </summary>
		BackendIPv4Addr ipv4TempAddr_;
		/// <summary>
		/// Created anew for each parsing run. Besides the UI thread, the worker thread reads it
		/// through the pause and cancel callbacks and again after parsing returns.
		/// </summary>
		ProgressDialog progressDialog_;

		// a single ScratchSpace is used globally
		ScratchSpace scratchSpace_ = new ScratchSpace();

		bool addEditListEntryActive_ = false;  // used to select the "correct" behavior of scratch space window for lists
		/// <summary>
		/// Written by scratchSpaceAddEditScalarEntryConfirmed when the list-add flow is active. It
		/// is read by scratchSpaceEditListConfirmed and scratchSpaceEditListEntryConfirmed as the
		/// key under which the new list is stored.
		/// </summary>
		string scratchSpaceAddListEntryKey_;  // used to attach newly created list to a key in scratch space
		/// <summary>
		/// Written by clickedScratchSpaceEditEntry for list entries.
		/// scratchSpaceEditListEntryConfirmed uses it in its modify branch.
		/// </summary>
		string scratchSpaceEditListEntryKey_;  // key of entry to be edited


		//
		// ---- functions ----
		//
		public MainWindow()
		{
			// Must run first, because it creates the XAML-declared buttons that are disabled at
			// the end of this constructor.
			InitializeComponent();

			// This handle is passed to every backend call and to every page that queries parsed
			// data.
			backendHandle_ = BackendInterface.backendInit();

			ipv4TempAddr_ = new BackendIPv4Addr();
			// Passed by ref so the backend can fill in the struct's initial contents.
			BackendInterface.initIPv4Addr(ref ipv4TempAddr_);

			updateWindowTitle();

			// Nothing has been parsed yet, so the analysis buttons stay disabled until
			// backgroundCaptureFileParsingCompleted enables them. The Start and ScratchSpace
			// buttons are not touched by this call and keep their XAML state.
			actOrDeactAllImplementedMainMenuButtonsExceptStartAndScratchSpace(false);
		}

		public int getScratchSpaceEntryCount()
		{
			return scratchSpace_.entryCount();
		}

		/// <summary>
		/// Walks every entry and counts those whose ScratchSpace type matches. UNDEFINED matches
		/// neither branch, so it returns 0. For example, with entries [SCALAR, LIST, SCALAR],
		/// SCALAR gives 2 and LIST gives 1.
		/// </summary>
		public int getScratchSpaceEntryCountFilteredByType(
			eScratchSpaceEntryType type)
		{
			int count = 0;
			int entryCount = scratchSpace_.entryCount();

			if (type == eScratchSpaceEntryType.SCALAR)
			{
				for (int i = 0; i < entryCount; i++)
				{
					if (scratchSpace_.entryTypeAt(i) == ScratchSpace.eEntryType.SCALAR)
					{
						count++;
					}
				}
			}
			else if (type == eScratchSpaceEntryType.LIST)
			{
				for (int i = 0; i < entryCount; i++)
				{
					if (scratchSpace_.entryTypeAt(i) == ScratchSpace.eEntryType.LIST)
					{
						count++;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// The index counts scalar entries only, skipping list entries. For example, with entries
		/// [SCALAR "a", LIST "b", SCALAR "c"], index 1 skips "b" and returns "c".
		/// </summary>
		public void getScratchSpaceEntryFilteredByTypeScalarAt(
			out string entryNameOut,
			out string entryValueOut,
			int index)
		{
			int entryCount = scratchSpace_.entryCount();

			int count = 0;
			for (int i = 0; i < entryCount; i++)
			{
				if (scratchSpace_.entryTypeAt(i) == ScratchSpace.eEntryType.SCALAR)
				{
					// count is the number of scalar entries passed so far, so it equals index
					// exactly at the wanted entry.
					if (count == index)
					{
						entryNameOut = scratchSpace_.entryKeyAt(i);
						entryValueOut = scratchSpace_.entryScalarValAt(i);
						return;
					}
					else
					{
						count++;
					}
				}
			}

			// Reached when index is at or beyond the number of scalar entries. Both outputs become
			// empty strings rather than null.
			entryNameOut = "";
			entryValueOut = "";
			return;
		}

		/// <summary>
		/// Same walk as the scalar variant, but over list entries. It returns only the key and
		/// yields an empty string when the index is past the last list entry.
		/// </summary>
		public void getScratchSpaceEntryFilteredByTypeListAt(
			out string entryNameOut,
			int index)
		{
			int entryCount = scratchSpace_.entryCount();

			int count = 0;
			for (int i = 0; i < entryCount; i++)
			{
				if (scratchSpace_.entryTypeAt(i) == ScratchSpace.eEntryType.LIST)
				{
					if (count == index)
					{
						entryNameOut = scratchSpace_.entryKeyAt(i);
						return;
					}
					else
					{
						count++;
					}
				}
			}

			entryNameOut = "";
			return;
		}

		/// <summary>
		/// Any ScratchSpace type other than SCALAR is reported as LIST. An index at or beyond the
		/// count gives UNDEFINED.
		/// </summary>
		public eScratchSpaceEntryType getScratchSpaceEntryTypeAt(int index)
		{
			if (index < scratchSpace_.entryCount())
			{
				var type = scratchSpace_.entryTypeAt(index);
				if (type == ScratchSpace.eEntryType.SCALAR)
					return eScratchSpaceEntryType.SCALAR;
				else
					return eScratchSpaceEntryType.LIST;
			}
			else
				return eScratchSpaceEntryType.UNDEFINED;
		}

		/// <summary>
		/// Returns the key for an entry of either type, but the value only for a scalar; a list
		/// entry yields a null value. Unlike the filtered variants, an index past the end gives
		/// null for both outputs, not empty strings.
		/// </summary>
		public void getScratchSpaceEntryScalarValueAt(
			out string entryNameOut,
			out string entryValueOut,
			int index)
		{
			if (index < scratchSpace_.entryCount())
			{
				entryNameOut = scratchSpace_.entryKeyAt(index);
				var entryType = scratchSpace_.entryTypeAt(index);
				entryValueOut = (entryType == ScratchSpace.eEntryType.SCALAR ?
					scratchSpace_.entryScalarValAt(index) : null);
			}
			else
			{
				entryNameOut = null;
				entryValueOut = null;
			}
		}

		/// <summary>
		/// Counterpart of the scalar getter. A scalar entry yields a null list, and an index past
		/// the end makes both outputs null.
		/// </summary>
		public void getScratchSpaceEntryListValueAt(
			out string entryNameOut,
			out List<string> entryValueOut,
			int index)
		{
			if (index < scratchSpace_.entryCount())
			{
				entryNameOut = scratchSpace_.entryKeyAt(index);
				var entryType = scratchSpace_.entryTypeAt(index);
				entryValueOut = (entryType == ScratchSpace.eEntryType.LIST ?
					scratchSpace_.entryListValAt(index) : null);
			}
			else
			{
				entryNameOut = null;
				entryValueOut = null;
			}
		}

		/// <summary>
		/// Forwards directly, so whatever ScratchSpace.addScalarEntry does with an existing key
		/// also applies here.
		/// </summary>
		public void addScratchSpaceScalarEntry(
			string entryKey,
			string entryValue)
		{
			scratchSpace_.addScalarEntry(entryKey, entryValue);
		}

		public void addScratchSpaceListEntry(
			string entryKey,
			List<string> entryValue)
		{
			scratchSpace_.addListEntry(entryKey, entryValue);
		}

		/// <summary>
		/// hasKey is checked first, so entryTypeForKey is only reached for keys that exist. A
		/// missing key reports UNDEFINED.
		/// </summary>
		public eScratchSpaceEntryType getScratchSpaceEntryTypeForKey(
			string entryKey)
		{
			if (!scratchSpace_.hasKey(entryKey))
				return eScratchSpaceEntryType.UNDEFINED;

			var entryType = scratchSpace_.entryTypeForKey(entryKey);
			if (entryType == ScratchSpace.eEntryType.SCALAR)
				return eScratchSpaceEntryType.SCALAR;
			else
				return eScratchSpaceEntryType.LIST;
		}

		/// <summary>
		/// No existence or type check is made here. clickedScratchSpaceEditEntry confirms the entry
		/// is a scalar before calling this.
		/// </summary>
		public string getScratchSpaceScalarValueForKey(string entryKey)
		{
			return scratchSpace_.getScalarEntry(entryKey);
		}

		public List<string> getScratchSpaceListValueForKey(string entryKey)
		{
			return scratchSpace_.getListEntry(entryKey);
		}

		public void modifyScratchSpaceScalarEntry(
			string entryKey,
			string newEntryValue)
		{
			scratchSpace_.modifyScalarEntry(entryKey, newEntryValue);
		}

		public void modifyScratchSpaceListEntry(
			string entryKey,
			List<string> entryValue)
		{
			scratchSpace_.modifyListEntry(entryKey, entryValue);
		}

		public void removeScratchSpaceEntry(
			string entryKey)
		{
			scratchSpace_.removeEntry(entryKey);
		}

		//
		// ---- private functions ----
		//
	
		void updateWindowTitle()
		{ }

		void actOrDeactAllMainMenuAndNaviButtons(bool enable)
		{
			actOrDeactAllImplementedMainMenuButtonsExceptStartAndScratchSpace(enable);
		}

		/// <summary>
		/// Switches every main menu button, including Start and ScratchSpace, in a single call.
		/// </summary>
		void actOrDeactAllMainMenuButtons(bool enable)
		{
			buttonMainMenuCaptureStats.IsEnabled = enable;
			buttonMainMenuLayer2.IsEnabled = enable;
			buttonMainMenuIp.IsEnabled = enable;
			buttonMainMenuTcp.IsEnabled = enable;
			buttonMainMenuUdp.IsEnabled = enable;
			buttonMainMenuDns.IsEnabled = enable;
			buttonMainMenuSnmp.IsEnabled = enable;
			buttonMainMenuDhcp.IsEnabled = enable;
			buttonMainMenuHttp.IsEnabled = enable;

			buttonMainMenuStart.IsEnabled = enable;
			buttonMainMenuScratchSpace.IsEnabled = enable;
		}

		/// <summary>
		/// When disabling, all nine analysis buttons are turned off. When enabling, only Layer2,
		/// Ip, Tcp, Dns and Http are turned on; CaptureStats, Udp, Snmp and Dhcp keep their current
		/// state, so once disabled they stay disabled.
		/// </summary>
		void actOrDeactAllImplementedMainMenuButtonsExceptStartAndScratchSpace(bool enable)
		{
			if (!enable)
			{
				buttonMainMenuCaptureStats.IsEnabled = enable;
			}
			buttonMainMenuLayer2.IsEnabled = enable;
			buttonMainMenuIp.IsEnabled = enable;
			buttonMainMenuTcp.IsEnabled = enable;

			if (!enable)
			{
				buttonMainMenuUdp.IsEnabled = enable;
			}
			buttonMainMenuDns.IsEnabled = enable;

			if (!enable)
			{
				buttonMainMenuSnmp.IsEnabled = enable;
				buttonMainMenuDhcp.IsEnabled = enable;
			}
			buttonMainMenuHttp.IsEnabled = enable;
		}

		void actOrDeactAllNaviButtons(bool enable)
		{ }

		void MainNavi_CaptureStats_Click(object sender, RoutedEventArgs e)
		{
			// Placeholder response for a capture statistics view that has no page.
			MessageBox.Show("n.i.y");
		}

		void MainNavi_Ip_Click(object sender, RoutedEventArgs e)
		{
			// state_ is set before navigating, so page callbacks that read it see the new section.
			state_ = eState.IP_SUMMARY;

			// Pages receive this window so they can call its public callbacks, and receive the
			// handle so they can query the backend.
			var page = new IpSummaryPage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		void MainNavi_Layer2_Click(object sender, RoutedEventArgs e)
		{
			state_ = eState.LAYER2_MENU;

			var page = new Layer2MenuPage(this);
			mainFrame.Navigate(page);
		}

		void MainNavi_Tcp_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the Ip and Layer2 handlers, this leaves state_ unchanged.
			var page = new TcpMenuPage(this);
			mainFrame.Navigate(page);
		}

		void MainNavi_Dns_Click(object sender, RoutedEventArgs e)
		{
			var page = new DnsSummaryPage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		void MainNavi_Http_Click(object sender, RoutedEventArgs e)
		{
			var page = new HttpMenuPage(this);
			mainFrame.Navigate(page);
		}

		void MainNavi_Start_Click(object sender, RoutedEventArgs e)
		{
			// The chosen file list comes back through clickedChooseCaptureFilesStartParsing.
			var page = new ChooseCaptureFiles(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Runs on the BackgroundWorker's thread. It registers every file or pattern with the
		/// backend, wires the progress, pause and cancel callbacks into a parsing context, and then
		/// blocks in the backend parse until it returns.
		/// </summary>
		void backgroundDoCaptureFilesParsing(object sender, DoWorkEventArgs e)
		{
			// RunWorkerAsync passed the list from clickedChooseCaptureFilesStartParsing as the
			// argument.
			var fileSpecs = e.Argument as List<ChooseCaptureFiles.EntryViewModel>;

			foreach (var fileSpec in fileSpecs)
			{
				// A pattern entry is joined to its folder with Path.Combine; for example, folder
				// "C:\caps" and pattern "*.pcap" give "C:\caps\*.pcap". A plain file entry is
				// passed as its path alone.
				if (fileSpec.Type == ChooseCaptureFiles.EntryViewModel.eType.TYPE_PATTERN)
				{
					BackendInterface.backendAddCaptureFilesPattern(
						backendHandle_, System.IO.Path.Combine(fileSpec.FilePath, fileSpec.Pattern));
				}
				else
					BackendInterface.backendAddCaptureFile(
						backendHandle_, fileSpec.FilePath);
			}

			BackendInterface.BackendParsingCtx ctx = new BackendInterface.BackendParsingCtx();
			// The context is initialized first, and the three callbacks are assigned on top of
			// that.
			BackendInterface.initBackendParsingCtx(ref ctx);

			// Called by the backend on the worker thread. ReportProgress hands the data to the UI
			// thread through UserState. The percentage is always 0 because the dialog works from
			// the numerator and denominator instead.
			ctx.cbProgress =
				(nint handle,
				 ulong numerator,
				 ulong denominator,
				 uint packetsParsed,
				 string currentFilePath) =>
				{
					var progress = new CaptureFilesParsingProgress(
						numerator, denominator, packetsParsed, currentFilePath);
					(sender as BackgroundWorker).ReportProgress(0, progress);
				};

			// Polled by the backend during parsing. Both this and the cancel callback read the
			// dialog's flags from the worker thread.
			ctx.cbIsPaused =
				(nint handle) =>
				{
					return progressDialog_.isPaused();
				};

			ctx.cbIsCanceled =
				(nint handle) =>
				{
					return progressDialog_.isCanceled();
				};

			// Blocks this thread until parsing ends, whether by finishing or by cancellation seen
			// through cbIsCanceled.
			var res = BackendInterface.backendParseCaptureFilesWithContext(
				backendHandle_, ref ctx);
			// A canceled run reports 0 whatever the backend returned. Otherwise the backend's
			// result becomes e.Result for the completion handler.
			if (!progressDialog_.isCanceled())
			{
				e.Result = res;
			}
			else
			{
				e.Result = 0;
			}
		}

		/// <summary>
		/// Raised on the UI thread, so updating the dialog's controls here is allowed. Reports
		/// without UserState are ignored.
		/// </summary>
		void backgroundCaptureFileParsingProgress(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState != null)
			{
				CaptureFilesParsingProgress progress =
					(CaptureFilesParsingProgress)e.UserState;

				progressDialog_.updateProgress(
					progress.denominator, progress.numerator, progress.packetsParsed);
				// A null or empty path leaves the previously shown file name in place.
				if (progress.currentFilePath != null && progress.currentFilePath.Length > 0)
				{
					progressDialog_.updateCurrentFilePath(progress.currentFilePath);
				}
			}
		}

		void backgroundCaptureFileParsingCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Shows the value DoWork placed in e.Result: the backend result, or 0 after a cancel.
			System.Windows.MessageBox.Show("backend parsing returned: " + e.Result);

			// Navigating to a null Uri removes the progress dialog from the frame.
			mainFrame.Navigate((Uri)null);  // clear frame
			// Undoes the disabling done when parsing started, subject to the enable rules of
			// actOrDeactAllImplementedMainMenuButtonsExceptStartAndScratchSpace.
			actOrDeactAllMainMenuAndNaviButtons(true);
		}

		void MainNavi_ScratchSpace_Click(object sender, RoutedEventArgs e)
		{
			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		void MainNavi_About_Click(object sender, RoutedEventArgs e)
		{
			var page = new AboutDlg();
			page.setFrontendVersionString(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
			page.initialize();
			mainFrame.Navigate(page);
		}

		// chooseCaptureFiles callbacks
		public void clickedChooseCaptureFilesStartParsing(
			List<ChooseCaptureFiles.EntryViewModel> fileSpecs)
		{
			// An empty list only shows a message. No button is disabled and no worker is started.
			if (fileSpecs.Count == 0)
			{
				MessageBox.Show(
					"List of files to be parsed is empty.", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				// Disabled so the user cannot switch sections while the background parse is
				// running. backgroundCaptureFileParsingCompleted enables them again.
				actOrDeactAllMainMenuAndNaviButtons(false);

				// show progress dlg
				progressDialog_ = new ProgressDialog(this);
				progressDialog_.progressBar.Minimum = 0.0;
				progressDialog_.progressBar.Maximum = uint.MaxValue;  // assume 4Gbytes is enough for now
				mainFrame.Navigate(progressDialog_);

				// push backend parsing into background thread
				var backgroundWorker = new BackgroundWorker();

				backgroundWorker.WorkerReportsProgress = true;
				// Cancellation actually reaches the backend through the cbIsCanceled callback
				// reading progressDialog_.
				backgroundWorker.WorkerSupportsCancellation = true;

				// All three handlers are attached before RunWorkerAsync, so no event raised by the
				// worker is missed.
				backgroundWorker.DoWork += new DoWorkEventHandler(
					backgroundDoCaptureFilesParsing);
				backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(
					backgroundCaptureFileParsingProgress);
				backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
					backgroundCaptureFileParsingCompleted);

				backgroundWorker.RunWorkerAsync(fileSpecs);
			}
		}

		// main menu callbacks
		public void ipSummary_clickedIPv4AddrList()
		{
			// IPV4_MENU is recorded before the IPv4 menu page is shown.
			state_ = eState.IPV4_MENU;

			var page = new Ipv4MenuPage(this);
			mainFrame.Navigate(page);
		}

		// layer2 menu callbacks
		public void layer2Menu_clickedEthStats()
		{
			// From here on, each layer 2 callback records its state and then shows the matching
			// page.
			state_ = eState.LAYER2_ETHSTATS;

			var page = new EthernetMenuPage(this);
			mainFrame.Navigate(page);
		}

		public void ethernetMenu_clickedGeneralEthStats()
		{
			state_ = eState.LAYER2_ETH_GENERALSTATS;

			var page = new EthernetGeneralStatsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void ethernetGeneralStats_clickedEthernetFrameSizeHisto()
		{
			state_ = eState.LAYER2_ETH_FRAMESIZE_HISTO;

			// The same histogram page serves both Ethernet and Linux cooked mode, selected by the
			// layer 2 type; only the headline differs.
			var page = new FrameSizeHistoPage(
				this, backendHandle_, FrameSizeHistoPage.eLayer2Type.ETHERNET);
			page.setHeadlineText("Ethernet Frame Size Histogram");
			mainFrame.Navigate(page);
		}

		public void ethernetMenu_clickedEthernetAddressesSeen()
		{
			state_ = eState.LAYER2_ETH_ADDRESSES_SEEN;

			var page = new EthernetAddressesSeenMenuPage(this);
			mainFrame.Navigate(page);
		}

		public void ethernetAddressesSeenMenu_clickedSourceAddressesSeen()
		{
			state_ = eState.LAYER2_ETH_SOURCE_ADDRESSES_SEEN;

			// All four address-seen callbacks share one page class; the pair of enum arguments
			// chooses unicast or multicast/broadcast addresses, and source or destination.
			var page = new EthernetAddressesSeenPage(
				this,
				backendHandle_,
				EthernetAddressesSeenPage.eAddressType.UNICAST_ADDRESSES,
				EthernetAddressesSeenPage.eSourceOrDestAddresses.SOURCE_ADDRESSES);
			mainFrame.Navigate(page);
		}

		public void ethernetAddressesSeenMenu_clickedDestAddressesSeen()
		{
			state_ = eState.LAYER2_ETH_DEST_ADDRESSES_SEEN;

			var page = new EthernetAddressesSeenPage(
				this,
				backendHandle_,
				EthernetAddressesSeenPage.eAddressType.UNICAST_ADDRESSES,
				EthernetAddressesSeenPage.eSourceOrDestAddresses.DEST_ADDRESSES);
			mainFrame.Navigate(page);
		}

		public void ethernetAddressesSeenMenu_clickedSourceMultiBCastAddressesSeen()
		{
			state_ = eState.LAYER2_ETH_SOURCE_MULTIBCAST_ADDRESSES_SEEN;

			var page = new EthernetAddressesSeenPage(
				this,
				backendHandle_,
				EthernetAddressesSeenPage.eAddressType.MULTIBCAST_ADDRESSES,
				EthernetAddressesSeenPage.eSourceOrDestAddresses.SOURCE_ADDRESSES);
			mainFrame.Navigate(page);
		}

		public void ethernetAddressesSeenMenu_clickedDestMultiBCastAddressesSeen()
		{
			state_ = eState.LAYER2_ETH_DEST_MULTIBCAST_ADDRESSES_SEEN;

			var page = new EthernetAddressesSeenPage(
				this,
				backendHandle_,
				EthernetAddressesSeenPage.eAddressType.MULTIBCAST_ADDRESSES,
				EthernetAddressesSeenPage.eSourceOrDestAddresses.DEST_ADDRESSES);
			mainFrame.Navigate(page);
		}

		public void layer2Menu_clickedLinuxCookedStats()
		{
			state_ = eState.LAYER2_LINUXCOOKEDSTATS;

			var page = new LinuxCookedModeGeneralStatsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);

			// state_ is reset to MAINMENU right after navigating, so later callbacks see MAINMENU
			// rather than LAYER2_LINUXCOOKEDSTATS. The ARP handlers below follow the same pattern.
			state_ = eState.MAINMENU;
		}

		public void linuxcookedGeneralStats_clickedLinuxCookedFrameSizeHisto()
		{
			state_ = eState.LAYER2_LINUXCOOKED_FRAMESIZE_HISTO;

			var page = new FrameSizeHistoPage(
				this, backendHandle_, FrameSizeHistoPage.eLayer2Type.LINUXCOOKED);
			page.setHeadlineText("Linux Cooked Mode Frame Size Histogram");
			mainFrame.Navigate(page);
		}

		public void layer2Menu_clickedArpStats()
		{
			state_ = eState.LAYER2_ARPSTATS;

			var page = new ArpGeneralStatsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);

			state_ = eState.MAINMENU;
		}

		public void layer2ArpGeneralStats_clickedAddressMappings()
		{
			state_ = eState.LAYER2_ARP_ADDRESSMAPPINGS;

			var page = new ArpAddressMappingsPage(this, backendHandle_);
			mainFrame.Navigate(page);

			state_ = eState.MAINMENU;
		}

		public void arpAddressMappings_clickedPerAddressStats(uint ipv4Addr)
		{
			state_ = eState.LAYER2_ARP_ADDRESSMAPPINGS_PERADDRSTATS;

			var page = new Ipv4PerAddressStatsPage(this, backendHandle_, ipv4Addr);
			mainFrame.Navigate(page);

			// After navigating, state_ returns to LAYER2_ARP_ADDRESSMAPPINGS, the state of the
			// page that opened the per-address view.
			state_ = eState.LAYER2_ARP_ADDRESSMAPPINGS;
		}

		// ipv4Menu callbacks

		public void ipv4Menu_clickedIPv4AddrListType(eAddrListType addrListType)
		{
			// Starts as SourceAddresses, which covers the first case. The other cases overwrite
			// it.
			var listType = IpAddressesTablePage.eAddrListType.SourceAddresses;

			switch (addrListType)
			{
			case eAddrListType.SourceAddresses:
				state_ = eState.IPV4_ADDRESSES_SOURCE;
				break;
			case eAddrListType.DestAddresses:
				listType = IpAddressesTablePage.eAddrListType.DestAddresses;
				state_ = eState.IPV4_ADDRESSES_DEST;
				break;
			case eAddrListType.SourceAndDestAddresses:
				listType = IpAddressesTablePage.eAddrListType.SourceAndDestAddresses;
				state_ = eState.IPV4_ADDRESSES_SOURCEANDDEST;
				break;
			case eAddrListType.SourceOnlyAddresses:
				listType = IpAddressesTablePage.eAddrListType.SourceOnlyAddresses;
				state_ = eState.IPV4_ADDRESSES_SOURCEONLY;
				break;
			case eAddrListType.DestOnlyAddresses:
				listType = IpAddressesTablePage.eAddrListType.DestOnlyAddresses;
				state_ = eState.IPV4_ADDRESSES_DESTONLY;
				break;
			case eAddrListType.MulticastAddresses:
				// Returns before any state change or navigation, so the current page and state_
				// remain as they were.
				MessageBox.Show("Multicast addresses: n.i.y");
				return;
			}

			var page = new IpAddressesTablePage(
				this,
				backendHandle_,
				listType,
				IpAddressesTablePage.eMode.DISPLAY_ONLY);
			mainFrame.Navigate(page);
		}

		public void ipAddressesTable_selectedIPv4Addr(uint addr)
		{
			if (state_ == eState.IPV4_INTERADDR_CHOOSEADDR1)
			{
				ipv4TempAddr_.addr = addr;
				state_ = eState.IPV4_INTERADDR_CHOOSEADDR2;

				var page = new IpAddressesTablePage(
					this,
					backendHandle_,
					IpAddressesTablePage.eAddrListType.SourceAndDestAddresses,
					IpAddressesTablePage.eMode.ALLOW_ADDR_SELECTION);
				page.setWindowTitle("Choose second address");
				page.setHeadlineText("Choose second address");
				mainFrame.Navigate(page);
			}
			else if (state_ == eState.IPV4_INTERADDR_CHOOSEADDR2)
			{
				// Once STATS is set, further address selections are ignored until
				// ipv4Menu_clickedIPv4InterAddrStats starts a new selection.
				state_ = eState.IPV4_INTERADDR_STATS;

				var window = new Ipv4InterAddressStatsPage(this, backendHandle_, ipv4TempAddr_.addr, addr);
				// Owner ties the separate window to this one, so it stays above it and closes with
				// it. Show returns immediately, so the window is modeless.
				window.Owner = this;
				window.Show();
			}
		}

		public void ipv4Menu_clickedIPv4InterAddrStats()
		{
			// Entry point of the two-step selection handled by ipAddressesTable_selectedIPv4Addr.
			state_ = eState.IPV4_INTERADDR_CHOOSEADDR1;

			var page = new IpAddressesTablePage(
				this,
				backendHandle_,
				IpAddressesTablePage.eAddrListType.SourceAndDestAddresses,
				IpAddressesTablePage.eMode.ALLOW_ADDR_SELECTION);
			page.setWindowTitle("Choose first address");
			page.setHeadlineText("Choose first address");
			mainFrame.Navigate(page);
		}
		
		// tcp menu callbacks
		public void tcpMenu_clickedGeneralStats()
		{
			// The TCP callbacks do not assign state_; the two port tables differ only in their
			// port type argument.
			var page = new TcpGeneralStatsPage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void tcpMenu_clickedTcpSrcPorts()
		{
			var page = new PortsTablePage(
				this,
				backendHandle_,
				PortsTablePage.eProtocol.Tcp,
				PortsTablePage.ePortType.SourcePorts);
			mainFrame.Navigate(page);
		}

		public void tcpMenu_clickedTcpDstPorts()
		{
			var page = new PortsTablePage(
				this,
				backendHandle_,
				PortsTablePage.eProtocol.Tcp,
				PortsTablePage.ePortType.DestPorts);
			mainFrame.Navigate(page);
		}

		// dns menu callbacks
		public void dnsMenu_clickedQueriedNames()
		{
			// The DNSNAMES_* state set here is what later lets scratchSpaceSelectEntryConfirmed
			// and scratchSpaceSelectEntryCanceled rebuild the same list.
			// clickedDnsNamesTablePageFilterFromScratchspace does not change state_.
			state_ = eState.DNSNAMES_QUERIED;

			var page = new DnsNamesTablePage(
				this,
				backendHandle_,
				DnsNamesTablePage.eListType.QueriedNames);
			page.setWindowTitle("DNS Queried Names");
			page.setHeadlineText("DNS Queried Names");
			mainFrame.Navigate(page);
		}

		public void dnsMenu_clickedResolvedNames()
		{
			state_ = eState.DNSNAMES_RESOLVED;

			var page = new DnsNamesTablePage(
				this,
				backendHandle_,
				DnsNamesTablePage.eListType.ResolvedNames);
			page.setWindowTitle("DNS Resolved Names (IPv4)");
			page.setHeadlineText("DNS Resolved Names (IPv4)");
			mainFrame.Navigate(page);
		}

		public void dnsMenu_clickedUnresolvedNames()
		{
			state_ = eState.DNSNAMES_UNRESOLVED;

			var page = new DnsNamesTablePage(
				this,
				backendHandle_,
				DnsNamesTablePage.eListType.UnresolvedNames);
			page.setWindowTitle("DNS Unresolved Names");
			page.setHeadlineText("DNS Unresolved Names");
			mainFrame.Navigate(page);
		}

		// http menu callbacks
		public void clickedHttpRequestTargets()
		{
			// HTTP_REQTARGETS is recorded here; the request-target filter callbacks below later
			// replace it with a CHOOSEFILTER state.
			state_ = eState.HTTP_REQTARGETS;

			var page = new HttpRequestTargetsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void clickedHttpUserAgents()
		{
			state_ = eState.HTTP_USERAGENTS;

			var page = new HttpUserAgentsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void clickedHttpPerClientRequestTargets()
		{
			// No state is recorded for this page.
			var page = new HttpPerClientRequestTargetsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		// scratchspace callbacks
		public void clickedScratchSpaceAddScalarEntry()
		{
			// The page reports back through scratchSpaceAddEditScalarEntryConfirmed or
			// scratchSpaceAddEditScalarEntryCanceled.
			var page = new AddEditScratchSpaceScalarValueWindow(
				this);

			page.setWindowTitle("Add Entry to ScratchSpace");
			page.setHeadlineText("Add Entry to ScratchSpace");
			page.setConfirmButtonText("Add Entry");

			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Handles all three add/edit kinds. A new entry needs both a key and a value; both checks
		/// run, so both messages can appear, and invalid input still returns to the table without
		/// adding anything. For example, key "" with value "x" shows one message and adds nothing.
		/// A fixed-key edit is passed straight to the store without checks. The remaining kind
		/// continues the list-add flow when it is active.
		/// </summary>
		public void scratchSpaceAddEditScalarEntryConfirmed(
			eScratchSpaceAddEditScalarEntryType type,
			string enteredKey,
			string enteredValue)
		{
			if (type == eScratchSpaceAddEditScalarEntryType.KEYMOD_VALUEMOD)  // new entry
			{
				bool allInputValid = true;
				if (enteredKey == null || enteredKey.Length == 0)
				{
					MessageBox.Show("Invalid input: Key missing.");
					allInputValid = false;
				}
				if (enteredValue == null || enteredValue.Length == 0)
				{
					MessageBox.Show("Input Error: Value missing.");
					allInputValid = false;
				}
				if (allInputValid)
				{
					addScratchSpaceScalarEntry(enteredKey, enteredValue);
				}
			}
			else if (type == eScratchSpaceAddEditScalarEntryType.KEYFIXED_VALUEMOD)  // modify entry
			{
				scratchSpace_.modifyScalarEntry(enteredKey, enteredValue);
			}
			else
			{
				// Here the page supplied only a key. It is stored for
				// scratchSpaceEditListConfirmed or scratchSpaceEditListEntryConfirmed, and the
				// list editor is opened next.
				if (addEditListEntryActive_)
				{
					scratchSpaceAddListEntryKey_ = enteredKey;

					var page = new ScratchSpaceEditListTablePage(this);

					page.setWindowTitle("Add list entry to ScratchSpace");
					page.setHeadlineText("Add list entry to ScratchSpace");

					mainFrame.Navigate(page);

					// Returning here skips the navigation back to the table at the end of this
					// method.
					return;  // don't navigate back
				}
			}

			// Reached after an add, after a modify, and when the third kind arrives without the
			// list-add flow being active.
			var page2 = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page2);
		}

		public void scratchSpaceAddEditScalarEntryCanceled(
			eScratchSpaceAddEditScalarEntryType type)
		{
			// Cancel ends any list-add flow in progress, whichever kind of entry the page was
			// handling.
			addEditListEntryActive_ = false;
			scratchSpaceAddListEntryKey_ = null;

			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Starts adding a list: a key-only form comes first, then the list editor. The flag lets
		/// scratchSpaceAddEditScalarEntryConfirmed tell this flow apart from a plain scalar edit.
		/// </summary>
		public void clickedScratchSpaceAddListEntry()
		{
			addEditListEntryActive_ = true;

			var page = new AddEditScratchSpaceScalarValueWindow(
				this);

			page.setWindowTitle("Add List Entry to ScratchSpace: Enter Key");
			page.setHeadlineText("Add List Entry to ScratchSpace: Enter Key");
			page.setConfirmButtonText("OK");
			// Only the key can be entered, which is all this first step needs.
			page.setValueEntryPossible(false);

			mainFrame.Navigate(page);
		}

		public void scratchSpaceEditListConfirmed(List<string> list)
		{
			// Stores the list under the key saved in the key step. That key field is left set
			// here, whereas scratchSpaceEditListEntryConfirmed clears it.
			addScratchSpaceListEntry(scratchSpaceAddListEntryKey_, list);
			addEditListEntryActive_ = false;

			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		public void scratchSpaceEditListCanceled()
		{
			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Chooses the editor from the entry's type: a scalar opens the add/edit form with the key
		/// locked and the current value filled in; a list opens the list editor prefilled with the
		/// current list. A key that is not present throws ArgumentException.
		/// </summary>
		public void clickedScratchSpaceEditEntry(string key)
		{
			var type = getScratchSpaceEntryTypeForKey(key);
			if (type == eScratchSpaceEntryType.SCALAR)
			{
				var page = new AddEditScratchSpaceScalarValueWindow(this);
				page.setWindowTitle("Edit Entry of ScratchSpace");
				page.setHeadlineText("Edit Entry of ScratchSpace");
				page.setConfirmButtonText("Commit Change");
				page.setEnteredKey(key);
				page.setEnteredValue(getScratchSpaceScalarValueForKey(key));
				page.setKeyModifiable(false);
				mainFrame.Navigate(page);
			}
			else if (type == eScratchSpaceEntryType.LIST)
			{
				// Saved so that scratchSpaceEditListEntryConfirmed knows which entry to modify.
				scratchSpaceEditListEntryKey_ = key;

				var list = getScratchSpaceListValueForKey(key);

				var page = new ScratchSpaceEditListTablePage(list, this);
					
				page.setWindowTitle("Add list entry to ScratchSpace");
				page.setHeadlineText("Add list entry to ScratchSpace");

				mainFrame.Navigate(page);
			}
			else
			{
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// The list-add flag decides between adding under scratchSpaceAddListEntryKey_ and
		/// modifying the entry under scratchSpaceEditListEntryKey_. Both key fields are cleared
		/// afterwards in either case.
		/// </summary>
		public void scratchSpaceEditListEntryConfirmed(List<string> enteredList)
		{
			if (addEditListEntryActive_)
			{
				addScratchSpaceListEntry(scratchSpaceAddListEntryKey_, enteredList);
				addEditListEntryActive_ = false;
				scratchSpaceAddListEntryKey_ = null;
				scratchSpaceEditListEntryKey_ = null;
			}
			else
			{
				modifyScratchSpaceListEntry(scratchSpaceEditListEntryKey_, enteredList);
				scratchSpaceAddListEntryKey_ = null;
				scratchSpaceEditListEntryKey_ = null;
			}

			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		public void scratchSpaceEditListEntryCanceled()
		{
			// Ends the list-add flow. scratchSpaceEditListEntryKey_ is left as it was.
			addEditListEntryActive_ = false;
			scratchSpaceAddListEntryKey_ = null;

			var page = new ScratchSpaceTablePage(this);
			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Rebuilds whichever list page asked for the filter, using the chosen entry's scalar value
		/// as the filter text. For example, in IPV4_ADDRESSES_DEST_CHOOSEFILTER it shows the
		/// destination address table filtered by that value. A state not listed does nothing and
		/// the scratch space page stays visible. state_ is not reset afterwards.
		/// </summary>
		public void scratchSpaceSelectEntryConfirmed(string entryKey)
		{
			// Read by key with no type check, before the state decides what happens with the
			// value.
			string entryValue = getScratchSpaceScalarValueForKey(entryKey);

			switch (state_)
			{
			case eState.DNSNAMES_QUERIED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.QueriedNames);
				page.setWindowTitle("DNS Queried Names");
				page.setHeadlineText("DNS Queried Names");

				page.setNameFilter(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			case eState.DNSNAMES_RESOLVED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.ResolvedNames);
				page.setWindowTitle("DNS Resolved Names (IPv4)");
				page.setHeadlineText("DNS Resolved Names (IPv4)");

				page.setNameFilter(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			case eState.DNSNAMES_UNRESOLVED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.UnresolvedNames);
				page.setWindowTitle("DNS Unresolved Names");
				page.setHeadlineText("DNS Unresolved Names");

				page.setNameFilter(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			case eState.IPV4_ADDRESSES_SOURCE_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_DEST_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER:
			{
				// The default stands for IPV4_ADDRESSES_SOURCE_CHOOSEFILTER, which no later branch
				// matches.
				var listType = IpAddressesTablePage.eAddrListType.SourceAddresses;
				if (state_ == eState.IPV4_ADDRESSES_DEST_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.DestAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.SourceAndDestAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.SourceOnlyAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.DestOnlyAddresses;
				}

				var page = new IpAddressesTablePage(
					this,
					backendHandle_,
					listType,
					IpAddressesTablePage.eMode.DISPLAY_ONLY);
				page.setAddrFilterText(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			case eState.HTTP_REQTARGETS_HOST_CHOOSEFILTER:
			{
				var page = new HttpRequestTargetsTablePage(this, backendHandle_);
				page.setFilterTextHost(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			case eState.HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER:
			{
				var page = new HttpRequestTargetsTablePage(this, backendHandle_);
				page.setFilterTextReqTarget(entryValue);

				mainFrame.Navigate(page);
				break;
			}
			}
		}

		/// <summary>
		/// Same page rebuilding as scratchSpaceSelectEntryConfirmed, but without a filter, so each
		/// list comes back unfiltered.
		/// </summary>
		public void scratchSpaceSelectEntryCanceled()
		{
			switch (state_)
			{
			case eState.DNSNAMES_QUERIED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.QueriedNames);
				page.setWindowTitle("DNS Queried Names");
				page.setHeadlineText("DNS Queried Names");
				mainFrame.Navigate(page);
				break;
			}
			case eState.DNSNAMES_RESOLVED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.ResolvedNames);
				page.setWindowTitle("DNS Resolved Names (IPv4)");
				page.setHeadlineText("DNS Resolved Names (IPv4)");
				mainFrame.Navigate(page);
				break;
			}
			case eState.DNSNAMES_UNRESOLVED:
			{
				var page = new DnsNamesTablePage(
					this,
					backendHandle_,
					DnsNamesTablePage.eListType.UnresolvedNames);
				page.setWindowTitle("DNS Unresolved Names");
				page.setHeadlineText("DNS Unresolved Names");
				mainFrame.Navigate(page);
				break;
			}
			case eState.IPV4_ADDRESSES_SOURCE_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_DEST_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER:
			case eState.IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER:
			{
				var listType = IpAddressesTablePage.eAddrListType.SourceAddresses;
				if (state_ == eState.IPV4_ADDRESSES_DEST_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.DestAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.SourceAndDestAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.SourceOnlyAddresses;
				}
				else if (state_ == eState.IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER)
				{
					listType = IpAddressesTablePage.eAddrListType.DestOnlyAddresses;
				}
				var page = new IpAddressesTablePage(
					this,
					backendHandle_,
					listType,
					IpAddressesTablePage.eMode.DISPLAY_ONLY);

				mainFrame.Navigate(page);
				break;
			}
			case eState.HTTP_REQTARGETS_HOST_CHOOSEFILTER:
			{
				var page = new HttpRequestTargetsTablePage(this, backendHandle_);

				mainFrame.Navigate(page);
				break;
			}
			case eState.HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER:
			{
				var page = new HttpRequestTargetsTablePage(this, backendHandle_);

				mainFrame.Navigate(page);
				break;
			}
			}
		}

		public void scratchSpaceTablePageEditConfirmed()
		{}

		public void scratchSpaceTablePageEditCanceled()
		{}

		// dns names filter callbacks
		public void clickedDnsNamesTablePageFilterFromScratchspace()
		{
			// state_ is left unchanged; the DNSNAMES_* value set when the list was opened decides
			// which list is rebuilt afterwards.
			var page = new ScratchSpaceTablePage(this);

			page.setMode(ScratchSpaceTablePage.eMode.SELECTION_AND_EDIT);
			page.setSelectionModeAllowSelection(ScratchSpaceTablePage.eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY);
			page.setConfirmButtonPresent(true);
			page.setCancelButtonPresent(true);

			mainFrame.Navigate(page);
		}

		// ip addresses filter callbacks
		public void clickedIpAddressesTablePageFilterFromScratchspace()
		{
			// Moves each IPv4 list state to its CHOOSEFILTER sub-state. Any other state, including
			// a CHOOSEFILTER state that is still set after an earlier filter choice, is left as it
			// is; a second filter request therefore still returns to the same list.
			switch (state_)
			{
			case eState.IPV4_ADDRESSES_SOURCE:
				state_ = eState.IPV4_ADDRESSES_SOURCE_CHOOSEFILTER;
				break;
			case eState.IPV4_ADDRESSES_DEST:
				state_ = eState.IPV4_ADDRESSES_DEST_CHOOSEFILTER;
				break;
			case eState.IPV4_ADDRESSES_SOURCEANDDEST:
				state_ = eState.IPV4_ADDRESSES_SOURCEANDDEST_CHOOSEFILTER;
				break;
			case eState.IPV4_ADDRESSES_SOURCEONLY:
				state_ = eState.IPV4_ADDRESSES_SOURCEONLY_CHOOSEFILTER;
				break;
			case eState.IPV4_ADDRESSES_DESTONLY:
				state_ = eState.IPV4_ADDRESSES_DESTONLY_CHOOSEFILTER;
				break;
			}

			var page = new ScratchSpaceTablePage(this);

			page.setMode(ScratchSpaceTablePage.eMode.SELECTION_AND_EDIT);
			page.setHeadlineText("Choose an entry");
			page.setSelectionModeAllowSelection(ScratchSpaceTablePage.eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY);
			page.setConfirmButtonPresent(true);
			page.setCancelButtonPresent(true);

			mainFrame.Navigate(page);
		}

		/// <summary>
		/// Maps the table's list type to the time-window page's type. Any type not matched here,
		/// such as SourceOnlyAddresses or DestOnlyAddresses, keeps the SourceAddresses default.
		/// </summary>
		public void clickedIpAddressesTablePageTimeWindow(
			IpAddressesTablePage.eAddrListType addrListType)
		{
			var listType = IpAddressesTimeWindowTablePage.eAddrListType.SourceAddresses;
			switch (addrListType)
			{
			case IpAddressesTablePage.eAddrListType.SourceAddresses:
				// no op
				break;
			case IpAddressesTablePage.eAddrListType.DestAddresses:
				listType = IpAddressesTimeWindowTablePage.eAddrListType.DestAddresses;
				break;
			case IpAddressesTablePage.eAddrListType.SourceAndDestAddresses:
				listType = IpAddressesTimeWindowTablePage.eAddrListType.SourceAndDestAddresses;
				break;
			}

			var page = new IpAddressesTimeWindowTablePage(
				this,
				backendHandle_,
				listType,
				IpAddressesTimeWindowTablePage.eMode.DISPLAY_ONLY);

			mainFrame.Navigate(page);
		}

		// http menu callbacks
		public void httpMenu_clickedRequestTargets()
		{
			// Unlike clickedHttpRequestTargets, this leaves state_ unchanged; the filter callbacks
			// below set their own state anyway.
			var page = new HttpRequestTargetsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void httpMenu_clickedUserAgents()
		{
			var page = new HttpUserAgentsTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void httpMenu_clickedStatusCodes()
		{
			var page = new HttpStatusCodesTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void httpMenu_clickedServerSoftware()
		{
			var page = new HttpServerSoftwareTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void httpMenu_clickedContentTypes()
		{
			var page = new HttpContentTypesTablePage(this, backendHandle_);
			mainFrame.Navigate(page);
		}

		public void httpMenu_clickedContentEncodings()
		{ }

		// http request url callbacks
		public void clickedHttpReqTargetsFilterHostFromScratchSpace()
		{
			// Recorded first, so the scratch space confirm or cancel rebuilds the request target
			// page, with or without a host filter.
			state_ = eState.HTTP_REQTARGETS_HOST_CHOOSEFILTER;

			var page = new ScratchSpaceTablePage(this);

			page.setMode(ScratchSpaceTablePage.eMode.SELECTION_AND_EDIT);
			page.setHeadlineText("Choose an entry for Host filtering");
			page.setSelectionModeAllowSelection(ScratchSpaceTablePage.eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY);
			page.setConfirmButtonPresent(true);
			page.setCancelButtonPresent(true);

			mainFrame.Navigate(page);
		}

		public void clickedHttpReqTargetsFilterReqTargetFromScratchSpace()
		{
			// Same as the host filter, except that the confirmed value is applied to the request
			// target column.
			state_ = eState.HTTP_REQTARGETS_REQTARGET_CHOOSEFILTER;

			var page = new ScratchSpaceTablePage(this);

			page.setMode(ScratchSpaceTablePage.eMode.SELECTION_AND_EDIT);
			page.setHeadlineText("Choose an entry for Request Target filtering");
			page.setSelectionModeAllowSelection(ScratchSpaceTablePage.eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY);
			page.setConfirmButtonPresent(true);
			page.setCancelButtonPresent(true);

			mainFrame.Navigate(page);
		}
	}
}
