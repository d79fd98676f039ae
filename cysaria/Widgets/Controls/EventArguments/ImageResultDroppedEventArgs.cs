/*
 * Event argument types carry data for three control events: a started image search with its
 * TextBlock, an item export with either an element or a translation vector, and dropped image
 * results with their keyword.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments
{
    public class ImageSearchStartedEventArgs : EventArgs
    {
        public TextBlock Text { get; set; }

        public ImageSearchStartedEventArgs(TextBlock text)
        {
            Text = text;
        }
    }

    public class ItemExportEventArgs : EventArgs
    {
        public FrameworkElement ele {get; set;}
        public Vector translation { get; set; }

        public ItemExportEventArgs(FrameworkElement _ele)
        {
            ele = _ele;
        }

        /// <summary>
        /// Each constructor sets only its own property; the other stays at its default, which is
        /// null for ele or a zero Vector for translation.
        /// </summary>
        public ItemExportEventArgs(Vector translation)
        {
            this.translation = translation;
        }
    }

    public class ImageResultDroppedEventArgs : EventArgs
    {

        public IList<FrameworkElement> Results
        {
            get;
            set;
        }

        public String Keyword
        {
            get;
            set;
        }

        public ImageResultDroppedEventArgs(IList<FrameworkElement> results, String keyword)
        {
            Keyword = keyword;
            Results = results;
        }
        
    }
}
