/*
 * Defines the clickable button for one content item (subject, chapter or topic) and a plain data
 * form of the same item. ItemChapter keeps the item's text in its button's Content. On click, it
 * passes the text, id and type to whatever delegate the owner has assigned. KContentItem carries
 * the same three values plus a selection flag, and displays as its text.
 */
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ItemChapter.xaml
    /// </summary>
    public partial class ItemChapter : UserControl
    {
        public EItem ItemType { get; set; }
        public string ItemId { get; set; }
        /// <summary>
        /// The text round-trips through chapterBtn.Content, so it is not available before
        /// InitializeComponent has run.
        /// </summary>
        public string ItemContent
        {
            get
            {
                return chapterBtn.Content.ToString();
            }
            set
            {
                chapterBtn.Content = value;
            }
        }
        public ItemChapter(string _text, string _id, EItem _itemType)
        {
            InitializeComponent();
            ItemId = _id;
            ItemContent = _text;
            ItemType = _itemType;
        }

        /// <summary>
        /// A public delegate field rather than an event: assigning with = replaces any earlier
        /// subscriber, and if nothing is assigned, clicks do nothing.
        /// </summary>
        public ItemChapterClickedEventHandler itemChapterClickedEventHandler;
        private void ChapterBtn_Click(object sender, RoutedEventArgs e)
        {
            if (itemChapterClickedEventHandler != null)
            {
                {
                    itemChapterClickedEventHandler(this, new ItemChapterClickedEventArgs(ItemContent, ItemId, ItemType));
                }
            }
        }
    }
    /// <summary>
    /// This is to store the data related to each item like Subject, chapter and topic
    /// </summary>
    public class KContentItem
    {
        public EItem ItemType { get; set; }
        public string ItemId { get; set; }
        public string ItemContent { get; set; }
        public bool IsChosen { get; set; }

        public KContentItem(string _text, string _id, EItem _itemType)
        {
            ItemId = _id;
            ItemContent = _text;
            ItemType = _itemType;
        }

        /// <summary>
        /// The copy takes id, text and type only; IsChosen is not copied and starts false.
        /// </summary>
        public KContentItem(KContentItem item)
        {
            ItemId = item.ItemId;
            ItemContent = item.ItemContent;
            ItemType = item.ItemType;
        }

        /// <summary>
        /// Returning the text lets list controls that show items by ToString display the item's
        /// content.
        /// </summary>
        public override string ToString()
        {
            return ItemContent;
        }
    }
}
