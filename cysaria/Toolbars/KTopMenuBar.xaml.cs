/*
 * A WPF control for the top menu bar. Clicking its expander button records a tracking event and
 * then raises ExportFileInputEvt, passing the current text of LessonNameText. The remaining
 * properties and the other event are plain state that the hosting code reads and sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Dialogs.EventArguments;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Buttons;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KTopMenuBar : UserControl, ICanIgnoreTransform
    {
        public bool IsClassMenuExpanded { get; set; }
        public event ExportFilenameEventHandler ExportFilenameEvt;
        public event EventHandler<string> ExportFileInputEvt;
        /// <summary>
        /// Starts as true and stays that way until a host assigns it.
        /// </summary>
        public bool IsLocalBoard { get; set; } = true;
        public string LocalBoardPath = string.Empty;
        public bool IsTransformAllowed { get; set; }

        public KTopMenuBar()
        {
            InitializeComponent();
        }

        private void TopMenuExpanderBtn_TouchUp(object sender, TouchEventArgs e)
        {

        }

        private void TopMenuExpanderBtn_Clicked(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Class Name Clicked");
            // The event argument is the text box content at the moment of the click, not a cached
            // value.
            ExportFileInputEvt.Invoke(this, LessonNameText.Text);
        }

    }
}
