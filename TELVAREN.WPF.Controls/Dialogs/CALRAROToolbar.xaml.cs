/*
 * Runs a five-level drill-down toolbar: Boards, Standards, Subjects, Units and Topics. Each level
 * button asks the shared picker dialog to list items for that level and flips the up/down arrow
 * paths so that only the active level points up. When the picker reports a chosen item, the
 * toolbar writes its text onto that level's button, hides every deeper button, reveals the next
 * one and opens it by calling its Checked handler with a null sender, which resets that level and
 * all deeper ones. A chosen topic instead raises SearchTopic and copies the topic name onto the
 * button picked by the last TopicSelected value.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Buttons;
using log4net;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for CALRAROToolbar.xaml
    /// </summary>
    public partial class CALRAROToolbar : UserControl, INotDeleteable, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CALRAROToolbar));
        private Window _RootWindow;
        /// <summary>
        /// Holds the raw int from the picker's TopicSelected event; UpdateTopic compares it against
        /// EItem values cast to int.
        /// </summary>
        private int SelectedItem;
        public event EventHandler SearchTopic;

        /// <summary>
        /// Both position properties are set to Center and Top by the constructor; this class only
        /// stores them.
        /// </summary>
        public HorizontalAlignment HorizontalPosition { get; set; }
        public VerticalAlignment VerticalPosition { get; set; }

        /// <summary>
        /// Plain pass-through to the backing field, with no validation or change notification.
        /// </summary>
        public Window RootWindow
        {
            get
            {
                return _RootWindow;
            }

            set
            {
                _RootWindow = value;
            }
        }
        /// <summary>
        /// Read live from the picker on every get, so it tracks the picker's current topic rather
        /// than any value cached here.
        /// </summary>
        public string CurrentItemId
        {
            get
            {
                return ContentItemPickerDlg.CurrentTopicId;
            }
        }



        /// <summary>
        /// Always reports false; assignments are accepted and discarded.
        /// </summary>
        public bool IsTransformAllowed
        {
            get { return false; }
            set { }
        }

        public CALRAROToolbar()
        {
            InitializeComponent();
            HorizontalPosition = HorizontalAlignment.Center;
            VerticalPosition = VerticalAlignment.Top;

            // All three picker events are wired here, so selection, population and topic
            // notifications reach this toolbar once the XAML elements exist after
            // InitializeComponent.
            ContentItemPickerDlg.ContentSelectEvt += ContentPicker_SelectionEvent;
            ContentItemPickerDlg.ItemsPopulated += ContentItemPickerDlg_ItemsPopulated;
            ContentItemPickerDlg.TopicSelected += ContentItemPickerDlg_TopicSelected;
        }

        /// <summary>
        /// Only records the value; the visible effect happens later, when a topic is chosen and
        /// UpdateTopic reads it.
        /// </summary>
        private void ContentItemPickerDlg_TopicSelected(object sender, int e)
        {
            SelectedItem = e;
        }

        /// <summary>
        /// Copies a chosen topic's name onto the Standards, Subjects or Units button, depending on
        /// SelectedItem, and points that button's arrow down. Example: if SelectedItem equals
        /// (int)EItem.EITEM_SUBJECT, SubjectsBtnText shows the topic name. Any other value,
        /// including Boards and Topic, changes nothing.
        /// </summary>
        private void UpdateTopic(string topicName)
        {
            switch (SelectedItem)
            {
                case (int)EItem.EITEM_CLASS:
                    StandardsBtnText.Text = topicName;
                    kStdsPathDown.Visibility = Visibility.Visible;
                    kStdsPathUp.Visibility = Visibility.Collapsed;

                    break;
                case (int)EItem.EITEM_SUBJECT:
                    SubjectsBtnText.Text = topicName;
                    kSubsPathDown.Visibility = Visibility.Visible;
                    kSubsPathUp.Visibility = Visibility.Collapsed;

                    break;
                case (int)EItem.EITEM_UNIT:
                    UnitsBtnText.Text = topicName;
                    kUnitsPathDown.Visibility = Visibility.Visible;
                    kUnitsPathUp.Visibility = Visibility.Collapsed;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the picker only when it has at least one item and collapses it when the list is
        /// empty, so an empty level shows no dropdown.
        /// </summary>
        private void ContentItemPickerDlg_ItemsPopulated(object sender, EventArgs e)
        {
            ContentItemPickerDlg.Visibility = ContentItemPickerDlg.ListContentItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Collapses every level button below the given level. Example: EITEM_CLASS hides Subjects,
        /// Units and Topics but keeps Standards. EITEM_TOPIC and unknown values hide nothing
        /// because the default case does no work.
        /// </summary>
        private void ClearPreviousSelctions(EItem eItem)
        {
            switch (eItem)
            {
                case EItem.EITEM_BOARD:
                    StandardsBtn.Visibility = Visibility.Collapsed;
                    SubjectsBtn.Visibility = Visibility.Collapsed;
                    UnitsBtn.Visibility = Visibility.Collapsed;
                    TopicsBtn.Visibility = Visibility.Collapsed;
                    break;
                case EItem.EITEM_CLASS:
                    SubjectsBtn.Visibility = Visibility.Collapsed;
                    UnitsBtn.Visibility = Visibility.Collapsed;
                    TopicsBtn.Visibility = Visibility.Collapsed;
                    break;
                case EItem.EITEM_SUBJECT:
                    UnitsBtn.Visibility = Visibility.Collapsed;
                    TopicsBtn.Visibility = Visibility.Collapsed;
                    break;
                case EItem.EITEM_UNIT:
                    TopicsBtn.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Set to item.ToString() each time a non-null item is chosen; never cleared here.
        /// </summary>
        public string CurrentSelection { get; set; }

        /// <summary>
        /// A null Content makes the whole handler a no-op, so the picker stays visible and the
        /// buttons keep their state.
        /// </summary>
        private void ContentPicker_SelectionEvent(object sender, KContentSelectEventArgs args)
        {
            if (args.Content != null)
            {
                // Hidden, not Collapsed, so the picker keeps its layout space until ItemsPopulated
                // sets its visibility again.
                ContentItemPickerDlg.Visibility = Visibility.Hidden;
                Console.WriteLine("Content changed to:" + args.Content.ItemContent);
                KContentItem item = args.Content;
                CurrentSelection = item.ToString();
                // Must run before the switch. It hides buttons left over from a deeper path, and
                // the switch then re-shows only the next level.
                ClearPreviousSelctions(item.ItemType);
                switch (item.ItemType)
                {
                    case EItem.EITEM_BOARD:
                        BoardsBtnText.Text = item.ItemContent;
                        StandardsBtn.Visibility = Visibility.Visible;
                        // A null sender is how the Checked handlers tell a programmatic call from
                        // a click. It resets the Standards caption, clears the Standards and
                        // deeper indices, and asks the picker for the next level's items.
                        StandardsBtn_Checked(null, null);
                        kBoardsPathDown.Visibility = Visibility.Visible;
                        kBoardsPathUp.Visibility = Visibility.Collapsed;
                        break;
                    case EItem.EITEM_CLASS:
                        StandardsBtnText.Text = item.ItemContent;
                        SubjectsBtn.Visibility = Visibility.Visible;
                        SubjectsBtn_Checked(null, null);
                        kStdsPathDown.Visibility = Visibility.Visible;
                        kStdsPathUp.Visibility = Visibility.Collapsed;
                        break;
                    case EItem.EITEM_SUBJECT:
                        SubjectsBtnText.Text = item.ItemContent;
                        UnitsBtn.Visibility = Visibility.Visible;
                        UnitsBtn_Checked(null, null);
                        kSubsPathDown.Visibility = Visibility.Visible;
                        kSubsPathUp.Visibility = Visibility.Collapsed;
                        break;
                    case EItem.EITEM_UNIT:
                        UnitsBtnText.Text = item.ItemContent;
                        TopicsBtn.Visibility = Visibility.Visible;
                        TopicsBtn_Checked(null, null);
                        kUnitsPathDown.Visibility = Visibility.Visible;
                        kUnitsPathUp.Visibility = Visibility.Collapsed;
                        break;
                    case EItem.EITEM_TOPIC:
                        TopicsBtnText.Text = item.ItemContent;
                        // Raised with null sender and null args, so subscribers cannot learn the
                        // topic from the arguments. They can read CurrentItemId or
                        // CurrentSelection instead.
                        SearchTopic?.Invoke(null, null);
                        kTopicsPathDown.Visibility = Visibility.Visible;
                        kTopicsPathUp.Visibility = Visibility.Collapsed;

                        // Runs after TopicsBtnText is set, so the same name may also appear on an
                        // earlier level's button, depending on the last TopicSelected value.
                        UpdateTopic(item.ItemContent);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Declared but not raised anywhere in this class.
        /// </summary>
        public event DropLayer.DropLayerEventHandler ObjectDropped;

        /// <summary>
        /// Keeps a clicked toggle button checked and then asks NToggleButton to uncheck its
        /// siblings in the same parent Panel.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender is NToggleButton)
            {
                // IsChecked is a nullable bool, so only an explicit false is forced back to true;
                // a null (indeterminate) state is left unchanged.
                if ((sender as NToggleButton).IsChecked == false)
                {
                    //since a toggle button , checked is same as unchecked , so change it 
                    (sender as NToggleButton).IsChecked = true;
                }
            }
            object[] args = new object[] { };
            // If the sender's parent is not a Panel, the "as" cast passes null as the container.
            NToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender, args);
        }

        /// <summary>
        /// Internal rather than private, so other code in the assembly can call it with a null
        /// sender to reset the whole chain back to Boards.
        /// </summary>
        internal void BoardsBtn_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine((MethodInfo.GetCurrentMethod()).Name);
            // Asks the picker for this level's items first; its ItemsPopulated callback then
            // decides whether the picker is shown.
            ContentItemPickerDlg.HandleClicked(EItem.EITEM_BOARD);
            // Sets logical focus within RootGrid to this button; keyboard focus is not moved
            // directly.
            FocusManager.SetFocusedElement(RootGrid, BoardsBtn);

            // The active level shows its up path and every other level shows its down path; each
            // Checked handler repeats this pattern for its own level.
            kBoardsPathDown.Visibility = Visibility.Collapsed;
            kBoardsPathUp.Visibility = Visibility.Visible;

            kStdsPathDown.Visibility = Visibility.Visible;
            kStdsPathUp.Visibility = Visibility.Collapsed;

            kSubsPathDown.Visibility = Visibility.Visible;
            kSubsPathUp.Visibility = Visibility.Collapsed;

            kUnitsPathDown.Visibility = Visibility.Visible;
            kUnitsPathUp.Visibility = Visibility.Collapsed;

            kTopicsPathDown.Visibility = Visibility.Visible;
            kTopicsPathUp.Visibility = Visibility.Collapsed;

            // Runs only on programmatic calls. A real click passes the button, which keeps its
            // caption and the stored indices.
            if (sender == null)
            {
                BoardsBtnText.Text = "Boards";
                // SelectedIndex is indexed by EItem cast to int. Setting -1 marks a level as
                // having no selection, and each reset clears its own level and every deeper one.
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_BOARD] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_CLASS] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_SUBJECT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_UNIT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_TOPIC] = -1;
            }
        }

        /// <summary>
        /// Same pattern as BoardsBtn_Checked, one level down. A null-sender call clears Class,
        /// Subject, Unit and Topic indices but keeps the Board index.
        /// </summary>
        private void StandardsBtn_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine((MethodInfo.GetCurrentMethod()).Name);
            ContentItemPickerDlg.HandleClicked(EItem.EITEM_CLASS);
            FocusManager.SetFocusedElement(RootGrid, StandardsBtn);

            kBoardsPathDown.Visibility = Visibility.Visible;
            kBoardsPathUp.Visibility = Visibility.Collapsed;

            kStdsPathDown.Visibility = Visibility.Collapsed;
            kStdsPathUp.Visibility = Visibility.Visible;

            kSubsPathDown.Visibility = Visibility.Visible;
            kSubsPathUp.Visibility = Visibility.Collapsed;

            kUnitsPathDown.Visibility = Visibility.Visible;
            kUnitsPathUp.Visibility = Visibility.Collapsed;

            kTopicsPathDown.Visibility = Visibility.Visible;
            kTopicsPathUp.Visibility = Visibility.Collapsed;

            if (sender == null)
            {
                StandardsBtnText.Text = "Standards";
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_CLASS] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_SUBJECT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_UNIT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_TOPIC] = -1;
            }
        }

        /// <summary>
        /// Null-sender calls clear the Subject, Unit and Topic indices and restore the "Subjects"
        /// caption.
        /// </summary>
        private void SubjectsBtn_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine((MethodInfo.GetCurrentMethod()).Name);
            ContentItemPickerDlg.HandleClicked(EItem.EITEM_SUBJECT);
            FocusManager.SetFocusedElement(RootGrid, SubjectsBtn);

            kBoardsPathDown.Visibility = Visibility.Visible;
            kBoardsPathUp.Visibility = Visibility.Collapsed;

            kStdsPathDown.Visibility = Visibility.Visible;
            kStdsPathUp.Visibility = Visibility.Collapsed;

            kSubsPathDown.Visibility = Visibility.Collapsed;
            kSubsPathUp.Visibility = Visibility.Visible;

            kUnitsPathDown.Visibility = Visibility.Visible;
            kUnitsPathUp.Visibility = Visibility.Collapsed;

            kTopicsPathDown.Visibility = Visibility.Visible;
            kTopicsPathUp.Visibility = Visibility.Collapsed;

            if (sender == null)
            {
                SubjectsBtnText.Text = "Subjects";
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_SUBJECT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_UNIT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_TOPIC] = -1;
            }
        }

        /// <summary>
        /// Null-sender calls clear only the Unit and Topic indices, leaving earlier levels' choices
        /// intact.
        /// </summary>
        private void UnitsBtn_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine((MethodInfo.GetCurrentMethod()).Name);

            ContentItemPickerDlg.HandleClicked(EItem.EITEM_UNIT);
            FocusManager.SetFocusedElement(RootGrid, UnitsBtn);

            kBoardsPathDown.Visibility = Visibility.Visible;
            kBoardsPathUp.Visibility = Visibility.Collapsed;

            kStdsPathDown.Visibility = Visibility.Visible;
            kStdsPathUp.Visibility = Visibility.Collapsed;

            kSubsPathDown.Visibility = Visibility.Visible;
            kSubsPathUp.Visibility = Visibility.Collapsed;

            kUnitsPathDown.Visibility = Visibility.Collapsed;
            kUnitsPathUp.Visibility = Visibility.Visible;

            kTopicsPathDown.Visibility = Visibility.Visible;
            kTopicsPathUp.Visibility = Visibility.Collapsed;

            if (sender == null)
            {
                UnitsBtnText.Text = "Units";
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_UNIT] = -1;
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_TOPIC] = -1;
            }
        }

        /// <summary>
        /// The deepest level: a null-sender call resets only the Topic caption and index. Choosing
        /// a topic does not call this handler; that path raises SearchTopic instead.
        /// </summary>
        private void TopicsBtn_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine((MethodInfo.GetCurrentMethod()).Name);
            ContentItemPickerDlg.HandleClicked(EItem.EITEM_TOPIC);
            FocusManager.SetFocusedElement(RootGrid, TopicsBtn);

            kBoardsPathDown.Visibility = Visibility.Visible;
            kBoardsPathUp.Visibility = Visibility.Collapsed;

            kStdsPathDown.Visibility = Visibility.Visible;
            kStdsPathUp.Visibility = Visibility.Collapsed;

            kSubsPathDown.Visibility = Visibility.Visible;
            kSubsPathUp.Visibility = Visibility.Collapsed;

            kUnitsPathDown.Visibility = Visibility.Visible;
            kUnitsPathUp.Visibility = Visibility.Collapsed;

            kTopicsPathDown.Visibility = Visibility.Collapsed;
            kTopicsPathUp.Visibility = Visibility.Visible;

            if (sender == null)
            {
                TopicsBtnText.Text = "Topics";
                ContentItemPickerDlg.SelectedIndex[(int)EItem.EITEM_TOPIC] = -1;
            }
        }
    }
}
