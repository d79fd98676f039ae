/*
 * Shows a file path on FileClickBtn and turns a single left click on the widget into a bubbling
 * routed Click event. Preview handlers on the widget arm IsClicked on a press with ClickCount 1
 * and raise Click on the next release; presses with ClickCount 2 or more are marked handled and
 * arm nothing.
 */
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.Utils;
using ZetaLongPaths;
using System.Windows.Controls.Primitives;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Interop;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class OfficeFileWidget : OfficeFileOpenWidget, ICanIgnoreTransform
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(OfficeFileWidget));
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OfficeFileWidget));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(OfficeFileWidget.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// On by default here, unlike LocalTemplateBrowser.
        /// </summary>
        public bool IsTransformAllowed { get; set; } = true;

        private delegate void SimpleDelegate();

        private void OnClick()
        {
            RaiseClickEvent();
        }
        bool IsClicked = false;

        /// <summary>
        /// Cache access field for Filename
        /// </summary>
        public string CurrentFilename { get; private set; }


        public OfficeFileWidget(string path)
        {
            // Set before InitializeComponent and shown as the button content.
            this.CurrentFilename = path;
            InitializeComponent();
            FileClickBtn.Content = CurrentFilename;
            this.PreviewMouseLeftButtonUp += (sender, args) =>
             {
                 if (IsClicked)
                 {
                     OnClick();
                     IsClicked = false;
                 }

             };
            this.PreviewMouseLeftButtonDown += (sender, args) =>
            {
                // Trace of a double click: the first press arms, the first release raises Click,
                // the second press (ClickCount 2) is handled without arming, and the second
                // release raises nothing, so Click fires once.
                if (args.ClickCount >= 2)
                {
                    args.Handled = true;
                }
                else
                {
                    IsClicked = true;
                }

            };
        }
    }

}
