/*
 * Builds the side toolbar that switches the main area between the whiteboard and the signed-in
 * sections, and also handles sign-in. The constructor opens the expand picker, and that picker's
 * expand, collapse, exit and desktop signals are forwarded outward. Signing in shows the section
 * buttons, stores the login response and opens the classes view. Each section toggle checks itself
 * and unchecks its sibling toggles. It then raises every display event, with IsDisplay true only
 * for its own section, so listeners show one panel and hide the rest.
 */
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Imaging;
    using TELVAREN.QUATELOR.ScratchPad.Language;
    using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
    using TELVAREN.QUATELOR.ScratchPad.ViewModels;
    using TELVAREN.Utils.IO;
    using TELVAREN.WPF.Controls.Buttons;
    using TELVAREN.WPF.Controls.Interfaces;
    using TELVAREN.Web.Flow.ApiModels;
    using TELVAREN.Web.Flow.ViewModels;

    public partial class KLoginToolbar : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// These three members are plain delegate fields rather than events, so outside code can
        /// assign or invoke them directly; callers here must check them for null before invoking.
        /// </summary>
        public EventHandler UserLoggedInEvt;
        public EventHandler UserLoggedOutEvt;
        public event EventHandler AppExitClicked;
        public event EventHandler ToDesktopClicked;
        /// <summary>
        /// Receives true when the picker expands and false when it collapses. It is invoked without
        /// a null check, so a handler must be attached before the expand button is used.
        /// </summary>
        public EventHandler<bool> ToolbarExpandedEvent;
        public event EventHandler<WelvitorLoginRespModel> DisplayKUserInfoPopupEvent;
        public event EventHandler<DisplayModel> DisplayKCoursesInfoEvent;
        public event EventHandler<DisplayModel> DisplayKTestsInfoEvent;
        public event EventHandler<DisplayModel> DisplayKCalendarViewEvent;
        public event EventHandler<DisplayModel> DisplayKStudentInfoEvent;
        public event EventHandler<DisplayModel> DisplayKClassesInfoEvent;
        public event EventHandler<DisplayModel> DisplayKInstituteInfoEvent;
        public event EventHandler<DisplayModel> DisplayKNotificationsEvent;
        public event EventHandler<DisplayModel> DisplayKLessonsInfoEvent;
        public event EventHandler<DisplayModel> DisplayKContentInfoEvent;
        public event EventHandler<DisplayModel> CreateAndOpenLessonPlanEvent;
        /// <summary>
        /// Passed as DirectionFactor to every picker that MakeAllPickerInvisibleExcept opens;
        /// nothing in this class changes it from 1.
        /// </summary>
        private int PickerDirection = 1;
        /// <summary>
        /// One-shot flag: when false, the next WhiteboardBtn_Checked resets it to true and returns
        /// before raising any display events.
        /// </summary>
        private bool showPopup = true;

        /// <summary>
        /// Holds the response from the last sign-in; it stays null until HandleUserLoggedIn runs,
        /// so UserBtn_Click sends null before then.
        /// </summary>
        public WelvitorLoginRespModel LoginModel { get; set; }

        public bool NotificationActive { get; set; }

        public KLoginToolbar()
        {
            this.InitializeComponent();
            this.VersionText.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Opens only the expand picker and closes the other pickers, so the toolbar starts in
            // its collapsed picker layout.
            this.MakeAllPickerInvisibleExcept(this.KExpandPickerTool);
            this.KExpandPickerTool.ExpandBtnChecked += new EventHandler(this.KExpandPickerTool_Expanded);
            this.KExpandPickerTool.ExpandBtnUnchecked += new EventHandler(this.KExpandPickerTool_UnExpanded);
            this.KExpandPickerTool.AppExitClicked += new EventHandler(this.AppExitBtn_Click);
            this.KExpandPickerTool.ToDesktopClicked += new EventHandler(this.ToDesktopBtn_Click);
            this.Loaded += new RoutedEventHandler(this.KLoginToolbar_Loaded);
            // Binding to the control itself lets the XAML bind to NotificationActive and
            // LoginModel.
            this.DataContext = this;
        }

        /// <summary>
        /// Checks the whiteboard toggle without raising the hide events or the lesson-plan request.
        /// The Checked handler consumes the flag only if IsChecked actually changes from unchecked
        /// to checked.
        /// </summary>
        public void ShowDefaultState()
        {
            this.showPopup = false;
            this.WhiteboardBtn.IsChecked = true;
        }

        private void KLoginToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts on the whiteboard section. If nothing cleared showPopup beforehand, this also
            // hides every section panel and may request a lesson plan.
            this.WhiteboardBtn.IsChecked = true;
        }

        private void KExpandPickerTool_UnExpanded(object sender, EventArgs e)
        {
            this.WelvitorGrid.Visibility = System.Windows.Visibility.Collapsed;
            // Collapsing hides the main grid and shifts the picker grid 56 units left, compared
            // with 12 units when expanded.
            this.KPickerGrid.Margin = new Thickness(-56, 0, 0, 0);
            this.ToolbarExpandedEvent(this, false);
        }

        private void KExpandPickerTool_Expanded(object sender, EventArgs e)
        {
            this.WelvitorGrid.Visibility = System.Windows.Visibility.Visible;
            this.KPickerGrid.Margin = new Thickness(-12, 0, 0, 0);
            this.ToolbarExpandedEvent(this, true);
        }

        /// <summary>
        /// Always reports false and ignores assignments, so this control declares that transforms
        /// are not allowed.
        /// </summary>
        public bool IsTransformAllowed { get => false; set { } }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ShowLoginWnd();
        }
        internal void ShowLoginWnd()
        {
            // With no internet access it only shows the localized warning, and no login window is
            // created.
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }
            else
            {
                LoginWindow loginWindow = new LoginWindow();
                loginWindow.UserLoggedinEvent += LoginWindow_UserLoggedinEvent;
                // The login window is disposed when it closes. It is shown non-modally, so this
                // method returns before the user signs in.
                loginWindow.Closed += new EventHandler((object c, EventArgs d) =>
                {
                    loginWindow.Dispose();
                });
                loginWindow.Show();
            }
        }
        private void LoginWindow_UserLoggedinEvent(object sender, WelvitorLoginRespModel loginModel)
        {
            this.HandleUserLoggedIn(sender, loginModel);
        }
        /// <summary>
        /// Called from the login window's callback and also directly from inside the assembly. It
        /// reveals the signed-in buttons and hides the login button, then stores the model,
        /// notifies listeners and opens the classes view.
        /// </summary>
        internal void HandleUserLoggedIn(object sender, WelvitorLoginRespModel loginModel)
        {
            UserBtn.Visibility = System.Windows.Visibility.Visible;
            ClassesBtn.Visibility = System.Windows.Visibility.Visible;
            InstituteBtn.Visibility = System.Windows.Visibility.Visible;
            NotificationBtn.Visibility = System.Windows.Visibility.Visible;
            StudentsBtn.Visibility = System.Windows.Visibility.Visible;
            KTvBtn.Visibility = System.Windows.Visibility.Visible;
            TestsBtn.Visibility = System.Windows.Visibility.Visible;
            CalendarBtn.Visibility = System.Windows.Visibility.Visible;
            LoginBtn.Visibility = System.Windows.Visibility.Collapsed;
            if (!string.IsNullOrEmpty(loginModel.user_photo))
            {
                // RelativeOrAbsolute accepts both a full URL and a relative path in user_photo; an
                // empty or null photo hides the picture instead.
                userPic.Source = new BitmapImage(new Uri(loginModel.user_photo, UriKind.RelativeOrAbsolute));
                userPic.Visibility = System.Windows.Visibility.Visible;
            }
            else
                userPic.Visibility = System.Windows.Visibility.Collapsed;

            LoginModel = loginModel;
            //load classes data
            if(UserLoggedInEvt != null)
            {
                // Raised with null arguments; subscribers read the signed-in user from LoginModel.
                UserLoggedInEvt(this, null);
            }
            // Calls the click handler directly so the classes view opens right after sign-in; that
            // handler uses neither its sender nor its arguments.
            this.ClassesBtn_Click(sender, null);
        }
        /// <summary>
        /// Makes the given toggle the only checked one in its parent panel. It re-checks the toggle
        /// if it is unchecked, then has KToggleButton.UncheckButtons handle the siblings. The
        /// sender must be a FrameworkElement whose Parent is a Panel.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender is KToggleButton)
            {
                if ((sender as KToggleButton).IsChecked == false)
                    (sender as KToggleButton).IsChecked = true;
            }
            KToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender);
        }
        /// <summary>
        /// Unlike the other section toggles, this one raises no event with IsDisplay true. Every
        /// section panel is told to hide, and a lesson plan is requested only when no board is
        /// open. The classes and notifications events are not raised here.
        /// </summary>
        private void WhiteboardBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(WhiteboardBtn);
            // The uncheck of sibling toggles above still happens when this early return skips the
            // events.
            if(!showPopup)
            {
                showPopup = true;
                return;
            }
            // Passes null instead of LoginModel for the user popup, unlike UserBtn_Click.
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
            if (!WelvitorFlowViewModel.IsBoardOpened)
            {
                this.CreateAndOpenLessonPlanEvent(this, null);
            }
        }

        private void WhiteboardBtn_UnChecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each section handler follows one pattern: it takes exclusive check, sends the user popup
        /// event with null, then raises the seven section events with only its own set to true. The
        /// classes and notifications events are left alone.
        /// </summary>
        private void LessonsBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(LessonsBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void LessonsBtn_UnChecked(object sender, RoutedEventArgs e)
        {

        }

        private void ContentBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(ContentBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void ContentBtn_UnChecked(object sender, RoutedEventArgs e)
        {
        }

        private void StudentsBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(StudentsBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void StudentsBtn_UnChecked(object sender, RoutedEventArgs e)
        {
        }

        private void TestsBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(TestsBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void TestsBtn_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void CalendarViewBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(CalendarBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void CalendarViewBtn_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void InstituteBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(InstituteBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void InstituteBtn_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This toggle drives the courses panel: DisplayKCoursesInfoEvent is the one raised with
        /// IsDisplay true.
        /// </summary>
        private void KTvBtn_Checked(object sender, RoutedEventArgs e)
        {
            HandleButtons(KTvBtn);
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKLessonsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKContentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKTestsInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCalendarViewEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKStudentInfoEvent(this, new DisplayModel { IsDisplay = false });
            this.DisplayKCoursesInfoEvent(this, new DisplayModel { IsDisplay = true });
            this.DisplayKInstituteInfoEvent(this, new DisplayModel { IsDisplay = false });
        }

        private void KTvBtn_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes every AnimationPicker child except ctrl and opens ctrl with the current
        /// PickerDirection. Passing null falls into the else branch for every child, so all pickers
        /// open. Every IPicker child is then deselected, including the one just opened.
        /// </summary>
        private void MakeAllPickerInvisibleExcept(FrameworkElement ctrl)
        {
            foreach (var control in this.KPickerGrid.Children)
            {
                if ((ctrl != null) && (control != ctrl))
                {
                    if (control is AnimationPicker)
                    {
                        (control as AnimationPicker).Close();
                    }
                } else
                {
                    if (control is AnimationPicker)
                    {
                        (control as AnimationPicker).DirectionFactor = this.PickerDirection;
                        (control as AnimationPicker).Open();
                    }
                }

                if (control is IPicker)
                {
                   (control as IPicker).DeselectAll();
                }
            }
        }

        /// <summary>
        /// Forwards the expand picker's desktop request, replacing the sender with this toolbar and
        /// passing null arguments; nothing is raised when there are no subscribers.
        /// </summary>
        private void ToDesktopBtn_Click(object sender, EventArgs e)
        {
            if (this.ToDesktopClicked != null)
            {
                this.ToDesktopClicked(this, null);
            }
        }

        private void AppExitBtn_Click(object sender, EventArgs e)
        {
            if (this.AppExitClicked != null)
            {
                this.AppExitClicked(this, null);
            }
        }

        /// <summary>
        /// The only caller that passes the stored login model, not null, as the user popup payload.
        /// </summary>
        private void UserBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayKUserInfoPopupEvent(sender, LoginModel);
        }

        /// <summary>
        /// Shows the classes panel without raising IsDisplay false for the other section events, so
        /// any section panel already visible is not told to hide.
        /// </summary>
        private void ClassesBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKClassesInfoEvent(this, new DisplayModel { IsDisplay = true });
        }

        /// <summary>
        /// Like ClassesBtn_Click, it raises only the notifications display event and sends no hide
        /// events to the other sections.
        /// </summary>
        private void NotificationBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayKUserInfoPopupEvent(sender, null);
            this.DisplayKNotificationsEvent(this, new DisplayModel { IsDisplay = true });
        }
    }
}
