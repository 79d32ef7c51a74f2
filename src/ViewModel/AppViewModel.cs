/*
 * Drives the main window. A scan runs on a BackgroundWorker and reports step texts as progress; on
 * success the summary dictionary from App.scanResult becomes display rows and SwipePages is called
 * on the main window. Status is the single scan state read by the derived Is/Not flags and by the
 * start command. Five star images are redrawn by replacing paths in RatingImagePath, and a chosen
 * rating is sent online and reverted if sending fails.
 */
using RAMinator.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RAMinator.ViewModel
{
	public class AppViewModel : INotifyPropertyChanged
	{
        public enum ScanStatus { Idle, Running, Finished }

		/// <summary>
		/// Replaced on every scan and handed to ScanSystem; its progress reports arrive in
		/// Worker_ProgressChanged.
		/// </summary>
		public BackgroundWorker Worker;

        /// <summary>
        /// Each progress report adds one, so the bar fills only if the scan reports this many
        /// steps; completion sets it to this value anyway.
        /// </summary>
        private const int PROGRESS_MAX_STEPS = 12;

		private ObservableCollection<string> ratingImagePath;
		private Collection<ReportTableEntry> resultDataTable;

		private ScanStatus status = ScanStatus.Idle;
		private string statusLine = string.Empty;
		private int progressValue = 0;
		private string progressText = string.Empty;
		private string helpText = string.Empty;
		private string mainTopic = string.Empty;
		private string reportId = string.Empty;
		private int currentRating = 0;
		private int selectedRating = 0;
        
		/// <summary>
		/// The canExecute lambdas read live state each time CommandManager requeries, not a
		/// snapshot taken here.
		/// </summary>
		public AppViewModel()
		{
			// Disabled while a scan runs, so a second worker cannot start over the first.
			StartScanCommand = new RelayCommand(StartScan, () => status != ScanStatus.Running);
			SwitchLanguageCommand = new RelayCommand(SwitchLanguage, () => true);
			RatingAreaLeaveCommand = new RelayCommand(RatingAreaLeave, () => true);
			RatingSelectCommand = new AsyncCommand(RatingSelectAsync, () => true);
			RatingHoverCommand = new RelayCommand(RatingHover, () => true);
			CheckVersionCommand = new AsyncCommand(CheckVersionAsync, () => true);
			OpenLinkCommand = new AsyncCommand(OpenLinkAsync, () => true);
			// The three report commands stay disabled until the scan result gives a non-empty file
			// name.
			OpenReportFileCommand = new AsyncCommand(OpenReportFileAsync, () => !String.IsNullOrEmpty(ReportFileName));
			OpenReportPathCommand = new AsyncCommand(OpenReportPathAsync, () => !String.IsNullOrEmpty(ReportFileName));
			PublishReportCommand = new AsyncCommand(PublishReportAsync, () => !String.IsNullOrEmpty(ReportFileName));

			HelpText = LT.IDS_DATENSCHUTZ;

			// One entry per star, index 0 leftmost; entries are replaced in place so bound images
			// refresh without a new collection.
			ratingImagePath = new ObservableCollection<string> { "/RAMinator;component/Images/rating_off.png",
																"/RAMinator;component/Images/rating_off.png",
																"/RAMinator;component/Images/rating_off.png",
																"/RAMinator;component/Images/rating_off.png",
																"/RAMinator;component/Images/rating_off.png" };

		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ObservableCollection<string> RatingImagePath
		{
			get { return ratingImagePath; }

			set
			{
				ratingImagePath = value;
				NotifyPropertyChanged("RatingImagePath");
			}
		}

		public Collection<ReportTableEntry> SystemInformationTable
		{
			get { return resultDataTable; }
		}

		/// <summary>
		/// Every flag below is computed from status, so the setter announces all of them too.
		/// </summary>
		public ScanStatus Status
		{
			get { return status; }

			set
			{
				status = value;

				NotifyPropertyChanged("Status");
				NotifyPropertyChanged("IsIdle");
				NotifyPropertyChanged("IsRunning");
				NotifyPropertyChanged("NotIsRunning");
				NotifyPropertyChanged("IsFinished");
				NotifyPropertyChanged("NotFinished");
			}
		}

		public string HelpText
		{
			get { return helpText; }

			set
			{
				helpText = value;
				NotifyPropertyChanged("HelpText");
			}
		}

		public string ProgressText
		{
			get { return progressText; }

			set
			{
				progressText = value;
				NotifyPropertyChanged("ProgressText");
			}
		}

		public int ProgressValue
		{
			get { return progressValue; }

			set
			{
				progressValue = value;
				NotifyPropertyChanged("ProgressValue");
			}
		}

		public int ProgressValueMax
		{
			get => PROGRESS_MAX_STEPS; 
		}

		public string StatusLine
		{
			get { return statusLine; }

			set
			{
				statusLine = value;
				NotifyPropertyChanged("StatusLine");
			}
		}

		public string ReportId
		{
			get { return reportId; }

			set
			{
				reportId = value;
				NotifyPropertyChanged("ReportId");
			}
		}

        /// <summary>
        /// Computed on each read and never stored, so nothing announces its change;
        /// Worker_RunWorkerCompleted raises the notice itself.
        /// </summary>
        public string ReportFileName
        {
            get => App.scanResult.GetReportFileName();
        }

		public string MainTopic
		{
			get { return mainTopic; }

			set
			{
				mainTopic = value;
				NotifyPropertyChanged("MainTopic");
			}
		}

		public int CurrentRating
		{
			get { return currentRating; }

			set
			{
				currentRating = value;
				NotifyPropertyChanged("CurrentRating");
				NotifyPropertyChanged("RatingImagePath");
			}
		}

		public int SelectedRating
		{
			get { return selectedRating; }
			set
			{
				selectedRating = value;
				NotifyPropertyChanged("SelectedRating");
				NotifyPropertyChanged("RatingImagePath");
			}
		}

		public bool IsIdle
		{
			get => status == ScanStatus.Idle; 
		}

		public bool IsRunning
		{
			get => status == ScanStatus.Running;
		}

		public bool IsFinished
		{
			get => status == ScanStatus.Finished; 
		}

		public bool NotFinished
		{
			get => status != ScanStatus.Finished; 
		}

		public bool NotIsRunning
		{
			get => status != ScanStatus.Running;
		}
		public RelayCommand StartScanCommand { get; private set; }
		public RelayCommand SwitchLanguageCommand { get; private set; }
		public RelayCommand RatingAreaLeaveCommand { get; private set; }
		public AsyncCommand RatingSelectCommand { get; private set; }
		public RelayCommand RatingHoverCommand { get; private set; }
		public AsyncCommand CheckVersionCommand { get; private set; }
		public AsyncCommand OpenLinkCommand { get; private set; }
		public AsyncCommand OpenReportFileCommand { get; private set; }
		public AsyncCommand OpenReportPathCommand { get; private set; }
		public AsyncCommand PublishReportCommand { get; private set; }

		/// <summary>
		/// State becomes Running before the worker starts, so the start command is already disabled
		/// when work begins.
		/// </summary>
		private void StartScan(object arg)
		{
			HelpText = LT.IDS_MAIN_TOPIC;
			Status = ScanStatus.Running;
			ProgressValue = 0;
			ProgressText = string.Empty;

			Mouse.OverrideCursor = Cursors.Wait;

			// Handlers are attached before RunWorkerAsync so no event is missed.
			Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
			Worker.DoWork += Worker_DoWork;
			Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			Worker.ProgressChanged += Worker_ProgressChanged;
			Worker.RunWorkerAsync();

		}

		/// <summary>
		/// Runs on a pool thread; an exception from ScanSystem arrives in e.Error of the completed
		/// handler.
		/// </summary>
		void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			App.scanResult.ScanSystem(Worker);
		}

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so bound
        /// properties may be set directly.
        /// </summary>
        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressText = e.UserState.ToString();
            ProgressValue++;
        }

		/// <summary>
		/// The cursor is released first so it is restored on both success and failure.
		/// </summary>
		void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Mouse.OverrideCursor = null;

			ProgressText = string.Empty;

			if (e.Error == null)
			{
				// Rows must be rebuilt before SystemInformationTable is announced, or bindings
				// would read the old collection.
				TransformResultTable();

                Status = ScanStatus.Finished;
                ProgressText = String.Empty;
                ProgressValue = ProgressValueMax;

                MainTopic = LT.IDS_MAIN_TOPIC;

				NotifyPropertyChanged("ReportFileName");
				NotifyPropertyChanged("SystemInformationTable");
                MainWindow mainWnd = (MainWindow)App.Current.MainWindow;
                mainWnd.SwipePages();
			}
			else
			{
				// Returning to Idle enables the start command again; no table is built.
				Trace.ShowException(e.Error);
				Status = ScanStatus.Idle;
			}
		}

		private void RatingAreaLeave(object arg)
		{
			UpdateRatingStars(CurrentRating);
		}

		private async Task RatingSelectAsync(object arg)
		{
			// The argument is the star's Tag, its number "1" to "5" as text, and is the rating
			// itself. For example, star 3 gives rating 3. Text that is not a number throws here.
			int rating = Int32.Parse(arg.ToString());
			int oldRating = CurrentRating;
			CurrentRating = rating;
			UpdateRatingStars(rating);

			MainWindow window = (MainWindow)App.Current.MainWindow;
			StatusLine = LT.IDS_STATUS_CONNECT;
			Mouse.OverrideCursor = Cursors.Wait;

			// The send runs on a pool thread while the wait cursor shows.
			bool result = await Task.Run(() => OnlineHandler.SendRating(currentRating));

			// A false result restores the earlier rating in both the property and the drawn stars.
			if (!result)
			{
				CurrentRating = oldRating;
				UpdateRatingStars(CurrentRating);
			}

			StatusLine = string.Empty;
			Mouse.OverrideCursor = null;
		}

		private void RatingHover(object arg)
		{
			int rating = Int32.Parse(arg.ToString());
			UpdateRatingStars(rating);
		}

		/// <summary>
		/// Star i is on when below both count and currentRating, hover when below count only,
		/// otherwise off. For example, currentRating 2 and count 4 give stars 1 and 2 on, 3 and 4
		/// hover, 5 off.
		/// </summary>
		private void UpdateRatingStars(int count)
		{
			// Redrawing is skipped only when count equals SelectedRating and SelectedRating
			// differs from CurrentRating.
			if (count != SelectedRating || SelectedRating == CurrentRating)
			{
				for (int i = 0; i < 5; i++)
				{
					if (i < count)
					{
						if (i < currentRating)
						{
							ratingImagePath[i] = "/RAMinator;component/Images/rating_on.png";
						}
						else
						{
							ratingImagePath[i] = "/RAMinator;component/Images/rating_hover.png";
						}
					}
					else
					{
						ratingImagePath[i] = "/RAMinator;component/Images/rating_off.png";
					}
				}
			}
		}

		/// <summary>
		/// The chosen language is stored on App before the window is closed.
		/// </summary>
		private void SwitchLanguage(object arg)
		{
			App.SwitchLanguage = arg.ToString();

			MainWindow mainWnd = (MainWindow)App.Current.MainWindow;
			mainWnd.Close();
		}

		/// <summary>
		/// Only the answers outdated and forbidden trigger anything, the second also shutting down;
		/// the cursor and status are reset before any message appears.
		/// </summary>
		private async Task CheckVersionAsync(object parameter)
		{
			StatusLine = LT.IDS_STATUS_CONNECT;
			Mouse.OverrideCursor = Cursors.Wait;

			string versionResult = await Task.Run(() => OnlineHandler.CheckVersion());

			StatusLine = string.Empty;
			Mouse.OverrideCursor = null;

			if (versionResult == "outdated")
			{
				Trace.ShowErrorMessage(LT.IDS_ERR_OUTDATED);
			}

			if (versionResult == "forbidden")
			{
				Trace.ShowErrorMessage(LT.IDS_ERR_OUTDATEDEXIT);
				App.Current.Shutdown();
			}
		}

		/// <summary>
		/// Unknown keys return before the cursor changes, so it is never left on Wait.
		/// </summary>
		private async Task OpenLinkAsync(object parameter)
		{
			string uri = null;
			string uriKey = parameter.ToString();

			if (uriKey == "URL_ALLARIX_USAGEINFO")
			{
				uri = Constants.URL_ALLARIX_USAGEINFO[LT.GetLanguage()];
			}
			else if (uriKey == "URL_ALLARIX_CONTACT")
			{
				uri = Constants.URL_ALLARIX_CONTACTURL[LT.GetLanguage()];
			}
			else
			{
				return;
			}

			Mouse.OverrideCursor = Cursors.Wait;
			await Task.Run(() => OnlineHandler.ShowWebPage(uri));
			Mouse.OverrideCursor = null;
		}

		private async Task OpenReportFileAsync(object parameter)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			await Task.Run(() => Process.Start(ReportFileName));
			Mouse.OverrideCursor = null;
		}

		private async Task OpenReportPathAsync(object parameter)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			// The /select switch makes Explorer open the folder with the file highlighted; the
			// quotes keep a path with spaces as one argument.
			await Task.Run(() => Process.Start("explorer.exe", "/select,\"" + ReportFileName + "\"" ));
			Mouse.OverrideCursor = null;
		}

		private async Task PublishReportAsync(object parameter)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			StatusLine = LT.IDS_STATUS_UPLOAD;

			// The returned id is stored for display and placed into the form address at its format
			// placeholder.
			ReportId = await OnlineHandler.UploadReport(ReportFileName, App.scanResult.GetUISummary());
			string uri = string.Format(Constants.URL_ALLARIX_UPLOADFORM[LT.GetLanguage()], ReportId);

			await Task.Run(() => OnlineHandler.ShowWebPage(uri));
			Mouse.OverrideCursor = null;
			StatusLine = string.Empty;
		}

		/// <summary>
		/// Builds rows in the dictionary's enumeration order. Some keys get translated titles and
		/// icons, and rows opening a group, O/S, RAM, each CPU and the first slot, get a visible
		/// top border.
		/// </summary>
		private void TransformResultTable()
		{
			Dictionary<string, string> resultTable = App.scanResult.GetUISummary();
			resultDataTable = new Collection<ReportTableEntry>();

			int count = 0;
			bool isFirstDimm = true;

			foreach (var entity in resultTable)
			{
				string entityTitle = entity.Key;
				string entityValue = entity.Value;
				string entityImage = null;
				bool entityHasTopBorder = false;

				if (entity.Key == "O/S")
				{
					entityHasTopBorder = true;
					entityTitle = "O/S";
					entityImage = "/RAMinator;component/Images/info_os.png";
				}
				if (entity.Key == "BIOS")
				{
					entityImage = "/RAMinator;component/Images/info_bios.png";
				}
				if (entity.Key == "RAM")
				{
					entityTitle = LT.IDS_DATA_RAM_TOTAL;
					// Requires a RAM-Type entry whenever RAM exists, since the indexer throws
					// otherwise. For example, 16 GB with type DDR4 becomes 16 GB (DDR4).
					entityValue = entityValue + " (" + resultTable["RAM-Type"] + ")";
					entityHasTopBorder = true;
					entityImage = "/RAMinator;component/Images/info_ramtotal.png";
				}
				if (entity.Key == "RAM_PT")
				{
					entityTitle = LT.IDS_DATA_RAM_PHY_TOTAL;
				}
				if (entity.Key == "RAM_PA")
				{
					entityTitle = LT.IDS_DATA_RAM_PHY_AVAIL;
				}
				// Starts a separate else-if chain; the empty branch keeps these keys from matching
				// any later test.
				if (entity.Key == "Clock" || entity.Key == "Speedgrade")
				{
					// added with its own key as title
				}
				else if (entity.Key == "RAM-Type")
				{
					// already shown together with the total RAM
					continue;
				}
				else if (entity.Key.StartsWith("CPU #"))
				{
					entityHasTopBorder = true;
					entityImage = "/RAMinator;component/Images/info_cpu.png";
				}
				else if (entity.Key.StartsWith("Slot #"))
				{
					if (isFirstDimm)
					{
						isFirstDimm = false;
						entityHasTopBorder = true;
					}
					entityImage = "/RAMinator;component/Images/info_dimm.png";
				}
				else if (entity.Key == "Manufacturer")
				{
					entityTitle = LT.IDS_DATA_MANUFACTURER;
				}
				else if (entity.Key == "Product")
				{
					entityTitle = LT.IDS_DATA_PRODUCT;
				}
				else if (entity.Key == "On-board")
				{
					entityTitle = LT.IDS_DATA_ONBOARD;
					entityImage = "/RAMinator;component/Images/info_onboard.png";
				}

				ReportTableEntry entry = new ReportTableEntry();
				entry.Title = entityTitle;
				entry.Value = entityValue;
				entry.Image = entityImage;
				entry.TopBorderColor = entityHasTopBorder ? "#d8dcdd" : "White";
				// count advances only for added rows, so the skipped RAM-Type keeps stripes
				// alternating: rows 0, 2, 4 white, 1, 3 grey.
				entry.BackgroundColor = count++ % 2 == 0 ? "#ffffff" : "#e0e0e0";
				entry.Visibility = "Visible";
				entityHasTopBorder = false;

				resultDataTable.Add(entry);
			}
		}
	}

	/// <summary>
	/// One display row; every member is a string so XAML can bind colors and visibility directly.
	/// </summary>
	public class ReportTableEntry
	{
		public string Image { get; set; }
		public string Title { get; set; }
		public string Value { get; set; }
		public string BackgroundColor { get; set; }
		public string TopBorderColor { get; set; }
		public string Visibility { get; set; }
		public override string ToString()
		{
			return String.Format("{0}: {1}", this.Title, this.Value);
		}
	}
}
