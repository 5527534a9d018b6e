using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
	/// <summary>
	/// Interaction logic for ProgressDialog.xaml
	/// </summary>
	public partial class ProgressDialog : PageFunction<uint>
	{
		public ProgressDialog(MainWindow mainWindow)
		{
			mainWindow_ = mainWindow;
			InitializeComponent();
		}

		public bool isPaused()
		{
			return isPaused_;
		}

		public bool isCanceled()
		{
			return isCanceled_;
		}

		// updates the gui with the new progress value
		public void updateProgress(ulong maxValue, ulong value, uint packetsParsed)
		{
			// Sets controls directly, so this must be called on the UI thread.
			progressBar.Maximum = maxValue;
			progressBar.Value = value;
			textblockPacketsAnalyzed.Text = "Packets Analyzed: " + packetsParsed;
			// An empty delegate invoked at Render priority returns only after queued work at that
			// priority and above has run. This lets the bar repaint even while the caller keeps
			// the UI thread busy.
			progressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
		}

		// updates the gui with the filepath of the current file that is being processed
		public void updateCurrentFilePath(string filepath)
		{
			textblockCurrentFile.Text = "Current File: " + filepath;
		}

		// empty delegate used for refreshing a progressbar
		// source: http://stackoverflow.com/questions/2586608/refresh-forcing-a-wpf-progressbar-to-update
		private static readonly Action EmptyDelegate = delegate () { }; // do nothing

		#region Control Event Handlers

		private void buttonPauseContinue_Click(object sender, RoutedEventArgs e)
		{
			// change the state
			isPaused_ = !isPaused_;

			// update the label
			buttonPauseContinue.Content = (isPaused_) ? "Continue" : "Pause";
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			bool wasPaused = isPaused_;
			isPaused_ = true; // pause until the user has decided whether he wants to cancel or not
			// Answering No restores the pause state from before the click. Yes leaves the dialog
			// paused and sets the cancel flag.
			if (MessageBox.Show("Do you really want to cancel the parsing?", "", MessageBoxButton.YesNo) == MessageBoxResult.No)
			{
				isPaused_ = wasPaused;
				return;
			}

			// the parsing has been cancelled, so set the flag to true
			isCanceled_ = true;
		}

		#endregion

		#region Variables

		// members containing reference to the main window object
		protected MainWindow mainWindow_;

		// pause and cancel state
		private bool isPaused_ = false;
		private bool isCanceled_ = false;
		#endregion
	}
}
