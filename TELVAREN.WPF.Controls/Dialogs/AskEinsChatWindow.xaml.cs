/*
 * A chat panel that relays typed lines to an Amazon Lex bot through AskEinsFacade. When the bot
 * asks for resources on a topic, it walks the user through three picks: images, then videos, then
 * texts. Each step sets CurrentType and calls SearchMedia. The results come back in
 * AskEins_CloudSearchDoneHandler, and DoneBtn_Click moves the checked items into postResultInfo
 * and starts the next step. After the text step a fixed line goes to Lex, and once the bot signals
 * readiness, CreateItemsOnServer posts the collected content under RandomPinString. A note code, a
 * Lex error or a finished post raises an event and fades out the parent dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls.EventArguments;
using System.Windows.Threading;
using log4net;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Dialogs.ChatBubbles;
using TELVAREN.WPF.Controls.EinsHandler;
using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public partial class AskEinsChatWindow : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(AskEinsChatWindow));

        /// <summary>
        /// The media step the user is on. The search-done handler and the Done button both branch
        /// on it, so it is set before each SearchMedia call.
        /// </summary>
        private MediaType CurrentType;
        /// <summary>
        /// Set when the image step starts. It is reused for the video and text searches and becomes
        /// the posted content's name.
        /// </summary>
        private String CurrentTopic;

        /// <summary>
        /// Compared for exact equality with the bot's ElicitSlot message to decide that the note
        /// can be posted, so any change in the bot's wording stops the post.
        /// </summary>
        private static string BOT_READY_NOTE_TEXT = "Thanks! Your note is ready now.";

        // AskEins message and stuffs.
        public MessageCollection messages = new MessageCollection();
        /// <summary>
        /// Side of the last added message. It is stored as PrevSide on the next message and starts
        /// at the enum's default value.
        /// </summary>
        private ChatBubbles.MessageSide curside;
        private AskEinsFacade AskEinsObj;
        /// <summary>
        /// Collects each step's picks through its set methods. CreateItemsOnServer fills in name
        /// and id before posting it.
        /// </summary>
        private EinsResultInfo postResultInfo = new EinsResultInfo();
        /// <summary>
        /// The next three lists buffer the current step's picks. DoneBtn_Click fills them and
        /// clears them after handing them over, and HandleResourceSelection empties them when a new
        /// topic starts.
        /// </summary>
        private List<EinsResultInfo.VideoResultInfo> SelectedVideos = new List<EinsResultInfo.VideoResultInfo>();
        private List<EinsResultInfo.ImageResultInfo> SelectedImages = new List<EinsResultInfo.ImageResultInfo>();
        private List<EinsResultInfo.TextResultInfo> SelectedTexts = new List<EinsResultInfo.TextResultInfo>();

        public event AskEinsPostPinEventHandler PostPinEventHandler;
        public event AskEinsErrorEventHandler ErrorEventHandler;

        /// <summary>
        /// Generated once per window. It becomes the posted content's id and the code reported
        /// through PostPinEventHandler.
        /// </summary>
        private string RandomPinString;
        /// <summary>
        /// Closed once the fade-out finishes. The constructor casts the passed IEmptyDialog to this
        /// type, so any other implementation throws InvalidCastException.
        /// </summary>
        private EmptyDialog ParentDialogHolder;

        public AskEinsChatWindow(IEmptyDialog parent, Window root)
        {
            InitializeComponent();

            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 900;
            ParentDialogHolder.DialogHeight = 500;

            AddTextMessage("Hello I am Eins, Your friendly knowledge assistant.", ChatBubbles.MessageSide.Eins);
            AddTextMessage("To view previous note, request with NOTE <Eins Code> e.g. NOTE 4c6rc or to continue say SKIP.", ChatBubbles.MessageSide.Eins);

            this.DataContext = messages;

            TextInput.Text = "";
            TextInput.Focus();

            if (AskEinsObj == null)
            {
                AskEinsObj = new AskEinsFacade();
            }
            // The Lex handler has to be started before SendMessageToLex can call PostLexMessage.
            // Close finishes it.
            AskEinsObj.InitLexHandler();

            RandomPinString = EinsResultInfo.GeneratePinString();
            // Search results arrive here and are routed by CurrentType.
            AskEinsObj.CloudSearchDoneHandler += AskEins_CloudSearchDoneHandler;
        }

        /// <summary>
        /// Hides the searching indicator and clears the thumbnail strip. It then passes on only the
        /// result list that matches CurrentType, so results of the other kinds are dropped.
        /// </summary>
        private void AskEins_CloudSearchDoneHandler(object sender, EinsBotResultArgs args)
        {
            SearchingText.Visibility = System.Windows.Visibility.Collapsed;

            List<EinsResultInfo.IResultInfo> infolist = new List<EinsResultInfo.IResultInfo>();

            var vidres = args.einsResultInfo.getVideoResult();
            var imgres = args.einsResultInfo.getImageResult();
            var txtres = args.einsResultInfo.getTextResult();

            // Clearing first keeps thumbnails from an earlier search out of the strip.
            ThumbPanel.Children.Clear();

            if (CurrentType == MediaType.Video)
                foreach (var i in vidres)
                {
                    infolist.Add(i);
                }
            else if (CurrentType == MediaType.Image)
                foreach (var i in imgres)
                {
                    infolist.Add(i);
                }

            else if (CurrentType == MediaType.Text)
                foreach (var i in txtres)
                {
                    infolist.Add(i);
                }

            ShowSearchResults(infolist);
        }

        /// <summary>
        /// A text result switches to the text pane and overwrites ResText, so with three text
        /// results only the third stays visible. Any other kind switches to the media pane and adds
        /// a checkable thumbnail.
        /// </summary>
        private void ShowSearchResults(List<EinsResultInfo.IResultInfo> results)
        {
            foreach (EinsResultInfo.IResultInfo info in results)
            {
                if (info.ContentType == EinsContentTypes.Text)
                {
                    var itemControl = (EinsResultInfo.TextResultInfo)info;

                    MediaGrid.Visibility = System.Windows.Visibility.Collapsed;
                    TextGrid.Visibility = System.Windows.Visibility.Visible;

                    ResText.Visibility = System.Windows.Visibility.Visible;
                    ResText.Text = itemControl.getText();
                }
                else
                {
                    MediaGrid.Visibility = System.Windows.Visibility.Visible;
                    TextGrid.Visibility = System.Windows.Visibility.Collapsed;

                    ResText.Visibility = System.Windows.Visibility.Collapsed;
                    SelectableThumbnail selThumb = new SelectableThumbnail(info);

                    // Selecting a thumbnail only changes the large preview. Whether the item is
                    // kept is decided later by its ThumbCheck in DoneBtn_Click.
                    selThumb.Selected += (object s, EventArgs e) =>
                    {
                        var thumbNail = s as SelectableThumbnail;
                        if (thumbNail != null)
                        {
                            SelectedImage.Source = thumbNail.ThumbnailSource;
                        }
                    };

                    ThumbPanel.Children.Add(selThumb);
                }
            }
        }
        
        /// <summary>
        /// Gathers the checked thumbnails into the per-kind lists, requiring both a matching
        /// ContentType and runtime type. It then acts by step: Image hands over the images and
        /// starts the video search, Video hands over the videos and starts the text search, and
        /// Text hands over texts picked through the selection popup and tells Lex, without a chat
        /// bubble, that the resources are ready.
        /// </summary>
        private void DoneBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resets the strip so the next step's thumbnails start at the left.
            ScrollThumbSelectorToBegin();

            foreach (var child in ThumbPanel.Children)
            {
                if (child is SelectableThumbnail)
                {
                    if ((child as SelectableThumbnail).ThumbCheck.IsChecked.Value)
                    {
                        var info = (child as SelectableThumbnail).SelectedInfo;
                        
                        if (info.ContentType == EinsContentTypes.Video && info is EinsResultInfo.VideoResultInfo)
                            SelectedVideos.Add(info as EinsResultInfo.VideoResultInfo);
                        if (info.ContentType == EinsContentTypes.Text && info is EinsResultInfo.TextResultInfo)
                            SelectedTexts.Add(info as EinsResultInfo.TextResultInfo);
                        if (info.ContentType == EinsContentTypes.Image && info is EinsResultInfo.ImageResultInfo)
                            SelectedImages.Add(info as EinsResultInfo.ImageResultInfo);
                    }
                }
            }

            if (CurrentType == MediaType.Text)
            {
                // A step with no picks still advances. postResultInfo then receives no list for
                // that kind from this step.
                if (SelectedTexts != null && SelectedTexts.Count > 0)
                {
                    postResultInfo.setTextResult(SelectedTexts);

                    SelectedTexts.Clear();
                    ThumbPanel.Children.Clear();
                }

                SendMessageToLex("URL address is ready", false);
            }
            else if (CurrentType == MediaType.Image)
            {
                if (SelectedImages != null && SelectedImages.Count > 0)
                {
                    postResultInfo.setImageResult(SelectedImages);

                    SelectedImages.Clear();
                    ThumbPanel.Children.Clear();
                }

                AddTextMessage("Please select videos to add.", MessageSide.Eins);
                CurrentType = MediaType.Video;

                SearchingText.Visibility = System.Windows.Visibility.Visible;
                AskEinsObj.SearchMedia(EinsContentTypes.Video, CurrentTopic);
            }
            else if (CurrentType == MediaType.Video)
            {
                if (SelectedVideos != null && SelectedVideos.Count > 0)
                {
                    postResultInfo.setVideoResult(SelectedVideos);
                    SelectedVideos.Clear();
                    ThumbPanel.Children.Clear();
                }

                AddTextMessage("Please select texts to add.", ChatBubbles.MessageSide.Eins);
                CurrentType = MediaType.Text;

                SearchingText.Visibility = System.Windows.Visibility.Visible;
                AskEinsObj.SearchMedia(EinsContentTypes.Text, CurrentTopic);
            }
        }

        /// <summary>
        /// Finishes the Lex session and drops the facade. Later sends then skip the Lex call and
        /// CreateItemsOnServer does nothing, since both check for null.
        /// </summary>
        public void Close()
        {
            // cleanup
            if (AskEinsObj != null)
            {
                AskEinsObj.FinishLexHandler();
                AskEinsObj = null;
            }
        }
        
        private void TextInput_GotFocus(object sender, RoutedEventArgs e)
        {
            ScrollConversationToEnd();
        }

        private void ScrollConversationToEnd()
        {
            // Scrolls only when the view is already at the bottom, so a user reading older
            // messages is not pulled down.
            if (ConversationScrollViewer.VerticalOffset == ConversationScrollViewer.ScrollableHeight)
                ConversationScrollViewer.ScrollToEnd();
        }

        private void ScrollThumbSelectorToBegin()
        {
            ThumbScroll.ScrollToLeftEnd();
        }

        private void TextInput_LostFocus(object sender, RoutedEventArgs e)
        {
            ScrollConversationToEnd();
        }

        private void TextInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends the text and is marked handled, so the TextBox never receives the key.
            if (e.Key == Key.Return)
            {
                SendMessageToLex(TextInput.Text, true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Null or empty text is ignored. A "NOTE &lt;code&gt;" line reports the code through
        /// PostPinEventHandler and closes without contacting Lex. "SKIP" in any case is sent as
        /// "Hi". A non-zero LexResult code raises ErrorEventHandler and closes the window.
        /// </summary>
        private void SendMessageToLex(string txt, bool bShowInChat)
        {
            if (!String.IsNullOrEmpty(txt))
            {
                if (bShowInChat)
                    AddTextMessage(txt, ChatBubbles.MessageSide.User);
                // Checked before Lex so a note request never reaches the bot.
                string einsCode = IsNoteRequestText(txt);
                if (einsCode != null)
                {
                    if (PostPinEventHandler != null)
                    {
                        PostPinEventHandler(this, new AskEinsPostPinEventArgs(einsCode));
                    }
                    CloseUI();
                    return;
                }
                else if (txt.ToUpper().Equals("SKIP"))
                {
                    txt = "Hi";
                }

                if (AskEinsObj != null)
                {
                    LexResult lexResult = AskEinsObj.PostLexMessage(txt);

                    // Code 0 means the response is present. Any other code is treated as a failure
                    // and ends the chat.
                    if (lexResult.code == 0)
                    {
                        Amazon.Lex.Model.PostTextResponse res = lexResult.response;
                        HandleLexResponse(res);
                    }
                    else
                    {
                        if (ErrorEventHandler != null)
                        {
                            ErrorEventHandler(this, new AskEinsErrorEventArgs("Lex Error!"));
                        }
                        CloseUI();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only text exactly 10 characters long whose first four letters are NOTE in any
        /// case, and returns characters 5 to 9. "NOTE 4c6rc" gives "4c6rc", while "NOTE 4c6r" (9
        /// characters) gives null. The character at index 4 is not checked, so "NOTEX4c6rc" also
        /// gives "4c6rc".
        /// </summary>
        private string IsNoteRequestText(string text)
        {
            string einsCode = null;
            if (text.Length == 10 && text.Substring(0, 4).ToUpper().Equals("NOTE"))
            {
                einsCode = text.Substring(5, 5);
            }

            return einsCode;
        }

        /// <summary>
        /// Records the previous side on the new message so bubbles can tell whether the speaker
        /// changed. It always clears and refocuses the input, so a bot reply also wipes anything
        /// the user was typing.
        /// </summary>
        private void AddTextMessage(string text, MessageSide side)
        {
            switch (side)
            {
                case MessageSide.User:
                    messages.Add(new Message { Side = MessageSide.User, Text = text, PrevSide = curside });
                    curside = MessageSide.User;
                    break;
                case MessageSide.Eins:
                    messages.Add(new Message { Side = MessageSide.Eins, Text = text, PrevSide = curside });
                    curside = MessageSide.Eins;
                    break;
            }
            ScrollConversationToEnd();

            TextInput.Text = "";
            TextInput.Focus();
        }

        private void SendMessageBtn_Click(object sender, RoutedEventArgs e)
        {
            SendMessageToLex(TextInput.Text, true); // true, it should be shown in chat dialog
        }

        /// <summary>
        /// Null responses are ignored. ReadyForFulfillment and Failed are only logged, and the
        /// window stays open. ConfirmIntent and ElicitIntent just show the bot's message. Fulfilled
        /// and ElicitSlot show the message and read the TopicName and ResourceUrl slots to decide
        /// whether to start picking or post the note.
        /// </summary>
        private void HandleLexResponse(Amazon.Lex.Model.PostTextResponse textResponse)
        {
            if (textResponse == null)
            {
                return;
            }
        
            if (textResponse.DialogState == Amazon.Lex.DialogState.ReadyForFulfillment)
            {
                Console.WriteLine("ReadyForFulfillment " + textResponse.Message);
                return;
            }
            else if (textResponse.DialogState == Amazon.Lex.DialogState.Fulfilled)
            {
                string responseMessage = textResponse.Message;
                AddTextMessage(responseMessage, MessageSide.Eins);

                var slots = textResponse.Slots;
                // Slots must contain both keys here, since indexing a missing key throws
                // KeyNotFoundException.
                string topic = slots["TopicName"];
                string resourceUri = slots["ResourceUrl"];

                // Posts only when the bot returns both a topic and a resource URL.
                if (!String.IsNullOrEmpty(topic) && !String.IsNullOrEmpty(resourceUri))
                {
                    Console.WriteLine("ReadyFullfill slotRcvd TopicName:" + topic);
                    Console.WriteLine("ReadyFullfill slotRcvd ResUrl:" + resourceUri);
                    CreateItemsOnServer();
                }

                return;
            }
            else if (textResponse.DialogState == Amazon.Lex.DialogState.ConfirmIntent)
            {
                AddTextMessage(textResponse.Message, MessageSide.Eins);
                return;
            }
            else if (textResponse.DialogState == Amazon.Lex.DialogState.ElicitSlot)
            {
                string responseMessage = textResponse.Message;
                AddTextMessage(responseMessage, MessageSide.Eins);

                var slots = textResponse.Slots;
                // Slots is null-checked in this branch, but both keys must still be present.
                if (slots != null)
                {
                    Console.WriteLine(" PromptUser slotRcvd TopicName:" + slots["TopicName"]);
                    string topic = slots["TopicName"];
                    string resourceUri = slots["ResourceUrl"];
                    if (!String.IsNullOrEmpty(topic))
                    {
                        // A topic without a URL means the bot is still asking for resources, so
                        // the image step begins.
                        if (String.IsNullOrEmpty(resourceUri))
                        {
                            HandleResourceSelection(topic);
                        }
                        else if (!String.IsNullOrEmpty(responseMessage) && responseMessage.Equals(BOT_READY_NOTE_TEXT))
                        {
                            Console.WriteLine("bot ready text response received PIN:" + this.RandomPinString);
                            CreateItemsOnServer();
                        }
                        else
                        {
                            Console.WriteLine("bot ready text response not received " + BOT_READY_NOTE_TEXT);
                        }
                    }
                    
                }
                
                return;
            }
            else if (textResponse.DialogState == Amazon.Lex.DialogState.ElicitIntent)
            {
                AddTextMessage(textResponse.Message, MessageSide.Eins);
                return;
            }
            else if (textResponse.DialogState == Amazon.Lex.DialogState.Failed)
            {
                Console.WriteLine("Failed " + textResponse.Message);
            }
        
            return;
        }

        /// <summary>
        /// Clears the old picks and thumbnails, sets the Image step before the search starts so the
        /// results are routed as images, and keeps the topic for the later video and text searches.
        /// </summary>
        private void HandleResourceSelection(String keyword)
        {
            SelectedVideos.Clear();
            SelectedImages.Clear();
            SelectedTexts.Clear();

            ThumbPanel.Children.Clear();

            CurrentType = MediaType.Image;

            AddTextMessage("Please select some images first", MessageSide.Eins);
            SearchingText.Visibility = System.Windows.Visibility.Visible;
            AskEinsObj.SearchMedia(EinsContentTypes.Image, keyword);

            CurrentTopic = keyword;
        }

        /// <summary>
        /// Stamps postResultInfo with the topic and PIN, wraps it in a NodeContentPost and posts
        /// it. Code 0 reports the PIN through PostPinEventHandler, and any other code raises
        /// ErrorEventHandler. Both paths close the window.
        /// </summary>
        private void CreateItemsOnServer()
        {
            if (AskEinsObj != null && postResultInfo != null)
            {
                postResultInfo.name = CurrentTopic;
                postResultInfo.id = RandomPinString;

                NodeContentPost post = new NodeContentPost();
                post.content = postResultInfo;

                var nodePostResult = this.AskEinsObj.PostNodeContent(post);

                if (nodePostResult.code == 0)
                {
                    if (PostPinEventHandler != null)
                    {
                        PostPinEventHandler(this, new AskEinsPostPinEventArgs(RandomPinString));
                    }
                    CloseUI();
                }
                else
                {
                    if (ErrorEventHandler != null)
                    {
                        ErrorEventHandler(this, new AskEinsErrorEventArgs("Node Post Content Error!"));
                    }
                    CloseUI();
                }
            }
        }

        /// <summary>
        /// The parent dialog is closed only in the fade-out's completion callback, so the animation
        /// finishes first.
        /// </summary>
        private void CloseUI()
        {
            AnimationHelper.DisappearSmoothly(this, (a, b) =>
            {
                if (ParentDialogHolder != null)
                    ParentDialogHolder.Close();
            });
        }

        public string SelectedWikiText { get; set; }

        public int SelectionLength { get; set; }

        /// <summary>
        /// Every selection change hides the popup and records the selected text and length.
        /// ResTextBox_SelectionEnd reopens the popup on mouse-up when at least one character is
        /// selected.
        /// </summary>
        private void ResTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            ResTextSelPopup.IsOpen = false;
            this.SelectedWikiText = txtBox.SelectedText;
            this.SelectionLength = txtBox.SelectionLength;
        }
        private void ResTextBox_SelectionEnd(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("ResTextBox_SelectionEnd SelectionLength " + this.SelectionLength);
            if (SelectionLength >= 1)
            {
                ResTextSelPopup.IsOpen = true;
            }
        }
        /// <summary>
        /// Each click adds the current selection as a new text pick, so clicking twice on one
        /// selection adds it twice. DoneBtn_Click hands these to postResultInfo in the Text step.
        /// </summary>
        private void ResText_PopButtonClicked(object sender, RoutedEventArgs e)
        {
            ResTextSelPopup.IsOpen = false;
            String selectedText = this.SelectedWikiText;
            if (!String.IsNullOrEmpty(selectedText))
            {
                SelectedTexts.Add(new EinsResultInfo.TextResultInfo(selectedText));
            }
        }

        private void KeyboardBtn_TouchDown_1(object sender, TouchEventArgs e)
        {
            // Reuses the click handler with null arguments and marks the touch handled so it is
            // not processed further.
            KeyboardBtn_Click(null, null);
            e.Handled = true;
        }

        private void KeyboardBtn_Click(object sender, RoutedEventArgs e)
        {
            WinGadgetsHelper.StartOnScreenKeyboard();
        }
    }
}
