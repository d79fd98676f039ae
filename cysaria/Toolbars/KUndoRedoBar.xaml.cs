/*
 * A toolbar control with two buttons. Each click logs a tracking event and then raises UndoClicked
 * or RedoClicked with empty arguments. The control does no undo or redo itself; subscribers do
 * that work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KUndoRedoBar : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// The application log.
        /// </summary>
        protected readonly static ILog log = LogManager.GetLogger(typeof(KUndoRedoBar));

        public event EventHandler UndoClicked;
        public event EventHandler RedoClicked;

        public KUndoRedoBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always reports false and silently discards any assigned value.
        /// </summary>
        public bool IsTransformAllowed
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        private void UndoBtn_Click(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Undo Button Selected");
            // With no subscribers the click is still tracked but has no other effect.
            if (UndoClicked != null)
            {
                UndoClicked(this, EventArgs.Empty);
            }
        }

        private void RedoBtn_Click(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Redo Button Selected");
            if (RedoClicked != null)
            {
                RedoClicked(this, EventArgs.Empty);
            }
        }
    }
}
