/*
 * A touch-friendly user control that hosts arbitrary content, beeps when marked and briefly
 * flashes a check image after OnMarked. Content placed in Children is mirrored into the
 * ChildrenGrid from its XAML. A 500 ms DispatcherTimer hides CheckImg again. The marked state
 * lives only in MarkedImage's visibility.
 */
using TELVAREN.WPF.Controls.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Buttons
{
    [ContentProperty("Children")]
    public partial class InkButton : UserControl, ISelectionTarget
    {
        /// <summary>
        /// Used as a one-shot timer: OnMarked starts it and its own first tick stops it.
        /// </summary>
        private DispatcherTimer Timer;
        /// <summary>
        /// This is the ContentProperty, so nested XAML content lands here. It is created after
        /// InitializeComponent, so ChildrenGrid already exists when the change handler first runs.
        /// </summary>
        public ObservableCollection<UIElement> Children { get; private set; }

        public static readonly DependencyProperty IsCheckButtonProperty =
          DependencyProperty.Register("IsCheckButton", typeof(bool),
            typeof(InkButton));

        public bool IsCheckButton
        {
            get { return (bool)GetValue(IsCheckButtonProperty); }
            set { SetValue(IsCheckButtonProperty, value); }
        }

        public InkButton()
        {
            IsCheckButton = false;
            Timer = new DispatcherTimer();
            Timer.Interval = new System.TimeSpan(0, 0, 0, 0, 500);
            Timer.Tick += Timer_Tick;
            InitializeComponent();
            Children = new ObservableCollection<UIElement>();
            Children.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);

        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            CheckImg.Visibility = Visibility.Hidden;
            Timer.Stop();
        }

        void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored. A Clear (Reset), Replace or Move leaves
            // ChildrenGrid unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (UIElement u in e.NewItems)
                    {
                        ChildrenGrid.Children.Add(u);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (UIElement u in e.OldItems)
                    {
                        ChildrenGrid.Children.Remove(u);
                    }
                    break;
            }
        }

        /// <summary>
        /// OnMarked raises Marked with null event args, so handlers must not read them.
        /// </summary>
        public event RoutedEventHandler Marked, UnMarked;

        public bool IsMarked
        {
            get
            {
                // There is no separate field: the marked state is read back from the image's
                // visibility.
                return MarkedImage.Visibility == Visibility.Visible;
            }
            set
            {
                // Both directions play the same beep, and setting this property does not raise
                // Marked.
                if (value)
                {
                    MarkedImage.Visibility = Visibility.Visible;
                    new SoundPlayer(Properties.Resources.beep2).Play();
                }
                else
                {
                    MarkedImage.Visibility = Visibility.Hidden;
                    new SoundPlayer(Properties.Resources.beep2).Play();
                }
            }
        }

        public void OnMarked()
        {
            new SoundPlayer(Properties.Resources.beep2).Play();
            // Check buttons skip the flash. Other buttons show CheckImg until Timer_Tick hides it
            // about 500 ms later.
            if (!IsCheckButton)
            {
                CheckImg.Visibility = Visibility.Visible;
                Timer.Start();
            }
            if (Marked != null)
            {
                Marked(this, null);
            }
        }
    }
}
