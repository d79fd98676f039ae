using System;

namespace TELVAREN.WPF.Controls.Dialogs.EventArguments
{
    public delegate void ItemChapterClickedEventHandler(object sender, ItemChapterClickedEventArgs args);

    public class ItemChapterClickedEventArgs : EventArgs
    {
        public string Content { get; set; }

        public string Id { get; set; }

        public EItem ItemType { get; set; }

        /// <summary>
        /// ItemType tells which hierarchy level Content and Id belong to. All three are stored as
        /// given.
        /// </summary>
        public ItemChapterClickedEventArgs(string content, string id, EItem itemType)
        {
            Content = content;
            Id = id;
            ItemType = itemType;
        }
    }
}
