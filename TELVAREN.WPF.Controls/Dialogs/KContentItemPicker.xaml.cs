/*
 * Runs a drill-down picker over a board, class, subject, unit and topic hierarchy, all shown in
 * one ListView. HandleClicked takes the level to list and passes the stored selection from the
 * level above to FetchContent. For boards it passes an EITEM_NONE placeholder instead.
 * FetchContent asks WelvitorAcademyViewModel for the children and hands the response to the
 * matching Add method, which refills the one shared ListContentItems collection. When a row is
 * picked, ContentDetails_SelectionChanged records it and its row position in SelectedContentGroup
 * and SelectedIndex under the row's level. Later fetches read those slots for the parent id, and
 * later fills read them to re-mark the chosen row.
 */
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.Web.Flow.ApiUtils;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KContentItemPicker.xaml
    /// </summary>
    public partial class KContentItemPicker : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing field for ListContentItems; the getter creates it on first read, so reads never
        /// see null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<KContentItem> _itemList;
        /// <summary>
        /// Returns the id of the stored topic selection, or null while no topic has been picked.
        /// </summary>
        public string CurrentTopicId { get {  if(SelectedContentGroup != null && SelectedContentGroup[(int)EItem.EITEM_TOPIC] != null) { return SelectedContentGroup[(int)EItem.EITEM_TOPIC].ItemId; } else { return null; } } } 
        /// <summary>
        /// Raised with a null sender and null args after an Add method fills the list.
        /// </summary>
        public event EventHandler ItemsPopulated;        
        /// <summary>
        /// Raised with IsLoading true when FetchContent starts and with IsLoading false when it
        /// ends, whether or not the request succeeded.
        /// </summary>
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        /// <summary>
        /// Raised by AddClasses, AddSubjects and AddUnits when the fetched level has no entries of
        /// its own but has topics; the int is the level whose fetch jumped straight to topics.
        /// </summary>
        public event EventHandler<int> TopicSelected;
        /// <summary>
        /// Raised for every non-null row picked in the list, after its level slot has been updated.
        /// </summary>
        public event EventArguments.KContentSelectEventHandler ContentSelectEvt;

        /// <summary>
        /// The constructor binds ContentDetails to the instance this returns. Assigning a new
        /// collection through the setter changes only the field, not what the ListView shows, which
        /// is why the Add methods clear and refill the existing instance.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<KContentItem> ListContentItems
        { 
            get
            {
                if (_itemList == null)
                {
                    _itemList = new System.Collections.ObjectModel.ObservableCollection<KContentItem>();
                }
                return _itemList;
            }
            set
            {
                _itemList = value;
            }
        }

        /// <summary>
        /// Indexed by casting an EItem level to int. A slot stays null until a row of that level is
        /// picked, and HandleClicked treats a null parent slot as nothing to fetch.
        /// </summary>
        public KContentItem[] SelectedContentGroup = new KContentItem[6];
        /// <summary>
        /// Row positions of the picks, indexed like SelectedContentGroup; -1 means nothing was
        /// picked at that level, and the Add methods skip re-marking in that case.
        /// </summary>
        public int[] SelectedIndex = new int[5] { -1, -1, -1, -1, -1 };

        public KContentItemPicker()
        {
            InitializeComponent();

            // Binds the lazily created collection instance, so later Clear and Add calls on it
            // show up in the list.
            ContentDetails.ItemsSource = ListContentItems;
        }

        private void ContentDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Position of the picked row within ListContentItems, stored per level so a later
            // refill of that level can set IsChosen on the row at the same position.
            int selectedIndex = (e.Source as ListView).SelectedIndex;

            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            

            // Get selected content item.
            KContentItem selectedItem = (sender as ListView).SelectedItem as KContentItem;
            // SelectedItem is null when the selection is removed, for example when the list is
            // cleared for another level; such changes leave the stored selection and events
            // untouched.
            if (selectedItem == null) return;

            System.Console.WriteLine("ContentDetails selection changed to:" + selectedItem.ItemType.ToString() + ", id:" + selectedItem.ItemId);
            // Update selected content group.
            switch (selectedItem.ItemType)
            {
                // Only the slot for the row's own level is written; slots for other levels keep
                // whatever was picked earlier. A row of any other type, such as EITEM_NONE, stores
                // nothing but still raises ContentSelectEvt.
                case EItem.EITEM_BOARD:
                    SelectedContentGroup[(int)EItem.EITEM_BOARD] = new KContentItem(selectedItem);
                    SelectedIndex[(int)EItem.EITEM_BOARD] = selectedIndex;
                    break;
                case EItem.EITEM_CLASS:
                    SelectedContentGroup[(int)EItem.EITEM_CLASS] = new KContentItem(selectedItem);
                    SelectedIndex[(int)EItem.EITEM_CLASS] = selectedIndex;
                    break;
                case EItem.EITEM_SUBJECT:
                    SelectedContentGroup[(int)EItem.EITEM_SUBJECT] = new KContentItem(selectedItem);
                    SelectedIndex[(int)EItem.EITEM_SUBJECT] = selectedIndex;
                    break;
                case EItem.EITEM_UNIT:
                    SelectedContentGroup[(int)EItem.EITEM_UNIT] = new KContentItem(selectedItem);
                    SelectedIndex[(int)EItem.EITEM_UNIT] = selectedIndex;
                    break;
                case EItem.EITEM_TOPIC:
                    SelectedContentGroup[(int)EItem.EITEM_TOPIC] = new KContentItem(selectedItem);
                    SelectedIndex[(int)EItem.EITEM_TOPIC] = selectedIndex;
                    break;
            }

            // Subscribers receive the row from the list itself, not the KContentItem built for
            // SelectedContentGroup.
            if (ContentSelectEvt != null)
            {
                ContentSelectEvt(this, new EventArguments.KContentSelectEventArgs(selectedItem));
            }

            // Marking the routed SelectionChanged event handled stops it from bubbling on to
            // enclosing selectors.
            e.Handled = true;
        }

        /// <summary>
        /// Lists the given level by fetching the children of the selection one level up. For
        /// example, EITEM_SUBJECT with a class picked calls FetchContent with the stored class,
        /// which requests that class's id and ends in AddSubjects. If the parent slot is empty,
        /// nothing is fetched and the list keeps its current rows.
        /// </summary>
        internal void HandleClicked(EItem eITEM_BOARD)
        {
                switch (eITEM_BOARD)
                {
                    case EItem.EITEM_BOARD:
                        // Boards have no parent, so a placeholder of type EITEM_NONE selects the
                        // boards branch in FetchContent; its empty texts are not read there.
                        FetchContent(new KContentItem("", "", EItem.EITEM_NONE));
                        break;
                    case EItem.EITEM_CLASS:
                        if (SelectedContentGroup != null && SelectedContentGroup[(int)EItem.EITEM_BOARD] != null)
                        {
                            FetchContent(SelectedContentGroup[(int)EItem.EITEM_BOARD]);
                        }
                        break;
                    case EItem.EITEM_SUBJECT:
                        if (SelectedContentGroup != null && SelectedContentGroup[(int)EItem.EITEM_CLASS] != null)
                        {
                            FetchContent(SelectedContentGroup[(int)EItem.EITEM_CLASS]);
                        }
                        break;
                    case EItem.EITEM_UNIT:
                        if (SelectedContentGroup != null && SelectedContentGroup[(int)EItem.EITEM_SUBJECT] != null)
                        {
                            FetchContent(SelectedContentGroup[(int)EItem.EITEM_SUBJECT]);
                        }
                        break;
                    case EItem.EITEM_TOPIC:
                        if (SelectedContentGroup != null && SelectedContentGroup[(int)EItem.EITEM_UNIT] != null)
                        {
                            FetchContent(SelectedContentGroup[(int)EItem.EITEM_UNIT]);
                        }
                        break;
                }
        }

        /// <summary>
        /// Chooses the request by the ItemType of args only; the id sent is read from
        /// SelectedContentGroup for that type, which is where HandleClicked took args from. async
        /// void means callers cannot await it, so completion is signalled through
        /// ShowOrHideLoadingEvent and ItemsPopulated.
        /// </summary>
        private async void FetchContent(KContentItem args)
        {
            // Raised before the await so the loading state is shown while the request is
            // outstanding.
            ShowOrHideLoadingEvent(this, new LoadingModel { IsLoading = true });
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            System.Console.WriteLine("Item Type :" + args.ItemType.ToString());
            try
            {
                // The path-details request takes an id array; each branch below sends exactly one
                // parent id.
                string[] idList = new string[1];
                switch (args.ItemType)
                {

                    case EItem.EITEM_NONE:
                        
                        {
                        Console.WriteLine("Item Type 1:" + args.ItemType.ToString());
                            // The boards request needs no parent id.
                            ExtendedAPIResponse response = await WelvitorAcademyViewModel.getInstance().getBoardsList();
                        Console.WriteLine("Item Type 2:" + args.ItemType.ToString());
                            // A non-success response leaves the list as it is and raises no
                            // populate event.
                            if (response.IsSuccessStatusCode)
                            {
                                // The as cast yields null if Content is another type; AddBoards
                                // then clears the list without adding rows.
                                BoardDetailResponse boards = response.Content as BoardDetailResponse;
                                AddBoards(boards);
                            }
                            break;
                        }
                    case EItem.EITEM_BOARD:
                        {
                            System.Console.WriteLine("Board FetchContent class:" + SelectedContentGroup[(int)EItem.EITEM_BOARD].ItemId);
                            System.Console.WriteLine("Board FetchContent class:" + SelectedContentGroup[(int)EItem.EITEM_BOARD].ItemType.ToString());
                            // Classes are fetched as the path children of the picked board.
                            idList[0] = SelectedContentGroup[(int)EItem.EITEM_BOARD].ItemId;
                            ExtendedAPIResponse response = await WelvitorAcademyViewModel.getInstance().getCalraroPathDetails(idList);
                            if (response.IsSuccessStatusCode)
                            {
                                CalraroPathDetailResponse classes = response.Content as CalraroPathDetailResponse;
                                AddClasses(classes);
                            }
                            break;
                        }
                    case EItem.EITEM_CLASS:
                        {
                            System.Console.WriteLine("Board FetchContent subjects:" + SelectedContentGroup[(int)EItem.EITEM_CLASS].ItemId);
                            System.Console.WriteLine("Board FetchContent subjects:" + SelectedContentGroup[(int)EItem.EITEM_CLASS].ItemType.ToString());
                            // Subjects are fetched as the path children of the picked class.
                            idList[0] = SelectedContentGroup[(int)EItem.EITEM_CLASS].ItemId;
                            ExtendedAPIResponse response = await WelvitorAcademyViewModel.getInstance().getCalraroPathDetails(idList);
                            if (response.IsSuccessStatusCode)
                            {
                                CalraroPathDetailResponse subjects = response.Content as CalraroPathDetailResponse;
                                AddSubjects(subjects);
                            }
                            break;
                        }
                    case EItem.EITEM_SUBJECT:
                        {
                            System.Console.WriteLine("Board FetchContent units:" + SelectedContentGroup[(int)EItem.EITEM_SUBJECT].ItemId);
                            System.Console.WriteLine("Board FetchContent units:" + SelectedContentGroup[(int)EItem.EITEM_SUBJECT].ItemType.ToString());
                            // Units are fetched as the path children of the picked subject.
                            idList[0] = SelectedContentGroup[(int)EItem.EITEM_SUBJECT].ItemId;
                            ExtendedAPIResponse response = await WelvitorAcademyViewModel.getInstance().getCalraroPathDetails(idList);
                            if (response.IsSuccessStatusCode)
                            {
                                CalraroPathDetailResponse units = response.Content as CalraroPathDetailResponse;
                                AddUnits(units);
                            }
                            break;
                        }
                    case EItem.EITEM_UNIT:
                        {
                            System.Console.WriteLine("Board FetchContent topics:" + SelectedContentGroup[(int)EItem.EITEM_UNIT].ItemId);
                            System.Console.WriteLine("Board FetchContent topics:" + SelectedContentGroup[(int)EItem.EITEM_UNIT].ItemType.ToString());
                            // Topics are fetched as the path children of the picked unit.
                            idList[0] = SelectedContentGroup[(int)EItem.EITEM_UNIT].ItemId;
                            ExtendedAPIResponse response = await WelvitorAcademyViewModel.getInstance().getCalraroPathDetails(idList);
                            if (response.IsSuccessStatusCode)
                            {
                                CalraroPathDetailResponse topics = response.Content as CalraroPathDetailResponse;
                                AddTopics(topics);
                            }
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the request or from the Add methods are logged and swallowed, so
                // the loading indicator is still hidden below.
                System.Console.WriteLine("FetchContent exception!!" + ex.Message);
                System.Console.WriteLine(ex.StackTrace);
            }
            // Runs after both success and failure paths, pairing the IsLoading true raised at the
            // start.
            ShowOrHideLoadingEvent(this, new LoadingModel { IsLoading = false });
        }

        /// <summary>
        /// Empties the shared collection in place so the ListView binding stays attached to the
        /// same instance.
        /// </summary>
        private void InitObservableCollection()
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                if (ListContentItems != null && ListContentItems.Count>0)
                {
                    ListContentItems.Clear();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The list is cleared before the null check, so a null response empties the list without
        /// raising ItemsPopulated.
        /// </summary>
        public void AddBoards(BoardDetailResponse boards)
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            InitObservableCollection();
            
            if (boards!=null)
            {
                System.Console.WriteLine("boards.listOfGroups:" + boards.listOfGroups?.ToString());
                foreach (BoardDetailModel board in boards.listOfGroups)
                {
                    KContentItem item = new KContentItem(board.boardName, board.id, EItem.EITEM_BOARD);
                    ListContentItems.Add(item);
                    System.Console.WriteLine("Adding board:" + item.ItemContent);
                }

                // The stored position refers to the board list as it was when picked, so this
                // marks the right board only if the service returns boards in the same order.
                if (SelectedIndex[(int)EItem.EITEM_BOARD] != -1)
                {
                    ListContentItems[SelectedIndex[(int)EItem.EITEM_BOARD]].IsChosen = true;
                }

                ItemsPopulated(null, null);
            }
        }

        /// <summary>
        /// Fills the list with classes from listOfStandards. If that list is empty but listOfTopics
        /// has entries, it shows the topics instead and raises TopicSelected with EITEM_CLASS. If
        /// both are empty, the list is left cleared and no event is raised.
        /// </summary>
        public void AddClasses(CalraroPathDetailResponse classes)
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            InitObservableCollection();
            System.Console.WriteLine("AddClasses 2");
            if (classes!=null)
            {
                if (classes.listOfStandards.Count > 0)
                {
                    foreach (CalraroPathDetailModel item in classes.listOfStandards)
                    {
                        KContentItem newItem = new KContentItem(item.className, item.id, EItem.EITEM_CLASS);
                        ListContentItems.Add(newItem);
                    }

                    ItemsPopulated(null, null);
                }
                else if (classes.listOfTopics.Count > 0)
                {
                    // AddTopics clears and fills the list again with EITEM_TOPIC rows and raises
                    // ItemsPopulated itself.
                    AddTopics(classes);
                    TopicSelected(this, (int)EItem.EITEM_CLASS);
                }

                // Only the class branch re-marks a class row; the bound check keeps a stale
                // position from a longer earlier list from indexing past the end.
                if (classes.listOfStandards.Count > 0 && SelectedIndex[(int)EItem.EITEM_CLASS] != -1 && SelectedIndex[(int)EItem.EITEM_CLASS] < ListContentItems.Count)
                {
                    ListContentItems[SelectedIndex[(int)EItem.EITEM_CLASS]].IsChosen = true;
                }
            }
            System.Console.WriteLine("AddClasses END");
        }

        /// <summary>
        /// Same shape as AddClasses one level down: subject rows from listOfStandards, or topics
        /// with TopicSelected carrying EITEM_SUBJECT when there are none.
        /// </summary>
        public void AddSubjects(CalraroPathDetailResponse subjects)
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            InitObservableCollection();
            if (subjects!=null)
            {
                
                if (subjects.listOfStandards.Count > 0)
                {
                    foreach (CalraroPathDetailModel item in subjects.listOfStandards)
                    {
                        KContentItem newItem = new KContentItem(item.className, item.id, EItem.EITEM_SUBJECT);
                        ListContentItems.Add(newItem);
                    }

                    ItemsPopulated(null, null);
                }
                else if (subjects.listOfTopics.Count > 0)
                {
                    AddTopics(subjects);
                    TopicSelected(this, (int)EItem.EITEM_SUBJECT);
                }

                if (subjects.listOfStandards.Count > 0 && SelectedIndex[(int)EItem.EITEM_SUBJECT] != -1 && SelectedIndex[(int)EItem.EITEM_SUBJECT] < ListContentItems.Count)
                {
                    ListContentItems[SelectedIndex[(int)EItem.EITEM_SUBJECT]].IsChosen = true;
                }
            }
        }

        /// <summary>
        /// Same shape as AddClasses for units: unit rows from listOfStandards, or topics with
        /// TopicSelected carrying EITEM_UNIT when there are none.
        /// </summary>
        public void AddUnits(CalraroPathDetailResponse units)
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            InitObservableCollection();
            if (units!=null)
            {
                
                if (units.listOfStandards.Count > 0)
                {
                    foreach (CalraroPathDetailModel item in units.listOfStandards)
                    {
                        KContentItem newItem = new KContentItem(item.className, item.id, EItem.EITEM_UNIT);
                        ListContentItems.Add(newItem);
                    }
                    ItemsPopulated(null, null);
                }
                else if (units.listOfTopics.Count > 0)
                {
                    AddTopics(units);
                    TopicSelected(this, (int)EItem.EITEM_UNIT);
                }

                if (units.listOfStandards.Count > 0 && SelectedIndex[(int)EItem.EITEM_UNIT] != -1 && SelectedIndex[(int)EItem.EITEM_UNIT] < ListContentItems.Count)
                {
                    ListContentItems[SelectedIndex[(int)EItem.EITEM_UNIT]].IsChosen = true;
                }
            }
        }

        /// <summary>
        /// Reads only listOfTopics and raises ItemsPopulated even when that list is empty, as long
        /// as the response itself is not null.
        /// </summary>
        public void AddTopics(CalraroPathDetailResponse topics)
        {
            System.Console.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            InitObservableCollection();
            if (topics!=null)
            {
               
                foreach (CalraroPathDetailModel item in topics.listOfTopics)
                {
                    KContentItem newItem = new KContentItem(item.className, item.id, EItem.EITEM_TOPIC);
                    ListContentItems.Add(newItem);
                }

                // Skipped when no topic has been picked or the stored position is beyond the new
                // topic count.
                if (SelectedIndex[(int)EItem.EITEM_TOPIC] != -1 && SelectedIndex[(int)EItem.EITEM_TOPIC] < ListContentItems.Count)
                {
                    ListContentItems[SelectedIndex[(int)EItem.EITEM_TOPIC]].IsChosen = true;
                }

                ItemsPopulated(null, null);
            }
        }

        /// <summary>
        /// Handling the boundary feedback stops the window from being dragged when a touch pan
        /// reaches the end of the list.
        /// </summary>
        private void ContentDetails_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
