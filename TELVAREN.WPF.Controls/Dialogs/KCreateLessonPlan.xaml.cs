/*
 * Collects a board name and creates a board, either locally or through the web API, depending on
 * the isLocalBoard flag passed to the constructor. The constructor casts the parent to EmptyDialog
 * and sizes it. The confirm handler then either raises LocalBoardCreatedEvent straight away, or
 * sends an AddWhiteBoardRequest and raises BoardCreatedEvent from the server's reply. The dialog
 * closes on cancel or on success. An empty name sets a warning state, which the TextChanged
 * handler clears.
 */
using TELVAREN.Utils.Helpers;
using TELVAREN.Utils.IO;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KCreateLessonPlan.xaml
    /// </summary>
    public partial class KCreateLessonPlan : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KCreateLessonPlan));

        private EmptyDialog ParentDialogHolder = null;
        bool isLocalBoard = false;


        public event EventHandler<BoardDetails> BoardCreatedEvent;
        public event EventHandler<BoardDetails> LocalBoardCreatedEvent;
        public KCreateLessonPlan(IEmptyDialog parent, bool isLocalBoard)
        {
            InitializeComponent();
            // The cast throws InvalidCastException unless the parent really is an EmptyDialog.
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            // This flag picks which branch the confirm handler takes and which event it raises.
            this.isLocalBoard = isLocalBoard;

        }

        private void Button_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
            WinGadgetsHelper.HideOnScreenKeyboard();
        }

        private async void ConfirmBtn_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            if (isLocalBoard)
            {
                // Only a null or empty name is rejected, so a name made only of spaces passes.
                if (string.IsNullOrEmpty(boardNameTxt.Text))
                {
                    warningTxt.Visibility = Visibility.Visible;
                    boardNameTxt.BorderBrush = Brushes.Red;

                    return;
                }

                // A local board gets an empty BoardId and IsLocal set to true, and the dialog
                // closes after the subscribers have run.
                LocalBoardCreatedEvent?.Invoke(this, new BoardDetails() { BoardId = "", BoardName = boardNameTxt.Text, IsLocal=true });
                ParentDialogHolder.Close();
            }
            else
            {
                // Connectivity is checked before the name, so an offline user sees the message box
                // even when the name is empty.
                if (!NetworkHelper.GetIsInternetAccessAvailable())
                {
                    MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                    return;
                }

                if (string.IsNullOrEmpty(boardNameTxt.Text))
                {
                    warningTxt.Visibility = Visibility.Visible;
                    boardNameTxt.BorderBrush = Brushes.Red;

                    return;
                }


                // The loading overlay stays visible while the request is awaited and is hidden
                // again after the response has been handled, whether it succeeded or failed.
                loadingGrid.Visibility = Visibility.Visible;
                AddWhiteBoardRequest request = new AddWhiteBoardRequest();
                // Every request field is taken from the first entry of the matching
                // WelvitorAcademyViewModel collection.
                request.class_id = WelvitorAcademyViewModel.ClassID[0];
                request.name = boardNameTxt.Text;
                request.user_id = WelvitorAcademyViewModel.UserWelvitorID[0];
                request.user_name = WelvitorAcademyViewModel.UserName[0];
                request.instituteId = WelvitorAcademyViewModel.InstitutionWelvitorID[0];


                ExtendedAPIResponse response = await WelvitorLoginViewModel.addWhiteBoard(WelvitorAcademyViewModel.AccessToken, request);
                // The dialog closes only when the content is a WelvitorAddWhiteBoardResponse with
                // non-null data. Any other successful response leaves it open and logs nothing.
                if (response.IsSuccessStatusCode)
                {
                    if (response.Content is WelvitorAddWhiteBoardResponse welvitorAddWhiteBoardResponse)
                    {
                        WelvitorAddWhiteBoardRespModel resp = welvitorAddWhiteBoardResponse.data;
                        if(resp != null)
                        {
                            // The board is reported with the server's flow_id and name, IsPublic
                            // as the string "false" and IsOnline as false.
                            BoardCreatedEvent.Invoke(this, new BoardDetails() { BoardId = resp.flow_id, BoardName = resp.name, IsPublic="false", IsOnline=false});
                            log.Info("KCreateLessonPlan: White board created successfully!!!");
                            ParentDialogHolder.Close();
                        }
                    }
                }
                else
                    log.Error("KCreateLessonPlan: Error while processing your request!!!");

                
                loadingGrid.Visibility = Visibility.Hidden;
            }

            // Reached on every path except the early returns for an empty name or no internet,
            // which leave the on-screen keyboard as it is.
            WinGadgetsHelper.HideOnScreenKeyboard();
        }

        private void boardNameTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing again clears the red border and warning set by the empty-name check.
            warningTxt.Visibility = Visibility.Collapsed;
            boardNameTxt.BorderBrush = Brushes.Black;
        }
    }
}
