/*
 * Loads the signed-in user's classes from the remote service into ClassCollection, a bindable list
 * of KClassItem rows. GetClassCollection uses the access token and the first user and institution
 * identifiers held by WelvitorAcademyViewModel. It brackets the request with
 * ShowOrHideLoadingEvent so a view can show a busy indicator.
 */
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class KClassItem
    {
        public string KClassName { get; set; }
        public string KClassDp { get; set; }
        public string KClassCode { get; set; }
        public string KClassId { get; set; }
        public string KClassUserCnt { get; set; }
        public KClassItem() { }
    }
    public class KClassItemViewModel : ViewModelBase
    {
        private ObservableCollection<KClassItem> classCollection;

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

        protected static readonly ILog log = LogManager.GetLogger(typeof(KClassItemViewModel));
        public ObservableCollection<KClassItem> ClassCollection
        {
            get { return classCollection; }
            set
            {
                classCollection = value;
                OnPropertyChanged("ClassCollection");
            }
        }

        public KClassItemViewModel()
        {
            ClassCollection = new ObservableCollection<KClassItem>();
        }


        /// <summary>
        /// Being async void, this cannot be awaited; the closing ShowOrHideLoadingEvent with
        /// IsLoading false is the only completion signal. The list is cleared first, so an offline
        /// or failed call leaves it empty. When offline, a message box is shown and no loading
        /// events are raised.
        /// </summary>
        public async void GetClassCollection()
        {
            ClassCollection.Clear();
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent.Invoke(this, new LoadingModel() { IsLoading = true });
            ExtendedAPIResponse resp = await WelvitorLoginViewModel.getUserClasses(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.UserWelvitorID[0], WelvitorAcademyViewModel.InstitutionWelvitorID[0]);
            if (resp.IsSuccessStatusCode)
            {

                WelvitorUserClassesResponse res = resp.Content as WelvitorUserClassesResponse;
                foreach (WelvitorUserClassesRespModel item in res.listofclasses)
                {

                    // Adds through the backing field, which is the same collection the property
                    // exposes, so the view sees each row as it is added.
                    classCollection.Add(new KClassItem() { KClassName = item.name, KClassDp = item.dp, KClassCode = item.code, KClassId = item.welvitorId, KClassUserCnt = item.userCount });
                }
            }
            else
            {
                // A failed request is only logged; the list stays empty and nothing is shown to
                // the user.
                log.Debug($"GetUserClasses: {resp.Error}");
            }
            ShowOrHideLoadingEvent.Invoke(this, new LoadingModel() { IsLoading = false });
        }

    }
}
