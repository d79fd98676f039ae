/*
 * Connects the scratch pad to three Socket.IO connections and a set of REST calls for one board at
 * a time. The flow lesson socket syncs board items: incoming messages are parsed on the UI thread
 * into typed element objects and raised as events, and outgoing items go out through Broadcast
 * with the board ids stamped on. The notification socket runs from user login to logout. The
 * live-room socket carries device, tab, cursor and hand-raise traffic for a live class.
 * FlowBoardResponseRecvd drives the main sequence: leave the old board, store the new one, join
 * its flow room, then set up the live room over REST before opening the live socket. Element
 * uploads are run one at a time by a semaphore, and logout or Dispose stops all three sockets.
 */
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Arguments;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using TELVAREN.Utils;
using TELVAREN.WPF.Controls.Dialogs;
using log4net.Repository.Hierarchy;
using TELVAREN.QUATELOR.ScratchPad.Language;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public class FlowManager : IDisposable
    {
        /// <summary>
        /// Used only by the upload methods, to write exception messages and stack traces at debug
        /// level; other diagnostics go to the console.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(FlowManager));

        /// <summary>
        /// Window this manager calls back into: it hides the live session window when a live class
        /// ends, receives the raw text of every notification, and supplies the student list used to
        /// build live-room attendees.
        /// </summary>
        private MainWindow Main;

        /// <summary>
        /// Source of the login and logout events that start and stop the notification socket. The
        /// constructor subscribes to them once.
        /// </summary>
        private KLoginToolbar LoginToolbar;

        // Flow lesson listener
        private SocketConnectionHandler FlowLessonConnHandler;

        // Notification listener
        private SocketConnectionHandler NotificationConnHandler;
        /// <summary>
        /// Board currently joined; null until FlowBoardResponseRecvd first runs. DoFlowLogin,
        /// DoFlowLogout, Broadcast and the joinBoard message handling read or write its fields
        /// directly.
        /// </summary>
        private FlowBoardResp flowBoard;
        /// <summary>
        /// Dropped through PageBgChangedEvent, together with AddPageEvent, RemoveItemEvent and
        /// TextChangedEvent, are raised from ConnectionHandler_MessageRecvdEvt inside
        /// Dispatcher.Invoke. Their handlers therefore run on the UI thread, and each event carries
        /// one parsed element type.
        /// </summary>
        public event DropLayerEventHandler Dropped;
        public event ManipulationElementEventHanlder ElementsModifed;
        public event MediaChangedElementsEventHanlder MediaChangedEvent;
        public event PageChangedElementsEventHanlder PageManipulationEvent;
        public event EventHandler<PageBackgroundElements> PageBgChangedEvent;
        /// <summary>
        /// UserChangedEvent and CursorUpdateEvent are raised by the live-room socket handlers with
        /// the deserialized payload, on whatever thread the socket library calls back on.
        /// </summary>
        public event EventHandler<UserChangedElements> UserChangedEvent;
        public event EventHandler<MousePointerElements> CursorUpdateEvent;
        public event PageAddingElementsEventHanlder AddPageEvent;
        public event ItemRemoveElementsEventHanlder RemoveItemEvent;
        public event EventHandler<SimpleText> TextChangedEvent;
        public event EventHandler<LiveSessionTabType> LiveSessionPanelOpenedEvt;
        /// <summary>
        /// LiveRoomPanelOpenedEvt, LiveRoomDeviceStatusEvt and LiveRoomNewMsgEvt are raised from
        /// LiveRoomConnHandler_ChannelRecvdEvt, which translates status strings arriving on the
        /// live-room channel.
        /// </summary>
        public event EventHandler<LiveSessionTabType> LiveRoomPanelOpenedEvt;
        public event EventHandler<LiveRoomDeviceStatus> LiveRoomDeviceStatusEvt;
        public event System.EventHandler LiveRoomNewMsgEvt;
        /// <summary>
        /// Raised by the background-image overload of UploadToServer once the server has returned a
        /// response.
        /// </summary>
        public event EventHandler<BgUploadMediaResponse> PageBgUploadedEvent;

        /// <summary>
        /// Join URL of the live meeting. GetGoLiveUrl sets it from a RESOURCE_UPDATED response.
        /// StopLiveConnection, HandleEndLiveMeeting and a failed DoBBBLogin reset it to "".
        /// </summary>
        string LiveRoomURL = "";

        /// <summary>
        /// Initial and maximum count of 1, so only one element upload runs at a time; later calls
        /// wait asynchronously in WaitAsync until the finally block of the running upload releases
        /// it.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);




        /// <summary>
        /// Returns "" while no board is loaded.
        /// </summary>
        public string FlowId
        {
            get 
            {
                if (flowBoard == null) return "";
                return flowBoard.flowId;
            }
            // An assignment takes effect only when a board is loaded and already has a non-empty
            // flowId. With no board, or a board whose flowId is empty, the value is dropped.
            set
            {
                if (flowBoard != null)
                {
                    if(!string.IsNullOrEmpty(flowBoard.flowId))
                        flowBoard.flowId = value;
                }
            }
        }

        public string FlowName { get; private set; }
        
        /// <summary>
        /// Returns "" while no board is loaded, otherwise the board's institute id as received.
        /// </summary>
        public string InstituteWelvitorId
        {
            get
            {
                if (flowBoard == null) return "";
                return flowBoard.instituteWelvitorId;
            }
        }
        /// <summary>
        /// A string rather than a bool: it returns "False" while no board is loaded, otherwise the
        /// board's isPublished text unchanged. The empty private setter discards any assignment.
        /// </summary>
        public string FlowPublished
        {
            get
            {
                if (flowBoard == null) return "False";
                return flowBoard.isPublished;
            }
            private set { }
        }
        /// <summary>
        /// Read-only view of LiveRoomURL; the setter body is empty.
        /// </summary>
        public string FlowLiveSessionUrl
        {
            get { return LiveRoomURL; }
            private set { }
        }
        /// <summary>
        /// Session id of the current live room model, or "" when no model is held, for example
        /// after StopLiveConnection or HandleEndLiveMeeting.
        /// </summary>
        public string FlowLiveSessionToken
        {
            get 
            { 
                if (LiveRoomModel == null) return "";
                return LiveRoomModel.sessionID; 
            }
            private set { }
        }
        /// <summary>
        /// False when there is no room model. Otherwise isLive goes through Convert.ToBoolean, so
        /// the room update must carry a value that converts to a bool.
        /// </summary>
        public bool IsLiveSessionRunning
        {
            get
            {
                if (LiveRoomModel == null) return false;
                return Convert.ToBoolean(LiveRoomModel.isLive);
            }
            private set { }
        }




        /// <summary>
        /// Latest room state. GetGoLiveUrl stores a deep clone of the StartMeeting room, each
        /// room-updated push replaces it wholesale, and stopping, ending or a failed setup sets it
        /// to null.
        /// </summary>
        private LiveRoomModel LiveRoomModel;
        /// <summary>
        /// Created here and again by InitLiveRoomConnHandler after StopLiveConnection has stopped
        /// it and set it to null.
        /// </summary>
        private LiveRoomSIOConnHandler LiveRoomConnHandler;

        /// <summary>
        /// These events forward the live-room socket pushes of room state, speaking, joining and
        /// mic status, and hand raise or lower, each carrying the deserialized model or the user id
        /// text.
        /// </summary>
        public event EventHandler<LiveRoomModel> LiveRoomUpdated;
        public event EventHandler<SpeakingStatusModel> SpeakingStatusUpdated;
        public event EventHandler<MicJoiningStatusModel> JoiningStatusUpdated;
        public event EventHandler<MicJoiningStatusModel> MicStatusUpdated;
        public event EventHandler<string> UserHandRaisedEvt;
        public event EventHandler<string> UserHandUnRaisedEvt;
        /// <summary>
        /// Conference type of the last GetGoLiveUrl call. When the channel reports the conference
        /// ready, AudioOn_CameraOn makes this manager enable drawing automatically.
        /// </summary>
        private KGoLiveType CurrConfType;
        /// <summary>
        /// Creates all three connection handlers but starts none. The notification socket starts on
        /// the login event, the flow socket on the first DoFlowLogin, and the live socket after
        /// SetupLiveClassV2 succeeds.
        /// </summary>
        public FlowManager(MainWindow main, KLoginToolbar loginToolbar)
        {
            Main = main;
            LoginToolbar = loginToolbar;

            LoginToolbar.UserLoggedInEvt += LoginToolbar_UserLoggedInEvt;
            LoginToolbar.UserLoggedOutEvt += LoginToolbar_UserLoggedOutEvt;

            FlowLessonConnHandler = new SocketConnectionHandler();

            NotificationConnHandler = new SocketConnectionHandler();

            LiveRoomConnHandler = new LiveRoomSIOConnHandler();
        }

        private void LoginToolbar_UserLoggedInEvt(object sender, EventArgs e)
        {
            InitNotificationConnHandler();
        }

        private void LoginToolbar_UserLoggedOutEvt(object sender, EventArgs e)
        {
            StopNotificationConnHandler();
        }

        /// <summary>
        /// Does nothing if the notification socket is already connected. Otherwise it starts the
        /// socket with the notification token and then subscribes the logging, notification and
        /// error handlers to the handler object.
        /// </summary>
        private async void InitNotificationConnHandler()
        {
            if(NotificationConnHandler == null)
            {
                NotificationConnHandler = new SocketConnectionHandler();
            }
            if(NotificationConnHandler.State == SocketIOState.Connected)
            {
                return;
            }
            NotificationConnHandler.Start(UrlUtils.welvitorBroadcast_URL,
                WelvitorAcademyViewModel.NotificationToken, "");

            NotificationConnHandler.StartedEvt += (s, e) =>
            {
                Console.WriteLine("NotificationConnHandler start");
            };

            NotificationConnHandler.StoppedEvt += (e) =>
            {
                Console.WriteLine("NotificationConnHandler stop");
            };
             
            // Every notification is forwarded to Main as raw text. Before that, a LIVE_CLASS_ENDED
            // message whose WhiteboardId equals the current FlowId first waits for the live
            // session window to close. For example, if FlowId is "f1" and the message has type
            // LIVE_CLASS_ENDED and WhiteboardId "f1", the window is hidden and then the text is
            // forwarded. Any other type or id is only forwarded.
            NotificationConnHandler.NotificationRecvdEvt += async (e)=>
            {
                Console.WriteLine("NotificationConnHandler notification:" + e.Text);
                NotifyConnRespModel notifyData = JsonConvert.DeserializeObject<NotifyConnRespModel>(e.Text);
                if (notifyData.Message != null && notifyData.Message.Type != null)
                {
                    if (notifyData.Message.Type.Equals("LIVE_CLASS_ENDED"))
                    {
                        Console.WriteLine("notification live_class_ended {0}: {1}", this.FlowId, notifyData.Message.WhiteboardId);
                        if (notifyData.Message.WhiteboardId.Equals(this.FlowId))
                        {
                            
                            await Main.HideLiveSessionWindow();

                        }
                    }

                }
                Main.NotificationRecvd(e.Text);
            };

            NotificationConnHandler.ErrEvt += (e) =>
            {
                Console.WriteLine("NotificationConnHandler error:" + e.Text);
            };

            await Task.Delay(1000);
        }

        /// <summary>
        /// Sets the field to null after stopping, so the next login goes through
        /// InitNotificationConnHandler and builds a new handler with a fresh set of subscriptions.
        /// </summary>
        private void StopNotificationConnHandler()
        {
            if(NotificationConnHandler != null)
            {
                NotificationConnHandler.Stop();
                NotificationConnHandler = null;
            }
        }

        /// <summary>
        /// Full teardown on user logout: flow, notification and live sockets are all stopped and
        /// their handlers dropped.
        /// </summary>
        internal void HandlerUserLogout()
        {
            StopFlowConnHandler();
            StopNotificationConnHandler();
            StopLiveConnection();
        }

        /// <summary>
        /// Leaves the current board only. The live connection is stopped, and the flow room is left
        /// with a logout message while the flow socket itself stays open for the next board.
        /// </summary>
        internal void HandlerBoardLogout()
        {
            DoBBBLogout();
            DoFlowLogout();
        }

        /// <summary>
        /// Starts the flow socket only while its state is still None, so an instance that has
        /// already started is never started a second time. Once connected, StartedEvt calls
        /// DoFlowLogin again, and that call now finds the socket connected and joins the board.
        /// </summary>
        private void InitFlowConnHandler()
        {
            if (FlowLessonConnHandler == null)
            {
                FlowLessonConnHandler = new SocketConnectionHandler();
            }
            if (FlowLessonConnHandler.State != SocketIOState.None)
            {
                return;
            }
            FlowLessonConnHandler.Start(UrlUtils.welvitorFlow_URL, "", "");
            FlowLessonConnHandler.StartedEvt += ConnectionHandler_StartedEvt;

            FlowLessonConnHandler.StoppedEvt += ConnectionHandler_StoppedEvt;

            FlowLessonConnHandler.MessageRecvdEvt += ConnectionHandler_MessageRecvdEvt;
        }

        /// <summary>
        /// Sets the field to null after stopping, so a later DoFlowLogin builds a new handler
        /// through InitFlowConnHandler.
        /// </summary>
        private void StopFlowConnHandler()
        {
            if (FlowLessonConnHandler != null)
            {
                FlowLessonConnHandler.Stop();
                FlowLessonConnHandler = null;
            }
        }

        /// <summary>
        /// Second half of the deferred login: DoFlowLogin returned early while the socket was
        /// connecting, and this call now performs LoginToSocket.
        /// </summary>
        private void ConnectionHandler_StartedEvt(object sender, EventArgs e)
        {
            Console.WriteLine("ConnectionHandler_StartedEvt ");
            DoFlowLogin();
        }

        private void ConnectionHandler_MessageRecvdEvt(ResponseArgs args)
        {
            // The whole message is handled synchronously on the UI dispatcher, because the parsed
            // elements and the handlers that receive them are WPF objects.
            Application.Current.Dispatcher.Invoke(() => {
                JObject jObject = JObject.Parse(args.Text);
                // The joinBoard reply carries the id this client has on the socket. It is saved on
                // the current board and then goes through the parser like any other message.
                if(jObject.Property("type") != null && ((string)jObject.Property("type").Value).Equals("joinBoard"))
                {
                    flowBoard.socketId = (string)jObject.Property("id").Value;
                }

                // The parser returns a single object. The first type test below that matches it
                // decides which event fires. A null result or an unlisted type raises nothing.
                object element = FlowItemParser.ParseFlowItem(jObject);

                if (element != null && element is FrameworkElement)
                {
                    Dropped((this), new DropLayerEventArgs((element as FrameworkElement)));
                }
                else if (element != null && element is ManipulationElements)
                {
                    ElementsModifed((this),
                        new ManipulationElementsEventArgs((element as ManipulationElements)));
                }
                else if (element != null && element is MediaChangedElements)
                {
                    MediaChangedEvent((this),
                        new MediaChangedElementsEventArgs((element as MediaChangedElements)));
                }
                else if (element != null && element is PageAddingElements)
                {
                    AddPageEvent((this),
                        new PageAddingElementsEventArgs((element as PageAddingElements)));
                }
                else if (element != null && element is PageManipulationElements)
                {
                    PageManipulationEvent((this),
                        new PageChangedElementsEventArgs((element as PageManipulationElements)));
                }
                else if (element != null && element is ItemRemoveElements)
                {
                    RemoveItemEvent((this),
                        new ItemRemoveElementsEventArgs((element as ItemRemoveElements)));
                }
                else if (element != null && element is SimpleText)
                {
                    TextChangedEvent((this),
                        (element as SimpleText));
                }
                else if (element != null && element is PageBackgroundElements &&
                    PageBgChangedEvent != null)
                {
                    PageBgChangedEvent((this),
                        (element as PageBackgroundElements));
                }

            });
        }

        /// <summary>
        /// Only a server-side disconnect sets the handler to null, which lets the next DoFlowLogin
        /// build and start a new one. For any other reason the stopped instance is kept, and
        /// InitFlowConnHandler will not restart it because its state is no longer None.
        /// </summary>
        private void ConnectionHandler_StoppedEvt(ResponseArgs args)
        {
            Console.WriteLine("ConnectionHandler_StoppedEvt text:" + args.Text);
            if (args.Text == DisconnectReason.IOServerDisconnect)
                FlowLessonConnHandler = null;
        }

        /// <summary>
        /// When the socket is missing or not yet connected, this call only starts the connection
        /// and returns; the actual login happens from ConnectionHandler_StartedEvt. When connected,
        /// it joins using the board's classId, flowId and name.
        /// </summary>
        private void DoFlowLogin()
        {
            
            if (FlowLessonConnHandler == null || (FlowLessonConnHandler != null && FlowLessonConnHandler.State != SocketIOState.Connected))
            {
                InitFlowConnHandler();
                return;
            }
            FlowLessonConnHandler.LoginToSocket(flowBoard.classId, flowBoard.flowId, "KTL", "", flowBoard.name);
        }

        /// <summary>
        /// Sends a logout for the current board's class and flow ids. The socket connection itself
        /// stays open.
        /// </summary>
        private void DoFlowLogout()
        {
            if (FlowLessonConnHandler != null)
            {
                FlowLessonConnHandler.LogoutFromSocket(flowBoard.classId, flowBoard.flowId);
            }
        }

        /// <summary>
        /// Both failure paths of SetupLiveClassV2, no internet and a rejected REST call, leave no
        /// URL and no room model. On success the live-room socket is opened.
        /// </summary>
        private async Task DoBBBLogin(bool isBoardOnline)
        {
            Console.WriteLine("DoBBBLogin");
            if(await SetupLiveClassV2() == false)
            {
                LiveRoomURL = "";
                LiveRoomModel = null;
            }
            else
            {

                await StartLiveConnection();
            }

            
        }

        private void DoBBBLogout()
        {
            Console.WriteLine("DoBBBLogout");
            StopLiveConnection();
        }

        /// <summary>
        /// When a different board arrives, the old live and flow rooms are left first, while
        /// flowBoard still holds the old ids that DoFlowLogout sends. If the same flowId arrives
        /// again, nothing is left and the login is simply repeated. In both cases the live room is
        /// set up last, after the flow login has been sent or deferred.
        /// </summary>
        internal async void FlowBoardResponseRecvd(FlowBoardResp newBoardResp, string flowname)
        {
            if (flowBoard != null && newBoardResp.flowId != flowBoard.flowId)
            {
                Console.WriteLine("FlowBoardResponseRecvd current board:" + flowBoard?.ToString());
                DoBBBLogout();
                DoFlowLogout();
            }
            Console.WriteLine("FlowBoardResponseRecvd new board:" + newBoardResp?.ToString());
            flowBoard = newBoardResp;
            FlowName = flowname;
            DoFlowLogin();

            await DoBBBLogin(Convert.ToBoolean(newBoardResp.isOnline));
        }

        /// <summary>
        /// Writes classId and flowId into the caller's JObject, which changes the caller's object,
        /// and sends it only while the flow socket is connected. Otherwise the message is dropped
        /// without notice.
        /// </summary>
        internal async void Broadcast(JObject jObject)
        {
            if(FlowLessonConnHandler != null)
            {
                if (FlowLessonConnHandler.State == SocketIOState.Connected)
                {
                    jObject["classId"] = flowBoard.classId;
                    jObject["flowId"] = flowBoard.flowId;
                    FlowLessonConnHandler.Send(jObject);
                }
            }
            await Task.Delay(500);
        }

        /// <summary>
        /// Uploads the media behind a board element and reports the outcome through uploadCallback.
        /// The semaphore keeps uploads in sequence, and the finally block releases it on every
        /// path, including the early returns.
        /// </summary>
        internal async void UploadToServer(FrameworkElement fel,
            JObject jo,
            EventHandler<eMediaUploadResult> uploadCallback)
        {
            try
            {
                await semaphoreSlim.WaitAsync();
                if (flowBoard == null)
                {
                    uploadCallback((this), eMediaUploadResult.Failed);
                    return;
                }

                string filename = string.Empty;
                string filePath = string.Empty;
                string mediaType = string.Empty;
                Stream fileStream = null;
                // Images are rendered to a PNG stream. Only NRectImage provides a source path, so
                // for ellipse and free-form images filePath and filename stay empty.
                if (fel is NRectImage
                    || fel is NEllipseImage
                    || fel is NFreeFormImage)
                {
                    if (fel is NRectImage)
                        filePath = (fel as NRectImage).SrcPath;

                    filename = Path.GetFileName(filePath);
                    mediaType = "image";
                    fileStream = NImageHelper.GetVisualStreamAsPng(fel);
                }
                else if (fel is NVideo)
                {
                    // Videos, Office documents and PDFs are all cast to ClosableVideo to read
                    // their file path, and they are uploaded from disk rather than from a stream.
                    ClosableVideo v = (ClosableVideo)(fel as NVideo);
                    filename = Path.GetFileName(v.Path);
                    filePath = v.Path;
                    mediaType = "video";
                }
                else if (fel is OfficeViewer
                    && ((fel as OfficeViewer).FileType == FileTypes.Docx))
                {
                    ClosableVideo v = (ClosableVideo)(fel as OfficeViewer);
                    filename = Path.GetFileName(v.Path);
                    filePath = v.Path;
                    mediaType = "document/doc";
                }
                else if (fel is OfficeViewer
                    && ((fel as OfficeViewer).FileType == FileTypes.Excel))
                {
                    ClosableVideo v = (ClosableVideo)(fel as OfficeViewer);
                    filename = Path.GetFileName(v.Path);
                    filePath = v.Path;
                    mediaType = "document/xls";
                }
                else if (fel is OfficeViewer
                    && ((fel as OfficeViewer).FileType == FileTypes.Powerpoint))
                {
                    ClosableVideo v = (ClosableVideo)(fel as OfficeViewer);
                    filename = Path.GetFileName(v.Path);
                    filePath = v.Path;
                    mediaType = "document/ppt";
                }
                else if (fel is PDFViewer)
                {
                    ClosableVideo v = (ClosableVideo)(fel as PDFViewer);
                    filename = Path.GetFileName(v.Path);
                    filePath = v.Path;
                    mediaType = "document/pdf";
                }
                else
                {
                    uploadCallback((this), eMediaUploadResult.Failed);
                    return;
                }

                // If the element's s3Url already contains http: or https:, the result is Failed
                // and no upload is made; a missing s3Url counts as empty and the upload goes
                // ahead.
                string s3Url = (jo.Property("s3Url") != null)
                    ? jo.Property("s3Url").Value.ToString()
                    : string.Empty;
                if (s3Url.Contains("http:") || s3Url.Contains("https:"))
                {
                    uploadCallback((this), eMediaUploadResult.Failed);
                    return;
                }

                CloudUploadMediaResponse resp = null;

                try
                {
                    // Adds the board's institute id to the caller's JObject. The calls below then
                    // read creatorId, classId, flowId, elementId and pageId from it as well, and a
                    // missing property throws, which is reported as Error.
                    jo["instituteWelvitorId"] = flowBoard.instituteWelvitorId;

                    // Image case: stream set, so UploadStream, even though filename may be "".
                    // Video case: path set and stream null, so UploadFile. An element with neither
                    // would also go to UploadStream.
                    if (String.IsNullOrEmpty(filePath) || fileStream != null)
                    {
                        resp =
                            await MediaUploader.UploadStream(
                                mediaType.ToString(),
                                fileStream,
                                filename,
                                (string)jo.Property("creatorId").Value,
                                (string)jo.Property("classId").Value,
                                (string)jo.Property("flowId").Value,
                                (string)jo.Property("elementId").Value,
                                (string)jo.Property("pageId").Value,
                                (string)jo.Property("instituteWelvitorId").Value);
                    }
                    else
                    {
                        resp =
                            await MediaUploader.UploadFile(
                                mediaType.ToString(),
                                filePath,
                                (string)jo.Property("creatorId").Value,
                                (string)jo.Property("classId").Value,
                                (string)jo.Property("flowId").Value,
                                (string)jo.Property("elementId").Value,
                                (string)jo.Property("pageId").Value,
                                (string)jo.Property("instituteWelvitorId").Value);
                    }
                    // Maps the response to a result: success gives Successful, an errorMsg of
                    // exactly "failed" gives Error, and any other errorMsg gives
                    // SignedURLReceived. For example, success false with errorMsg "timeout"
                    // reports SignedURLReceived.
                    if (resp.success)
                        uploadCallback((this), eMediaUploadResult.Successful);
                    else
                    {
                        if (!resp.errorMsg.Equals("failed"))
                        {
                            uploadCallback((this), eMediaUploadResult.SignedURLReceived);
                        }
                        else
                        {
                            uploadCallback((this), eMediaUploadResult.Error);
                        }
                    }
                }
                catch (Exception excp)
                {
                    log.Debug(excp.Message);
                    log.Debug(excp.StackTrace);

                    if (uploadCallback != null)
                    {
                        uploadCallback((this), eMediaUploadResult.Error);
                    }
                }
            }
            catch (Exception excp)
            {
                log.Debug(excp.Message);
                log.Debug(excp.StackTrace);

                if (uploadCallback != null)
                {
                    uploadCallback((this), eMediaUploadResult.Error);
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Uploads a page background image from a path when a board is loaded, and does nothing
        /// otherwise. It does not take the upload semaphore. A non-null response is passed on
        /// through PageBgUploadedEvent if anyone subscribes; a null response or an exception is
        /// only logged.
        /// </summary>
        internal async void UploadToServer(string path, string pageId)
        {
            BgUploadMediaResponse respBg = null;
            try
            {
                if (flowBoard != null)
                {

                    respBg = await MediaUploader.UploadStream(
                                path,
                                "1",
                                flowBoard.flowId,
                                pageId,
                                flowBoard.instituteWelvitorId,
                                flowBoard.classWelvitorId
                                );
                    if (respBg != null)
                    {
                        if (PageBgUploadedEvent != null)
                            PageBgUploadedEvent(this, respBg);
                    }
                    else
                    {
                        log.Debug("Background upload failed...");
                    }
                }
            }
            catch (Exception excp)
            {
                log.Debug(excp.Message);
                log.Debug(excp.StackTrace);
            }
        }

        /// <summary>
        /// Returns "" unless both FlowId and the token are non-empty and the server answers
        /// successfully with a public URL. Each step of the response chain is checked for null. A
        /// failed status code also shows a localized error message box.
        /// </summary>
        internal async Task<string> GetGoliveUrl(string AccessToken)
        {
            string liveurl = "";
            if(!String.IsNullOrEmpty(FlowId) && !String.IsNullOrEmpty(AccessToken))
            {
                ExtendedAPIResponse resp = await WelvitorLoginViewModel.getGoLiveUrlFromServer(this.FlowId, AccessToken);
                if (resp.IsSuccessStatusCode)
                {
                    WelvitorGoLiveResponse public_live = resp.Content as WelvitorGoLiveResponse;
                    if(public_live != null)
                    {
                        if (public_live.publics != null)
                        {
                            if (public_live.publics.url != null)
                            {
                                liveurl = public_live.publics.url.ToString();
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(LangSource.Get("WebError"), LangSource.Get("ErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            return liveurl;
        }

        /// <summary>
        /// On a successful end-meeting call, clears the stored URL and room model and returns true
        /// with the session id read from the response. Every other case, including an empty FlowId
        /// or token, returns false and "" with the stored state unchanged.
        /// </summary>
        internal async Task<Tuple<bool, string>> HandleEndLiveMeeting(string AccessToken, string WelvitorId)
        {
            if (!String.IsNullOrEmpty(this.FlowId) && !String.IsNullOrEmpty(AccessToken))
            {
                ExtendedAPIResponse resp = await WelvitorGoLiveViewModel.Instance.EndMeeting(this.FlowId, AccessToken);
                if (resp.IsSuccessStatusCode)
                {
                    LiveRoomURL = "";
                    LiveRoomModel = null;

                    return new Tuple<bool,string>(true, (resp.Content as LiveRoomResponse).message.room.sessionID);
                }
            }

            return new Tuple<bool, string>(false, "");
        }

        /// <summary>
        /// Sends the cursor position as JSON text under the UPDATE_CURSOR event. When there is no
        /// live socket the call is ignored.
        /// </summary>
        internal async void HandleLiveRoomCursorUpdateSend(JObject cursorPointer)
        {
            if (LiveRoomConnHandler == null) return;

            await LiveRoomConnHandler.SendCursorUpdate("UPDATE_CURSOR",
                cursorPointer.ToString());
        }

        /// <summary>
        /// Turns a device toggle into one live-room emit: the event name comes from LiveRoomEvtDict
        /// and the argument from LiveRoomEmitArgDict, chosen by isEnabled. Device types without a
        /// case send nothing.
        /// </summary>
        internal async void HandleLiveRoomSocketSend(LiveRoomDeviceType deviceType, bool isEnabled ,string userId = "")
        {
            if (LiveRoomConnHandler == null) return;

            switch (deviceType)
            {
                case LiveRoomDeviceType.Camera:
                    if (LiveRoomConnHandler != null)
                    {
                        await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.Camera],
                        isEnabled ? KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.TurnOnCamera] :
                                       KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.TurnOffCamera]);
                    }
                    break;
                // Drawing and GlobalCollab share one branch, and both send the collaboration
                // enable or disable argument under the GlobalCollab event name.
                case LiveRoomDeviceType.Drawing:
                case LiveRoomDeviceType.GlobalCollab:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.GlobalCollab],
                        KGoLive.LiveRoomEmitArgDict[isEnabled ? LiveRoomEmitArg.ENABLE_COLLABORATION : LiveRoomEmitArg.DISABLE_COLLABORATION]);
                    break;
                case LiveRoomDeviceType.ScreenShare:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[deviceType],
                        KGoLive.LiveRoomEmitArgDict[isEnabled ? LiveRoomEmitArg.ENABLE_SCREENSHARE : LiveRoomEmitArg.DISABLE_SCREENSHARE]);
                    break;
                case LiveRoomDeviceType.GlobalMic:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[deviceType],
                        KGoLive.LiveRoomEmitArgDict[isEnabled ? LiveRoomEmitArg.ENABLE_GLOBAL_MICROPHONE : LiveRoomEmitArg.DISABLE_GLOBAL_MICROPHONE]);
                    break;
                case LiveRoomDeviceType.Whiteboard:
                    if (LiveRoomConnHandler != null)
                    {
                        await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.Whiteboard],
                        isEnabled ? KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.TurnOnWhiteboard] :
                                       KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.TurnOffWhiteboard]);
                    }
                    break;
                // In this branch isEnabled true sends the UserIdle argument and false sends
                // UserSpeaking.
                case LiveRoomDeviceType.SpeakingStatus:
                    if (LiveRoomConnHandler != null)
                    {
                        await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.SpeakingStatus],
                            isEnabled ? KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.UserIdle] :
                            KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.UserSpeaking]);
                    }
                    break;
                 case LiveRoomDeviceType.Microphone:
                     if (LiveRoomConnHandler != null)
                     {
                         await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.Microphone],
                         isEnabled ? KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.ENABLE_MICROPHONE] :
                                        KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.DISABLE_MICROPHONE]);
                     }
                     break;
                 // The access and mute branches send JSON text in place of a fixed argument, for
                 // example {"hasDrawingAccess": true, "userID": "u1"}. With the default userId the
                 // id is "".
                 case LiveRoomDeviceType.GrantDrawingAccess:
                    if (LiveRoomConnHandler != null)
                    {
                        JObject jParam = new JObject();
                        jParam.Add("hasDrawingAccess", isEnabled);
                        jParam.Add("userID", userId);
                        await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.GrantDrawingAccess],
                        jParam.ToString());
                    }
                    break;
                 case LiveRoomDeviceType.ToggleMute:
                    if (LiveRoomConnHandler != null)
                    {
                        JObject jParam = new JObject();
                        jParam.Add("isMuted", isEnabled);
                        jParam.Add("userID", userId);
                        await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.ToggleMute],
                        jParam.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// All tab switches use the TABCHANGE event with a tab-specific argument. Choosing the
        /// KGoLive tab sends nothing.
        /// </summary>
        internal async void HandleLiveRoomTabChange(LiveSessionTabType sessionTabType)
        {
            if (LiveRoomConnHandler == null) return;

            switch(sessionTabType)
            {
                case LiveSessionTabType.Whiteboard:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.TABCHANGE],
                        KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.VIDEO_TABCHANGE]);
                    break;
                case LiveSessionTabType.KChat:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.TABCHANGE],
                        KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.CHAT_TABCHANGE]);
                    break;
                case LiveSessionTabType.Students:
                    await LiveRoomConnHandler.SendLiveDeviceStatus(KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.TABCHANGE],
                        KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.USERS_TABCHANGE]);
                    break;
                case LiveSessionTabType.KGoLive:
                    break;
            }
        }

        /// <summary>
        /// Ids of users whose hands are currently raised, kept free of duplicates by the raise and
        /// unraise handlers and replayed after each room update.
        /// </summary>
        private List<string> handRaisedUsersList = new List<string>();

        /// <summary>
        /// Builds a handler if StopLiveConnection dropped the old one, returns early if it is
        /// already connected, and otherwise starts the connection for the current FlowId with the
        /// access token before subscribing all live-room handlers.
        /// </summary>
        private async Task InitLiveRoomConnHandler()
        {
            if (LiveRoomConnHandler == null)
            {
                LiveRoomConnHandler = new LiveRoomSIOConnHandler();
            }
            if (LiveRoomConnHandler.State == SocketIOState.Connected)
            {
                Console.WriteLine("LiveRoomConnHandler Connection is already connected, return");
                return;
            }
            LiveRoomConnHandler.Start(UrlUtils.welvitorLiveClassConnServer_URL,
                UrlUtils.welvitorLiveClassConnSocket_PATH,
                WelvitorAcademyViewModel.AccessToken,
                FlowId);

            LiveRoomConnHandler.StartedEvt += OnLiveConnStarted;

            LiveRoomConnHandler.StoppedEvt += (e) =>
            {
                Console.WriteLine("LiveRoomConnHandler stop");
            };

            LiveRoomConnHandler.ErrEvt += (e) =>
            {
                Console.WriteLine("LiveRoomConnHandler error:" + e.Text);
            };

            LiveRoomConnHandler.ChannelRecvdEvt += LiveRoomConnHandler_ChannelRecvdEvt;

            LiveRoomConnHandler.RoomUpdatedEvt += LiveRoomConnHandler_RoomUpdatedEvt;

            LiveRoomConnHandler.CursorUpdatedEvt += LiveRoomConnHandler_CursorUpdatedEvt;

            LiveRoomConnHandler.UserLeftEvt += LiveRoomConnHandler_UserLeftEvt;

            LiveRoomConnHandler.SpeakingStatusUpdatedEvt += LiveRoomConnHandler_SpeakingStatusUpdatedEvt;

            LiveRoomConnHandler.JoiningStatusUpdatedEvt += LiveRoomConnHandler_JoiningStatusUpdatedEvt;

            LiveRoomConnHandler.MicConnectedEvt += LiveRoomConnHandler_MicConnectedEvt;

            LiveRoomConnHandler.UserHandRaisedEvt += LiveRoomConnHandler_UserHandRaisedEvt;
            LiveRoomConnHandler.UserHandUnRaisedEvt += LiveRoomConnHandler_UserHandUnRaisedEvt;
            
            await Task.Delay(1000);
        }

        /// <summary>
        /// Empties the list, so a later room update replays no raised hands.
        /// </summary>
        internal void ClearUserHandRaisedList()
        {
            this.handRaisedUsersList?.Clear();
        }

        private void LiveRoomConnHandler_UserHandRaisedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_UserHandRaisedEvt :" + args.Text);
            // FirstOrDefault returns null when the id is not listed. Only then is the id added and
            // UserHandRaisedEvt raised, so a repeated raise for the same user is ignored.
            if (string.IsNullOrEmpty(this.handRaisedUsersList.Where(x => x.Equals(args.Text)).FirstOrDefault()))
            {
                this.handRaisedUsersList.Add(args.Text);
                if(UserHandRaisedEvt != null)
                    UserHandRaisedEvt(this, args.Text);
            }
        }

        private void LiveRoomConnHandler_UserHandUnRaisedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_UserHandUnRaisedEvt :" + args.Text);
            // Removes the stored entry and raises UserHandUnRaisedEvt only when the id was listed;
            // an unraise for an unknown user does nothing.
            string found = this.handRaisedUsersList.Where(x => x.Equals(args.Text)).FirstOrDefault();
            if (!string.IsNullOrEmpty(found))
            {
                this.handRaisedUsersList.Remove(found);
                if (UserHandUnRaisedEvt != null)
                    UserHandUnRaisedEvt(this, args.Text);
            }
        }

        private void LiveRoomConnHandler_MicConnectedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_MicConnectedEvt :" + args.Text);

            // Mic-connected pushes use the same model type as joining-status pushes but are
            // forwarded through MicStatusUpdated.
            MicJoiningStatusModel data = JsonConvert.DeserializeObject<MicJoiningStatusModel>(args.Text);

            if (MicStatusUpdated != null)
                MicStatusUpdated(this, data);

        }

        private void LiveRoomConnHandler_JoiningStatusUpdatedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_JoiningStatusUpdatedEvt :" + args.Text);

            MicJoiningStatusModel data = JsonConvert.DeserializeObject<MicJoiningStatusModel>(args.Text);

            if (JoiningStatusUpdated != null)
                JoiningStatusUpdated(this, data);
        }

        private void LiveRoomConnHandler_SpeakingStatusUpdatedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_SpeakingStatusUpdatedEvt :" + args.Text);

            SpeakingStatusModel data = JsonConvert.DeserializeObject<SpeakingStatusModel>(args.Text);
            
            if (SpeakingStatusUpdated != null)
                SpeakingStatusUpdated(this, data);
        }

        private void LiveRoomConnHandler_CursorUpdatedEvt(ResponseArgs args)
        {
            // Cursor pushes are deserialized and forwarded without console output, unlike the
            // other live-room handlers.
            MousePointerElements data = JsonConvert.DeserializeObject<MousePointerElements>(args.Text);

            if (CursorUpdateEvent != null)
                CursorUpdateEvent(this, data);
        }

        private void LiveRoomConnHandler_UserLeftEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_UserLeftEvt :" + args.Text);
            UserChangedElements data = JsonConvert.DeserializeObject<UserChangedElements>(args.Text);

            if (UserChangedEvent != null)
                UserChangedEvent(this, data);
        }

        private void LiveRoomConnHandler_RoomUpdatedEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_RoomUpdatedEvt :" + args.Text);
            // The pushed room replaces the stored model entirely, so IsLiveSessionRunning and
            // FlowLiveSessionToken reflect it right away.
            LiveRoomModel liveRoomModel = JsonConvert.DeserializeObject<LiveRoomModel>(args.Text);

            LiveRoomModel = liveRoomModel;

            Console.WriteLine("Got LiveRoomConnHandler_RoomUpdatedEvt islive:" + IsLiveSessionRunning.ToString());
            
            if(LiveRoomUpdated != null)
                LiveRoomUpdated(this, LiveRoomModel);

            // After each room update every remembered raised hand is raised again, so listeners
            // receive the current hands after the room refresh.
            foreach (string u in handRaisedUsersList)
            {
                UserHandRaisedEvt.Invoke(this, u);
            }
        }

        private void LiveRoomConnHandler_ChannelRecvdEvt(ResponseArgs args)
        {
            Console.WriteLine("Got LiveRoomConnHandler_ChannelRecvdEvt :" + args.Text);
            // Reverse lookup by dictionary value. When no entry matches the text, FirstOrDefault
            // yields a default pair, so status becomes the enum's default value.
            KGoLiveRoomStatus status = KGoLive.LiveRoomStatusDict.Where(x => x.Value == args.Text).FirstOrDefault().Key;

            switch (status)
            {
                // When the conference is ready and it was started as AudioOn_CameraOn,
                // collaboration is switched on automatically through the Drawing branch of
                // HandleLiveRoomSocketSend.
                case KGoLiveRoomStatus.CONFERENCE_READY:
                case KGoLiveRoomStatus.InitEndRoomSession:
                    Console.WriteLine("LiveSession: initialized");
                    if(this.CurrConfType == KGoLiveType.AudioOn_CameraOn)
                        HandleLiveRoomSocketSend(LiveRoomDeviceType.Drawing, true);
                    break;
                case KGoLiveRoomStatus.CameraEnabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = true, DeviceType = LiveRoomDeviceType.Camera });
                    break;
                case KGoLiveRoomStatus.CameraDisabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = false, DeviceType = LiveRoomDeviceType.Camera });
                    break;
                // Paired statuses share one branch and derive IsEnabled from which of the two
                // arrived.
                case KGoLiveRoomStatus.MIC_ENABLED:
                case KGoLiveRoomStatus.MIC_DISABLED:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = status == KGoLiveRoomStatus.MIC_ENABLED, DeviceType = LiveRoomDeviceType.Microphone });
                    break;
                case KGoLiveRoomStatus.SCREENSHARE_ENABLED:
                case KGoLiveRoomStatus.SCREENSHARE_DISABLED:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = status == KGoLiveRoomStatus.SCREENSHARE_ENABLED, DeviceType = LiveRoomDeviceType.ScreenShare });
                    break;
                case KGoLiveRoomStatus.DrawingEnabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = true, DeviceType = LiveRoomDeviceType.Drawing });
                    break;
                case KGoLiveRoomStatus.DrawingDisabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = false, DeviceType = LiveRoomDeviceType.Drawing });
                    break;
                case KGoLiveRoomStatus.WhiteboardEnabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = true, DeviceType = LiveRoomDeviceType.Whiteboard });
                    break;
                case KGoLiveRoomStatus.WhiteboardDisabled:
                    if (LiveRoomDeviceStatusEvt != null)
                        LiveRoomDeviceStatusEvt(this, new LiveRoomDeviceStatus() { IsEnabled = false, DeviceType = LiveRoomDeviceType.Whiteboard });
                    break;
                // Video-tab and chat-panel statuses both report the Whiteboard tab; the chat and
                // users pairs below map to KChat and Students.
                case KGoLiveRoomStatus.TAB_SWITCHED_VIDEO:
                case KGoLiveRoomStatus.ChatPanelOpened:
                    if (LiveRoomPanelOpenedEvt != null)
                        LiveRoomPanelOpenedEvt(this, LiveSessionTabType.Whiteboard);
                    break;
                case KGoLiveRoomStatus.TAB_SWITCHED_CHAT:
                case KGoLiveRoomStatus.KChatPanelOpened:
                    if (LiveRoomPanelOpenedEvt != null)
                        LiveRoomPanelOpenedEvt(this, LiveSessionTabType.KChat);
                    break;
                case KGoLiveRoomStatus.TAB_SWITCHED_USERS:
                case KGoLiveRoomStatus.UsersPanelOpened:
                    if (LiveRoomPanelOpenedEvt != null)
                        LiveRoomPanelOpenedEvt(this, LiveSessionTabType.Students);
                    break;
                // Both new-message statuses only signal that something arrived; no message content
                // is passed on.
                case KGoLiveRoomStatus.GOT_NEW_MESSAGE:
                case KGoLiveRoomStatus.NotifyRoom:
                    if (LiveRoomNewMsgEvt != null)
                        LiveRoomNewMsgEvt(this, EventArgs.Empty);
                    break;
            }
        }

        private void OnLiveConnStarted(object s, EventArgs e)
        {
            Console.WriteLine("LiveSessionConnHandler started");
        }

        /// <summary>
        /// Clears the URL and room model, then stops the live socket and sets the handler to null,
        /// so the next StartLiveConnection builds a new handler with fresh subscriptions.
        /// </summary>
        private void StopLiveConnection()
        {
            LiveRoomURL = "";
            if (LiveRoomModel != null)
            {
                LiveRoomModel = null;
            }
            
            if (LiveRoomConnHandler != null)
            {
                LiveRoomConnHandler.Stop();
                LiveRoomConnHandler = null;
            }
        }

        /// <summary>
        /// Always goes through InitLiveRoomConnHandler, which itself skips an already connected
        /// socket.
        /// </summary>
        private async Task StartLiveConnection()
        {
            Console.WriteLine("StartLiveConnection called");
            Console.WriteLine("StartLiveConnection not initialized, start intializing...");
            await InitLiveRoomConnHandler();
        }

        /// <summary>
        /// Stops the same three connections as HandlerUserLogout, here in the order flow, live,
        /// then notification.
        /// </summary>
        public void Dispose()
        {
            StopFlowConnHandler();
            StopLiveConnection();
            StopNotificationConnHandler();
        }

        /// <summary>
        /// Stores the conference type before the request, so a CONFERENCE_READY status arriving
        /// later sees it. Only a RESOURCE_UPDATED reply replaces the URL and room model. For any
        /// other reply, or a failed call, the method returns whatever LiveRoomURL already held,
        /// often "".
        /// </summary>
        internal async Task<string> GetGoLiveUrl(KGoLiveType confType)
        {
            this.CurrConfType = confType;
            ExtendedAPIResponse resp = await WelvitorGoLiveViewModel.Instance.StartMeeting(this.FlowId, KGoLive.LiveTypeDict[confType], this.FlowName, WelvitorAcademyViewModel.AccessToken);
            if (resp.IsSuccessStatusCode)
            {
                LiveRoomResponse livedata = resp.Content as LiveRoomResponse;
                if (livedata.type.Equals("RESOURCE_UPDATED"))
                {
                    LiveRoomURL = livedata.message.url;

                    LiveRoomModel = livedata.message.room.DeepClone();
                    Console.WriteLine("StartMeeting response url:" + LiveRoomURL);
                }
                // After a successful start, an open live socket is sent NOTIFY_ROOM with an empty
                // argument, even when the reply was not RESOURCE_UPDATED.
                if (LiveRoomConnHandler != null)
                {
                    Console.WriteLine("After StartMeeting send notify room");
                    await LiveRoomConnHandler.SendLiveDeviceStatus("NOTIFY_ROOM", "");
                }
            }
            return LiveRoomURL;
            
        }

        /// <summary>
        /// Returns false without internet access. Otherwise it asks whether a live room exists for
        /// FlowId. An existing room gets its attendee list updated and returns true whatever that
        /// update returns; a missing room is created, and true comes back only for a successful
        /// RESOURCE_CREATED reply. Any other reply type or status gives false.
        /// </summary>
        private async Task<bool> SetupLiveClassV2()
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                return false;
            }

            ExtendedAPIResponse resp = await WelvitorGoLiveViewModel.Instance.GetLiveRoom(FlowId, WelvitorAcademyViewModel.AccessToken);
            if (resp.IsSuccessStatusCode)
            {
                LiveRoomResponse livedata = resp.Content as LiveRoomResponse;
                if (livedata.type.Equals("RESOURCE_ENQUIRY"))
                {
                    string isExist = livedata.message.isExist;
                    if (isExist.ToLower().Equals("true"))
                    {
                        //apply attendee not create ,update instead
                        ObservableCollection<Student> listStudentInCurClass = await Main.GetStudentsCollection();
                        // Attendees are built one per student of the current class, copying first
                        // and last name, id and profile URL.
                        List<LiveRoomAttendee> attendList = new List<LiveRoomAttendee>();

                        foreach (Student s in listStudentInCurClass)
                        {
                            attendList.Add(new LiveRoomAttendee() { firstName = s.StudentFirstName, lastName = s.StudentLastName, welvitorID = s.WelvitorId, profileUrl = s.ProfileUrl });
                        }

                        await WelvitorGoLiveViewModel.Instance.UpdateLiveRoom(attendList, FlowId, WelvitorAcademyViewModel.AccessToken);

                        return true;
                    }
                    else
                    {
                        ObservableCollection<Student> listStudentInCurClass = await Main.GetStudentsCollection();
                        List<LiveRoomAttendee> attendList = new List<LiveRoomAttendee>();

                        foreach (Student s in listStudentInCurClass)
                        {
                            attendList.Add(new LiveRoomAttendee() { firstName = s.StudentFirstName, lastName = s.StudentLastName, welvitorID = s.WelvitorId, profileUrl = s.ProfileUrl });
                        }

                        // A new room is created under the first institution id held by
                        // WelvitorAcademyViewModel, with the flow name as its title.
                        ExtendedAPIResponse createResp = await WelvitorGoLiveViewModel.Instance.CreateLiveRoom(attendList, FlowId, WelvitorAcademyViewModel.InstitutionWelvitorID[0], FlowName , WelvitorAcademyViewModel.AccessToken);

                        LiveRoomResponse createdata = createResp.Content as LiveRoomResponse;
                        if (createResp.IsSuccessStatusCode && createdata.type.Equals("RESOURCE_CREATED"))
                        {
                            return true;
                        }
                        
                    }
                    
                }
            }

            return false;
        }
    }
}
