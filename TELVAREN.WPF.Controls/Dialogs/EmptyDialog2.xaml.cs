/*
 * Provides a simpler popup frame with a main area and a sub area, sized through the outer frame
 * only. Close takes effect immediately, with no animation: it removes the dialog from its parent
 * Panel and raises Closed. Touches that land on the dialog are marked handled so they do not
 * bubble to its ancestors.
 */
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public partial class EmptyDialog2 : UserControl, IEmptyDialog, ICanIgnoreTransform
    {
        public bool IsTransformAllowed { get; set; }

        public event EventHandler Closed;
        public double DialogWidth 
        {
            get
            {
                return FrameGrid.Width;
            }
            set
            {
                // Unlike EmptyDialog, only the frame is resized; the inner content keeps its own
                // size.
                FrameGrid.Width = value; 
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
            }
        }

        public EmptyDialog2()
        {
            InitializeComponent();

            IsTransformAllowed = false;

            this.TouchDown += EmptyDialog_TouchDown;
        }

        void EmptyDialog_TouchDown(object sender, TouchEventArgs e)
        {
            // Handling every touch here keeps touches on the dialog from reaching the elements
            // that contain it.
            e.Handled = true;
        }

        public void SetMainAreaChild(UIElement u)
        {
            MainContent.Children.Clear();
            MainContent.Children.Add(u);
        }

        public void SetSubAreaChild(UIElement u) 
        {
            SubPanel.Children.Clear();
            SubPanel.Children.Add(u);
        }

        public void Close()
        {
            if (this.Parent != null && this.Parent is Panel)
            {
                (this.Parent as Panel).Children.Remove(this);
            }

            // The handler is copied first so a subscriber removed between the check and the call
            // cannot cause a null invocation.
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void NButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
