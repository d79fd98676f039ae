/*
 * A toolbar whose main action is one export button. Clicking it raises ExportFilenameEvt carrying
 * the current LessonFileName. The toolbar reports no transform support. Its position defaults to
 * right and vertically centred. It also forwards dropped objects to subscribers, and it has
 * helpers that keep one toggle checked among its siblings or uncheck its radio buttons.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KExportLessonToolbar.xaml
    /// </summary>
    public partial class KExportLessonToolbar : UserControl, INotDeleteable, ICanIgnoreTransform
    {
        private FrameworkElement SelectedPicker;

        public int PickerDirection { get; set; } = -1;

        public new HorizontalAlignment HorizontalPosition { get; set; }

        public new VerticalAlignment VerticalPosition { get; set; }

        private INCanvas _QUATELORCanvas;
        /// <summary>
        /// The setter ignores null, so once a canvas is assigned it cannot be cleared.
        /// </summary>
        public INCanvas QUATELORCanvas
        {
            get
            {
                return _QUATELORCanvas;
            }
            set
            {
                if (value != null)
                {
                    _QUATELORCanvas = value;
                }
            }
        }

        private Window _RootWindow;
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
        /// Always reports false, and the setter discards any value assigned to it.
        /// </summary>
        public bool IsTransformAllowed
        {
            get
            {
                return false;
            }
            set { }
        }

        /// <summary>
        /// A public field that starts as true.
        /// </summary>
        public bool IsExpanded = true;

        public event DropLayerEventHandler ObjectDropped;

        private string _lessonFileName;

        public event ExportFilenameEventHandler ExportFilenameEvt;

        public string LessonFileName
        {
            get
            {
                return _lessonFileName;
            }
            set
            {
                _lessonFileName = value;
            }
        }

        /// <summary>
        /// Reads and writes ExportLessonBtn directly; the toolbar keeps no separate checked state.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return ExportLessonBtn.IsChecked;
            }
            set
            {
                ExportLessonBtn.IsChecked = value;

            }
        }

        public KExportLessonToolbar()
        {
            InitializeComponent();
            HorizontalPosition = HorizontalAlignment.Right;
            VerticalPosition = VerticalAlignment.Center;
        }

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KExportLessonToolbar));


        /// <summary>
        /// If the sender is a KToggleButton, it is forced to checked. Then every other button in
        /// its parent Panel is unchecked, so the group behaves like radio buttons. The sender's
        /// Parent is expected to be a Panel.
        /// </summary>
        private void HandleButtons(object sender)
        {
            if (sender is KToggleButton)
            {
                if ((sender as KToggleButton).IsChecked == false)
                {
                    (sender as KToggleButton).IsChecked = true;
                }
            }
            KToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender);
        }


        public void OnObjectDropped(DropLayerEventArgs args)
        {
            // Re-raises the drop with this toolbar as the sender, only when a subscriber exists.
            if (ObjectDropped != null) { ObjectDropped(this, args); }
        }

        private void UnCheckAllButtons()
        {
            // Only NRadioButton children placed directly in ExpandUtilsGrid are unchecked;
            // controls nested deeper are left untouched.
            foreach (var child in ExpandUtilsGrid.Children)
            {
                if (child is NRadioButton)
                {
                    (child as NRadioButton).IsChecked = false;
                }
            }
        }

        private void ExportLessonBtn_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("KExportLessonToolbar ExportLessonBtn_Click lessonName:" + LessonFileName);

            // LessonFileName is passed exactly as set, and is null if it was never assigned.
            ExportFilenameEvt?.Invoke(this, new ExportFilenameEventArgs(LessonFileName));
        }
    }
}
