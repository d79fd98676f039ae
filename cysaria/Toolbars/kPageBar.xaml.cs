/*
 * Provides page navigation controls that hold no page state of their own: the previous and next
 * buttons record a tracking event and raise PrevClicked or NextClicked, the counter button raises
 * PageCounterBtnClicked, and the owner pushes the current and total page numbers in through
 * UpdateCounter. Each event is raised only when it has subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.EventArguments;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars {
    /// <summary>
    /// Interaction logic for KPageBar.xaml
    /// </summary>
    public partial class KPageBar : UserControl, ICanIgnoreTransform {
        #region events -------------------------------------------------------------------------------------------------
        public event EventHandler PrevClicked;
        public event EventHandler NextClicked;
        public event EventHandler PageCounterBtnClicked;
        #endregion ----------------------------------------------------------------------------------------------------

        protected static readonly ILog log = log4net.LogManager.GetLogger(typeof(KUndoRedoBar));

        #region constructor --------------------------------------------------------------------------------------------
        public KPageBar() {
            InitializeComponent();
        }
        #endregion ----------------------------------------------------------------------------------------------------
        #region ICanIgnoreTransform Members ----------------------------------------------------------------------------
        /// <summary>
        /// Always false and ignores assignments, so the bar opts out of transforms through
        /// ICanIgnoreTransform.
        /// </summary>
        public bool IsTransformAllowed {
            get { return false; }
            set { }
        }
        #endregion ----------------------------------------------------------------------------------------------------
        #region event handlers -----------------------------------------------------------------------------------------
        private void PrevBtn_Click(object sender, RoutedEventArgs e) {
            MixPanelTracking.Track("Previous Page Selected");
            // The null check lets the bar work with no subscriber attached; a click then only
            // records the tracking event.
            if(PrevClicked!=null)
                PrevClicked(this, EventArgs.Empty);
        }
        private void NextBtn_Click(object sender, RoutedEventArgs e) {
            MixPanelTracking.Track("Next Page Selected");
            if(NextClicked!=null)
                NextClicked(this, EventArgs.Empty);
        }
        #endregion ----------------------------------------------------------------------------------------------------
        #region methods ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Displays both numbers verbatim, so CurrentPage 3 and TotalPage 10 appear as 3 and 10;
        /// any offset from a zero-based index must be applied by the caller.
        /// </summary>
        internal void UpdateCounter(PageChangedEventArgs e) {
            this.CurrPageText.Text = e.CurrentPage.ToString();
            this.TotalPageText.Text = e.TotalPage.ToString();
        }

        private void PageCounterBtn_Click(object sender, RoutedEventArgs e) {
            Console.WriteLine("PageCounterBtn_Click");
            // Unlike the navigation buttons, this click is not tracked; it is only written to the
            // console before the event is raised.
            if(PageCounterBtnClicked != null) {
                PageCounterBtnClicked(this, EventArgs.Empty);
            }
        }
        #endregion ----------------------------------------------------------------------------------------------------
    }
}
