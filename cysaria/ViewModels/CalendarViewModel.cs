/*
 * Supplies the address of the web scheduler page for the current class. The view binds to
 * WebSchedulerUrl, and GetWebSchedulerURL replaces it with a link built from the service base URL
 * and the shared access token. The loading indicator is raised around that step through
 * ShowOrHideLoadingEvent.
 */
using System;
using System.Windows;
using TELVAREN.Web.Flow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using static TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using log4net;
using TELVAREN.Web.Flow.ViewModels;
using System.Threading.Tasks;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class CalendarViewModel : ViewModelBase
    {
		protected static readonly ILog log = LogManager.GetLogger(typeof(CalendarViewModel));

        #region Data Members
        /// <summary>
        /// Initial address shown until GetWebSchedulerURL replaces it.
        /// </summary>
        private string webSchedulerUrl = "https://academy.example";
        private KClassItem welvitorClassItem;
        #endregion

        #region Constructors
        public CalendarViewModel()
        {

        }
        #endregion
        #region Public Properties and Commands
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        #endregion
        public string WebSchedulerUrl
        {
            get { return webSchedulerUrl; }

            set
            {
                webSchedulerUrl = value;
                OnPropertyChanged("WebSchedulerUrl");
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
        /// Declared async void, so callers cannot await it; the WebSchedulerUrl change notification
        /// is the signal that the new link is ready. A handler must be attached to
        /// ShowOrHideLoadingEvent beforehand, because the event is raised without a null check.
        /// When offline, a message is shown and the method returns before the loading indicator is
        /// raised.
        /// </summary>
        public async void GetWebSchedulerURL()
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });
            await Task.Delay(1000);
            // The token goes into the query string, giving a link of the form base +
            // "/webview/scheduler?token=" + token.
            WebSchedulerUrl = UrlUtils.cysaRia_URL + "/webview/scheduler?token=" + WelvitorAcademyViewModel.AccessToken;
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }
        #endregion
    }
}
