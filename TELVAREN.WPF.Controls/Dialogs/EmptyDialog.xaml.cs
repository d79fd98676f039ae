/*
 * Provides a general popup frame that hosts one content element. It has an optional info line,
 * size setters, an optional gray overlay and a close button. Show plays the PopupBoard animation
 * on the content grid. Close plays CloseBoard, and only when that finishes is the dialog removed
 * from its parent Panel and Closed raised, so subscribers run after the exit animation.
 */
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaktionslogik für EmptyDialog.xaml
    /// </summary>
    public partial class EmptyDialog : UserControl, IEmptyDialog, ICanIgnoreTransform
    {
        public FrameworkElement MainItem { get; set; }

        public bool IsTransformAllowed { get; set; }

        /// <summary>
        /// Setting any value, even an empty one, makes the info text visible; nothing hides it
        /// again.
        /// </summary>
        public string Info { get 
        {
            return InfoText.Text;
        } 
            set
            {
                InfoText.Text = value;
                
                InfoText.Visibility = System.Windows.Visibility.Visible;
            } 
        }

        public event EventHandler Closed;
        /// <summary>
        /// Both grids are sized together, but the getter reads only the frame.
        /// </summary>
        public double DialogWidth 
        {
            get
            {
                return FrameGrid.Width;
            }
            set
            {
                FrameGrid.Width = value;
                ContentGrid.Width = value;              
            }
        }

        public double DialogHeight
        {
            get
            {
                return FrameGrid.Height;
            }
            set
            {
                FrameGrid.Height = value;
                ContentGrid.Height = value;
            }
        }

        public bool ShowGrayBG
        {
            set
            {
                if (value == false)
                {
                    this.BaseGrid.Background = Brushes.Transparent;

                    // The overlay color is also stored as the TransparentGray resource, so
                    // anything in the dialog's resources that uses that key follows the same
                    // setting.
                    this.Resources["TransparentGray"] = Colors.Transparent;                   
                }
                else
                {
                    // Alpha 53 out of 255 gives black at about 21 percent opacity.
                    Color ColorOfOverlay = Color.FromArgb(53, 0, 0, 0);
                    BaseGrid.Background = new SolidColorBrush(ColorOfOverlay);

                    this.Resources["TransparentGray"] = ColorOfOverlay;
                }
            }
        }

        public bool ShowCloseControl
        {
            set
            {
                if (value == false)
                {
                    CloseBtn.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    CloseBtn.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public EmptyDialog()
        {
            InitializeComponent();

            IsTransformAllowed = false;

            this.TouchDown += EmptyDialog_TouchDown;
        }

        public void Show()
        {
            Storyboard PopupBoard = ((Storyboard)this.FindResource("PopupBoard"));
            PopupBoard.Begin(ContentGrid);
        }

        void EmptyDialog_TouchDown(object sender, TouchEventArgs e)
        {
        }

        public void SetMainAreaChild(UIElement u)
        {
            MainContent.Children.Clear();
            MainContent.Children.Add(u);

            // MainItem is null when the child is not a FrameworkElement.
            MainItem = u as FrameworkElement;
        }

        public void SetMainAreaChildPosition(Thickness t)
        {
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();  
        }

        private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            // The sender check makes only touches on the button itself close the dialog.
            if(sender == this.CloseBtn)
                this.Close();
        }

        public void Close()
        {
            Storyboard SB =  ((Storyboard)this.FindResource("CloseBoard"));

            if (SB != null)
            {
                // The handler is attached again on every Close call.
                SB.Completed += CloseBoard_Completed;
                SB.Begin();
            }
        }

        void CloseBoard_Completed(object sender, EventArgs e)
        {
            // Removal happens only when the parent is a Panel; otherwise the dialog stays in the
            // tree but Closed is still raised.
            if (this.Parent != null && this.Parent is Panel)
            {
                (this.Parent as Panel).Children.Remove(this);
            }

            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }


    }
}
