/*
 * Vertical picker for text tools. The writing-recognition, keyboard and math-recognition buttons
 * each record a tracking event and raise WritingRecognitionClicked, TextToolClicked or
 * MathEqnToolClicked, with this picker as sender. Math equation images dropped on the picker's
 * equation tool are relayed as MathEqnImgDropped. The constructor also prepares a reusable
 * slide-in animation used by Animate. It starts a clipboard watcher whose change handler writes
 * the source application's name to the console.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WK.Libraries.SharpClipboardNS;
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KTextPicker.xaml
    /// </summary>
    public partial class KTextPicker : AnimationPickerVertical, IPicker
    {
        /// <summary>
        /// One static logger shared by all instances, named after this type.
        /// </summary>
        protected static readonly ILog log =
LogManager.GetLogger(typeof(KTextPicker));
		#region [Fields]
		private SharpClipboard sharpClipboard;
        private DoubleAnimation MoveAni;
        #endregion

        #region [Events]
        #region [Routed Events]
        /// <summary>
        /// Occurs when writing recognition pick option is clicked
        /// </summary>
        public event EventHandler WritingRecognitionClicked;
        /// <summary>
        ///  Occurs when text tool pick option is clicked
        /// </summary>
        public event EventHandler TextToolClicked;
        /// <summary>
        /// Occurs when math eqn tool pick option is clicked
        /// </summary>
        public event EventHandler MathEqnToolClicked;
        /// <summary>
        /// Occurs when a math eqn tool image has been dropped
        /// </summary>
        public event DropLayerEventHandler MathEqnImgDropped;
        #endregion
        #endregion

        #region [Ctor]
        /// <summary>
        /// Initializes a new instance of the <see cref="KTextPicker"/> class.
        /// </summary>
        public KTextPicker()
        {
            InitializeComponent();
            // Built once with a 300 ms duration and exponential easing; Animate only changes its
            // To value on each use.
            MoveAni = new DoubleAnimation();
            MoveAni.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            MoveAni.EasingFunction = new ExponentialEase();

			sharpClipboard = new SharpClipboard();
			// Enables change notifications for the watcher's Others format category as well.
			sharpClipboard.ObservableFormats.Others = true;

			sharpClipboard.ClipboardChanged += sharpClipboard_ClipboardChanged;
		}

		void sharpClipboard_ClipboardChanged(object sender, SharpClipboard.ClipboardChangedEventArgs e)
		{
			Console.WriteLine("Changed clipboard app:" + e.SourceApplication.Name);
		}
		#endregion

		#region [Event Handlers]
		private void HandleButtons(object sender)
        {
            if (sender != null && sender is NToggleButton)
            {
                if (((sender as NToggleButton).IsChecked) == false)
                    (sender as NToggleButton).IsChecked = true;
            }
            NToggleButton.UncheckButtons(SelectPanel, sender);
        }
		/// <summary>
		/// Public entry point that runs the writing-recognition button's handler from outside code,
		/// passing this picker as sender.
		/// </summary>
		public void WritingRecoClicked(object sender, RoutedEventArgs e)
		{
			WritingRecoInputBtn_Click(this,e);
		}
		private void WritingRecoInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Text Recog Selected");
			WritingRecognitionClicked.Invoke(this, EventArgs.Empty);
        }
        private void KeyboardInputBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Text Input Selected");
			TextToolClicked.Invoke(this, EventArgs.Empty);

		}
        #endregion

        #region [Methods]
        /// <summary>
        /// Deselect all buttons
        /// </summary>
        public void DeselectAll()
        {
            HandleButtons(null);
        }

        /// <summary>
        /// Places the element off the left edge at its vertical centre, then slides X to the
        /// horizontal centre of the resized width. For example, a 200 by 100 element with
        /// ScreenHeight 1080 and ResizedWidth 1920 starts at (-200, 490) and moves to X 860.
        /// </summary>
        private void Animate(FrameworkElement e)
        {
            TranslateTransform trans = new TranslateTransform(-e.Width, (StaticHelper.ScreenHeight - e.Height) / 2d);
            e.RenderTransform = trans;
            MoveAni.To = ((StaticHelper.ResizedWidth - e.Width) / 2d);
            trans.BeginAnimation(TranslateTransform.XProperty, MoveAni);
        }

        /// <summary>
        /// Passes the original args through unchanged but replaces the sender with this picker;
        /// nothing is raised without a subscriber.
        /// </summary>
        private void MathEqnTool_EqnImageDropped(object sender, DropLayerEventArgs args)
        {
            if (MathEqnImgDropped != null)
                MathEqnImgDropped.Invoke(this, args);
        }
        #endregion

        private void MathRecoBtn_Click(object sender, RoutedEventArgs e)
        {
			MixPanelTracking.Track("Math Rego Selected");

			MathEqnToolClicked.Invoke(this, EventArgs.Empty);
        }
    }
}
