/*
 * Library search widget that does no lookup itself: when dropped text triggers the inherited
 * search, it passes the keyword on through its StartSearch event, and it shows no results of its
 * own.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TELVAREN.IntelliSpace.Res;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for LMSWidget.xaml
    /// </summary>
    public class LMSWidget : ImageSearchDropTarget
    {
        public event EventHandler StartSearch;

        /// <summary>
        /// Hooks up the inherited drop detection and sets the library icon as the thumbnail.
        /// </summary>
        public LMSWidget(INCanvas canvas, TransformFrame transframe) : base()
        {
            InitializeImageSearch(canvas, transframe);
            ThumbImage.Content = new BitmapImage(new Uri(ResHelper.GetImagePath("library.png"), UriKind.RelativeOrAbsolute));

        }



        /// <summary>
        /// Runs on the base class's worker thread, so StartSearch handlers run there too; the
        /// keyword is passed as the sender and the event args are null.
        /// </summary>
        protected override void Search(string searchword)
        {
            if (!string.IsNullOrWhiteSpace(searchword))
            {
                if (StartSearch != null)
                {
                    StartSearch(searchword, null);
                }
            }
        }
        /// <summary>
        /// Empty, so a mouse-up on ResultText has nothing to show.
        /// </summary>
        protected override void ShowResults()
        {
        }
    }
}
