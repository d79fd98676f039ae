/*
 * Keeps the list of notifications shown to the user. GetNotificationItems replaces the list with
 * the server's notifications for the current classes and user type, AddNewNotification puts a
 * pushed JSON message at the top, and ClearAll clears the notifications on the server before
 * emptying the local list. Each raw notification passes through CreateNotificationItem, which
 * drops some types and turns the creation time into a short age. After each change the count text
 * is refreshed and HideNotificationsEvt reports whether the list is empty.
 */
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class KNotificationItem
    {
        public bool IsChosen { get; set; }
        public string KNotificationMessage { get; set; }
        public string KNotificationTitle { get; set; }
        public string KNotificationType { get; set; }
        public string KNotificationCreatedAt { get; set; }
        public string KNotificationClassId { get; set; }
        public string KNotificationFlowId { get; set; }
        public KNotificationItem() { }
    }
    public class KNotificationItemViewModel : ViewModelBase
    {
        private ObservableCollection<KNotificationItem> notificationCollection;

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        public event EventHandler<bool> HideNotificationsEvt;

        protected static readonly ILog log = LogManager.GetLogger(typeof(KNotificationItemViewModel));
        public ObservableCollection<KNotificationItem> NotificationCollection
        {
            get { return notificationCollection; }
            set
            {
                notificationCollection = value;
                OnPropertyChanged("NotificationCollection");
            }
        }
        /// <summary>
        /// Read-only count that raises no change notification of its own, so bindings to it do not
        /// refresh when the list changes.
        /// </summary>
        public int NotificationCount { get { return NotificationCollection.Count; } }

        private string NOTIFICATION_PREFIX = "NOTIFICATIONS({0})";
        /// <summary>
        /// The getter formats the live count, so three items give NOTIFICATIONS(3). The setter
        /// ignores the assigned value and only raises PropertyChanged, so assigning anything
        /// refreshes the bound text.
        /// </summary>
        public string KNotificationCount
        {
            get { return string.Format(NOTIFICATION_PREFIX, NotificationCollection.Count); }
            set
            {
                OnPropertyChanged("KNotificationCount");
            }
        }

        public KNotificationItemViewModel()
        {
            NotificationCollection = new ObservableCollection<KNotificationItem>();
        }


        /// <summary>
        /// Raises no loading events. On a successful status with parseable content the list is
        /// rebuilt from scratch; otherwise the existing list is left as it was.
        /// </summary>
        public async void GetNotificationItems()
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            // Sends the whole ClassID array, not just its first entry, together with the user
            // type.
            ExtendedAPIResponse resp = await NotificationApiViewModel.fetchNotification(new FetchNotificationRequest() { classIds = WelvitorAcademyViewModel.ClassID, receiverType = WelvitorAcademyViewModel.UserWelvitorType });
            if (resp.IsSuccessStatusCode)
            {
                NotificationResp responseModel = resp.Content as NotificationResp;
                if(responseModel != null)
                {
                    NotificationCollection.Clear();
                    foreach(Notification notif in responseModel.notifications)
                    {
                        KNotificationItem item = CreateNotificationItem(notif);
                        // A null item is a notification that CreateNotificationItem chose to drop,
                        // so it is skipped.
                        if(item != null)
                        {
                            NotificationCollection.Add(item);
                        }
                        
                    }

                    KNotificationCount = Convert.ToString(NotificationCollection.Count);
                    HideNotificationsEvt.Invoke(this, NotificationCollection.Count == 0);
                }

            }
            else
            {
                log.Debug($" GetNotificationItems {resp.Error}");
            }
        }

        /// <summary>
        /// Returns null for a null notification, an empty type, or the two live-class start and end
        /// types. Lesson-plan notifications take their title from the class name; any other type,
        /// broadcast included, uses the notification's own title. Missing fields become empty
        /// strings, and the creation time becomes an age such as 3h.
        /// </summary>
        private KNotificationItem CreateNotificationItem(Notification notif)
        {
            KNotificationItem notifItm = null;
            if(notif != null && !String.IsNullOrEmpty(notif.type))
            {

                switch (notif.type)
                {
                    case "BBB_LIVE_CLASS_STARTED":
                    case "BBB_LIVE_CLASS_ENDED":
                        break;
                    case "NEWLESSONPLAN":
                        notifItm = new KNotificationItem()
                        {
                            KNotificationClassId = (String.IsNullOrEmpty(notif.classId)) ? "" : notif.classId,
                            KNotificationCreatedAt = (String.IsNullOrEmpty(notif.createdAt)) ? "" : GetTimeFromNow(notif.createdAt),
                            KNotificationFlowId = (String.IsNullOrEmpty(notif.flowId)) ? "" : notif.flowId,
                            KNotificationMessage = (String.IsNullOrEmpty(notif.message)) ? "" : notif.message,
                            KNotificationTitle = (String.IsNullOrEmpty(notif.className)) ? "" : notif.className,
                            KNotificationType = (String.IsNullOrEmpty(notif.type)) ? "" : notif.type
                        };
                        break;
                    case "BROADCAST":
                    default:
                        notifItm = new KNotificationItem()
                        {
                            KNotificationClassId = (String.IsNullOrEmpty(notif.classId)) ? "" : notif.classId,
                            KNotificationCreatedAt = (String.IsNullOrEmpty(notif.createdAt)) ? "" : GetTimeFromNow(notif.createdAt),
                            KNotificationFlowId = (String.IsNullOrEmpty(notif.flowId)) ? "" : notif.flowId,
                            KNotificationMessage = (String.IsNullOrEmpty(notif.message)) ? "" : notif.message,
                            KNotificationTitle = (String.IsNullOrEmpty(notif.title)) ? "" : notif.title,
                            KNotificationType = (String.IsNullOrEmpty(notif.type)) ? "" : notif.type
                        };
                        break;
                }
                
            }

            return notifItm;
        }

        /// <summary>
        /// The server clear comes first, using the first user identifier as receiver; the local
        /// list is emptied only when that succeeds, and a failure is only logged.
        /// </summary>
        internal async void ClearAll()
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), System.Windows.MessageBoxButton.OK);
                return;
            }

            ClearNotificationRequest req = new ClearNotificationRequest() { receiverId = WelvitorAcademyViewModel.UserWelvitorID[0] };
            ExtendedAPIResponse resp = await NotificationApiViewModel.clearNotification(req);
            if (resp.IsSuccessStatusCode)
            {
                NotificationCollection.Clear();
                KNotificationCount = Convert.ToString(NotificationCollection.Count);
                HideNotificationsEvt.Invoke(this, NotificationCollection.Count==0);
            }
            else
            {
                log.Debug($" Notification ClearAll: {resp.Error}");
            }

        }

        /// <summary>
        /// Reports the age of a UTC timestamp by its largest whole unit only, truncated: 1 day 5
        /// hours gives 1D, and 45 minutes 10 seconds gives 45m. An age under one second, or a time
        /// in the future where every component is negative, gives the default 1s.
        /// </summary>
        public string GetTimeFromNow(string dt)
        {
            if (String.IsNullOrEmpty(dt))
                return "";
            string timeStr = "1s";

            CultureInfo iv= CultureInfo.InvariantCulture;
            string format = "yyyy-MM-ddTHH:mm:ss.fffZ";
            //"createdAt": "2020-06-15T11:16:28.816Z",
            DateTime created = DateTime.ParseExact(dt, format, iv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            TimeSpan  timeDiff = (DateTime.UtcNow) - created;

            if (timeDiff.Days > 0){
                timeStr = timeDiff.Days.ToString() + "D";
            }else if(timeDiff.Hours > 0){
                timeStr = timeDiff.Hours.ToString() + "h";
            }else if(timeDiff.Minutes > 0){
                timeStr = timeDiff.Minutes.ToString() + "m";
            }else if(timeDiff.Seconds > 0){
                timeStr = timeDiff.Seconds.ToString() + "s";
            }


            return timeStr;
        }

        /// <summary>
        /// Can be called from any thread; the work runs synchronously on the UI dispatcher, because
        /// WPF bindings expect the collection to be changed on the UI thread. The message is
        /// deserialized and its data part converted; a kept item is flagged IsChosen and inserted
        /// at index 0, so the newest shows first. The count and the empty-list event are raised
        /// even when the item was dropped.
        /// </summary>
        internal void AddNewNotification(string notifMsg)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                NotificationSocketResp resp = JsonConvert.DeserializeObject<NotificationSocketResp>(notifMsg);
                KNotificationItem item = CreateNotificationItem(resp.data);
                if (item != null)
                {
                    item.IsChosen = true;
                    NotificationCollection.Insert(0, item);
                }

                KNotificationCount = Convert.ToString(NotificationCollection.Count);
                HideNotificationsEvt.Invoke(this, NotificationCollection.Count == 0);
            }));
        }
    }
}
