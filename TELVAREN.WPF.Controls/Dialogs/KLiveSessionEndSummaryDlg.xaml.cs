/*
 * Shows the end-of-session figures from a Summary object in a 668 by 375 dialog hosted in an
 * EmptyDialog, which the confirm button closes. The constructor copies the Summary values into
 * plain properties and derives the attendance text before binding.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using TELVAREN.Web.Flow.ApiModels;
    using TELVAREN.WPF.Controls;
    using log4net;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KLiveSessionEndSummaryDlg.xaml
    /// </summary>
    public partial class KLiveSessionEndSummaryDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KLiveSessionEndSummaryDlg));

        EmptyDialog ParentDialogHolder;

        /// <summary>
        /// These defaults are all overwritten by the constructor from the Summary it is given.
        /// </summary>
        private string _duration = "00:00 (mm:ss)";
        private string _totalAttendance = "0/1 students present";
        private int _audioMins = 0;
        private int _videoMins = 0;
        private int _presentStudents = 0;
        private int _totalStudents = 0;

        public string Duration { get => _duration; set => _duration = value; }

        public string TotalAttendance { get => _totalAttendance; set => _totalAttendance = value; }

        public int AudioMinutes { get => _audioMins; set => _audioMins = value; }
        public int VideoMinutes { get => _videoMins; set => _videoMins = value; }
        public int PresentStudents { get => _presentStudents; set => _presentStudents = value; }
        public int TotalStudents { get => _totalStudents; set => _totalStudents = value; }

        /// <summary>
        /// initialize ui
        /// </summary>
        /// <param name="parent"></param>
        public KLiveSessionEndSummaryDlg(IEmptyDialog parent, Summary summary)
        {
            // The properties raise no change notification, so they are all filled before
            // DataContext is set at the end of the constructor.
            Duration = summary.duration;
            AudioMinutes = summary.audioMinutes;
            VideoMinutes = summary.videoMinutes;
            PresentStudents = summary.presentStudents;
            TotalStudents = summary.totalStudents;

            // For example, 18 present out of 25 gives "18/25 students present".
            TotalAttendance = $"{PresentStudents}/{TotalStudents} students present";


            InitializeComponent();

            // parent must be an EmptyDialog, because the cast result is used without a check.
            ParentDialogHolder = parent as EmptyDialog;
            ParentDialogHolder.DialogWidth = 668d;
            ParentDialogHolder.DialogHeight = 375d;

            this.DataContext = this;
        }

        /// <summary>
        /// closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }
    }
}
