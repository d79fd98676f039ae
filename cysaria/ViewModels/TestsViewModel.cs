/*
 * Provides the tests page address for the current class. AssignmentUrl starts with a fixed
 * address, and GetTests asks the server for the class's assessment URL and replaces it, raising
 * the loading indicator around the request.
 */
using System;
using System.Windows;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using static TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using log4net;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class TestsViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(TestsViewModel));

        #region Data Members
        /// <summary>
        /// Initial address used until GetTests receives a URL.
        /// </summary>
        private string assignmentUrl = "https://academy.example";
        private KClassItem welvitorClassItem;
        #endregion

        #region Constructors
        public TestsViewModel()
        {

        }
        #endregion
        #region Public Properties and Commands
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        #endregion
        public string AssignmentUrl
        {
            get { return assignmentUrl; }

            set
            {
                assignmentUrl = value;
                OnPropertyChanged("AssignmentUrl");
            }
        }

        public KClassItem WelvitorClassItem
        {
            get { return welvitorClassItem; }

            set
            {
                welvitorClassItem = value;
                OnPropertyChanged("WelvitorClassItem");
            }
        }
        #region Helping Methods
        /// <summary>
        /// Declared async void, so callers cannot await it and learn of the result through
        /// AssignmentUrl's change notification. When offline, a message is shown and the method
        /// returns before the loading indicator is raised. The request uses the shared access token
        /// and the first class id. A handler must be attached to ShowOrHideLoadingEvent, since it
        /// is raised without a null check.
        /// </summary>
        public async void GetTests()
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });
            var ExtendedApiResponse = await WelvitorLoginViewModel.getAssignmentUrl(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.ClassID[0]);
            if (ExtendedApiResponse.IsSuccessStatusCode)
            {
                WelvitorAssessmentResponse resp = ExtendedApiResponse.Content as WelvitorAssessmentResponse;
                // An empty or missing URL leaves the previous address in place rather than
                // clearing it.
                if (!string.IsNullOrEmpty(resp.data.url))
                    AssignmentUrl = resp.data.url;
            }
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }
        #endregion
    }
}
