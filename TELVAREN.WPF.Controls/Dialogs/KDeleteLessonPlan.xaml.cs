/*
 * Confirmation dialog that deletes one lesson board, which is either a local file or a remote
 * whiteboard. The constructor sizes the host EmptyDialog and copies the board's id, name and local
 * flag. Confirmbtn_Click branches on that flag and reports the result through BoardDeletedEvent.
 * The host closes only after a successful delete, so a failure leaves the dialog open for another
 * try or Cancel.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using TELVAREN.Web.Flow.ApiUtils;
    using TELVAREN.Web.Flow.ApiModels;
    using TELVAREN.Web.Flow.ViewModels;
    using log4net;
    using TELVAREN.Utils.IO;

    /// <summary>
    /// Interaction logic for KDeleteLessonPlan.xaml
    /// </summary>
    public partial class KDeleteLessonPlan : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KDeleteLessonPlan));

        private EmptyDialog ParentDialogHolder;

        // Indicates if local whiteboard
        private bool isLocalBoard;

        public event EventHandler<bool> BoardDeletedEvent;

        /// <summary>
        /// The lesson plan flow ID to delete
        /// </summary>
        private string ToDeleteFlowId = "";

        /// <summary>
        /// The string "Delete lesson path " + [to delete lesson plan name].
        /// </summary>
        private string _ToDeleteLessonName = "Delete lesson path ";

        /// <summary>
        /// The string "Delete lesson path " + [to delete lesson plan name].
        /// </summary>
        public string ToDeleteLessonName {
            get
            {
                return this._ToDeleteLessonName;
            }
            set
            {
                // Each set appends to the current text instead of replacing it, so the
                // constructor's single assignment yields e.g. "Delete lesson path [Physics...]".
                this._ToDeleteLessonName = this._ToDeleteLessonName + "[" + TruncateAtWord(value,10) + "]";
            }
        }

        /// <summary>
        /// This will truncate the board name to be 10 characters which will display only on 2 lines neatly
        /// </summary>
        /// <param name="input"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public string TruncateAtWord(string input, int length)
        {
            // Null and strings shorter than length come back unchanged; a string of exactly length
            // characters is still cut.
            if (input == null || input.Length < length)
                return input;
            // Searches backward from index length for a space so the cut falls between words. For
            // "Physics homework" with length 10 the space is at 7, giving "Physics...".
            // "Photosynthesis" has no space (-1), so it cuts at 10, giving "Photosynth...". A
            // space at index 0 also counts as none.
            int iNextSpace = input.LastIndexOf(" ", length);
            return string.Format("{0}...", input.Substring(0, (iNextSpace > 0) ? iNextSpace : length).Trim());
        }

        public KDeleteLessonPlan(IEmptyDialog parent, BoardDetails boardDetails)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth  = 668;
            ParentDialogHolder.DialogHeight = 375;
            this.ToDeleteFlowId  = boardDetails.BoardId;
            this.ToDeleteLessonName = boardDetails.BoardName;
            this.isLocalBoard = boardDetails.IsLocal;

            this.DataContext = this;
        }

        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }

        private async void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // For local whiteboard, delete the file.
            if (isLocalBoard)
            {
                // If the file is already gone, nothing happens: no event is raised and the dialog
                // stays open.
                if (File.Exists(ToDeleteFlowId))
                {
                    File.Delete(ToDeleteFlowId);
                    BoardDeletedEvent(this, true);
                    log.Info("KDeleteLessonPlan: Local white board deleted successfully!!!");
                    ParentDialogHolder.Close();
                }
                
            }
            else
            {
                // Checked before the overlay appears; when offline, a message is shown and the
                // method returns without raising BoardDeletedEvent.
                if (!NetworkHelper.GetIsInternetAccessAvailable())
                {
                    System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                    return;
                }

                loadingGrid.Visibility = Visibility.Visible;
                // Uses the first class id and the first institution id held by the shared view
                // model.
                ExtendedAPIResponse welvitorResponse = await WelvitorLoginViewModel.deleteWhiteBoard(WelvitorAcademyViewModel.AccessToken,
                                                                                                WelvitorAcademyViewModel.ClassID[0],
                                                                                                ToDeleteFlowId,
                                                                                                WelvitorAcademyViewModel.InstitutionWelvitorID[0]);

                if (welvitorResponse.IsSuccessStatusCode)
                {
                    WelvitorDeleteWhiteBoardResponse wresp = welvitorResponse.Content as WelvitorDeleteWhiteBoardResponse;
                    if (wresp != null)
                    {
                        WelvitorDeleteWhiteBoardRespModel payload = wresp.data;
                        // Success needs a success status, content of the expected response type, a
                        // non-null payload and a non-empty message; every other outcome raises the
                        // event with false.
                        if (payload != null && !String.IsNullOrEmpty(payload.messsage))
                        {
                            BoardDeletedEvent(this, true);
                            log.Info("KDeleteLessonPlan: White board deleted successfully!!!");
                            ParentDialogHolder.Close();
                        }
                        else
                        {
                            BoardDeletedEvent(this, false);
                            log.Info("KDeleteLessonPlan: White board not deleted!!!");
                        }
                    }
                    else
                    {
                        BoardDeletedEvent(this, false);
                        log.Info("KDeleteLessonPlan: White board not deleted!!!");
                    }
                }
                else
                {
                    BoardDeletedEvent(this, false);
                    log.Error("KDeleteLessonPlan: Error while processing your request!!!");
                }
                // Hides the overlay whether or not the delete worked.
                loadingGrid.Visibility = Visibility.Hidden;
            }
        }
    }
}
