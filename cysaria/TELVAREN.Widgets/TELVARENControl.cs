/*
 * Base class for widgets that get a settings button. During initialisation it looks for a
 * SettingsDialogAttribute on the concrete type; if one is found, it adds a ">" button to the
 * content panel, spanning every row and column when that panel is a Grid. Clicking the button
 * builds the named window type with the control as constructor argument and shows it modally. When
 * the content is a Canvas, each size change moves the button to the bottom-right corner. The
 * attribute class at the end carries the dialog type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.Widgets
{
    public class TELVARENControl : UserControl
    {
        private Button settingsButton;
        private Type settingsDialogType;
        public TELVARENControl()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The style comes from this control's own resource dictionary by key, so it is null if
            // that key is absent there.
            settingsButton = new Button()
            {
                Style = this.Resources["SettingsButtonStyle"] as Style,
                Visibility = System.Windows.Visibility.Visible,
                Content = ">"
            };
            settingsButton.Click += new RoutedEventHandler(SettingsButton_Click);
            // With inherit set to false, only an attribute placed directly on the concrete class
            // counts.
            object[] attributes = this.GetType().GetCustomAttributes(typeof(SettingsDialogAttribute), false);
            if (attributes.Length > 0)
            {
                settingsDialogType = (attributes[0] as SettingsDialogAttribute).SettingsDialogType;
                if ((this.Content as Grid) is Grid)
                {
                    Grid theGrid = this.Content as Grid;
                    if (theGrid.RowDefinitions != null && theGrid.RowDefinitions.Count > 1)
                    {
                        settingsButton.SetValue(Grid.RowSpanProperty, theGrid.RowDefinitions.Count);
                    }
                    if (theGrid.ColumnDefinitions != null && theGrid.ColumnDefinitions.Count > 1)
                    {
                        settingsButton.SetValue(Grid.ColumnSpanProperty, theGrid.ColumnDefinitions.Count);
                    }
                    settingsButton.Margin = new Thickness(0, 0, 5, 5);
                }

                // Grid is a Panel, so the grid branch also reaches this point; content that is not
                // a Panel gets no button.
                if ((this.Content as Panel) is Panel)
                {
                    (this.Content as Panel).Children.Add(settingsButton);
                }
            }

            this.SizeChanged += new SizeChangedEventHandler(TELVARENControl_SizeChanged);
        }

        /// <summary>
        /// Only Canvas content is repositioned, using the button's explicit Width and Height with a
        /// 5-unit inset. For example, a 200 × 100 size with a 20 × 20 button gives left 175 and top
        /// 75.
        /// </summary>
        void TELVARENControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Content as Canvas is Canvas)
            {
                Canvas.SetLeft(settingsButton, e.NewSize.Width - settingsButton.Width - 5);
                Canvas.SetTop(settingsButton, e.NewSize.Height - settingsButton.Height - 5);
            }
        }

        void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (settingsDialogType != null)
            {
                try
                {
                    // The dialog type needs a public constructor that takes the control. If the
                    // type is not a Window, `as` yields null and the next line throws. That
                    // exception, like any failure in construction or display, is caught and
                    // reported with a message box.
                    Window dialog = Activator.CreateInstance(settingsDialogType, this) as Window;
                    dialog.ShowInTaskbar = false;
                    dialog.ResizeMode = ResizeMode.NoResize;
                    if (Application.Current != null)
                    {
                        // Setting the owner keeps the modal dialog above the application's main
                        // window.
                        dialog.Owner = Application.Current.MainWindow;
                    }

                    dialog.ShowDialog();
                }
                catch
                {
                    MessageBox.Show("Error opening the configuration dialog");
                }
            }
        }

    }

    //
    // SUMMARY
    // This is the attribute that a TELVARENControl should have to denote its custom 
    // settings dialog.  The specified type *must* be a Window with a constructor taking the control
    //
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SettingsDialogAttribute : Attribute
    {
        /// <summary>
        /// Stores the type as given; whether it is a Window with the needed constructor is checked
        /// only when the settings button creates it.
        /// </summary>
        public SettingsDialogAttribute(Type settingsDialog)
        {
            SettingsDialogType = settingsDialog;
        }

        public Type SettingsDialogType { get; set; }
    }
}
