/*
 * Shows a window listing PhET simulations fetched from a web service and launches the one the user
 * picks. When the window loads, the data is fetched asynchronously if internet access is available
 * and stored unchanged. Ticking the All toggle then flattens every subject's tools into
 * PhETWidgets, the collection the window binds to through its DataContext. The subject toggles
 * rebuild that collection from one subject only, and the search box narrows it through a filter on
 * the list's default view. Launching an item builds a WebGadgets player from the command
 * parameter, forwards that player's screenshots as ScreenshotDropped, raises WebGadgetDropped and
 * closes the window.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.Utils;
using TELVAREN.Utils.IO;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Player;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for PhETDashBoard.xaml
    /// </summary>
    public partial class PhETDashBoard : Window
    {
        public List<WelvitorPhETResponse> RawPhetWidgets { get; set; }
        public ObservableCollection<PhETWidget> PhETWidgets { get; set; }
        public ICommand GetPhetWidgetCommand
        {
            // Each read creates a new command. Its parameter is passed to LaunchWidget as sender.
            get { return new WPF.Controls.Composition.RelayCommand(LaunchWidget); }
        }

        #region Constructors
        public PhETDashBoard()
        {
            InitializeComponent();
            PhETWidgets = new ObservableCollection<PhETWidget>();
            this.DataContext = this;
        }
        #endregion  
        /// <summary>
        /// Event triggered when the user clicks btnClose button control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void searchTxtBx_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refresh makes the view run UserFilter again against the new text.
            CollectionViewSource.GetDefaultView(PhETWidgetCollection.ItemsSource).Refresh();
        }

        #region Welvitor PhET
        /// <summary>
        /// This is async void, so Window_Loaded does not wait for it. The loading overlay stays
        /// visible until the request returns.
        /// </summary>
        private async void GetPhETData()
        {          
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            loadingGrid.Visibility = Visibility.Visible;
            var retVal = await Web.Flow.ViewModels.PhETViewModel.getPhETWidgets();
            if (retVal != null)
            {
                // If Content is not a List of this type, the cast yields null and the list stays
                // empty.
                this.RawPhetWidgets = retVal.Content as List<WelvitorPhETResponse>;
                // Setting IsChecked raises Checked, and that handler fills the list. No Checked
                // event fires if the toggle is already on.
                this.AllWidgets.IsChecked = true;
            }
            loadingGrid.Visibility = Visibility.Collapsed;
        }

        private void ProcessPhETWidgets()
        {
            PhETWidgets.Clear();
            if (RawPhetWidgets != null)
            {
                foreach (var item in RawPhetWidgets)
                {
                    foreach (var widget in item.tools)
                    {
                        // Each thumbnail string must be an absolute URI, otherwise the Uri
                        // constructor throws.
                        PhETWidgets.Add(new PhETWidget() { Name = widget.toolName, Thumbnail = new BitmapImage(new Uri(widget.toolThumbnail, UriKind.Absolute)), Link = widget.toolLink });
                    }
                }
            }
        }

        private void GetSpecificWidgets(string subject)
        {
            loadingGrid.Visibility = Visibility.Visible;
            PhETWidgets.Clear();
            if (RawPhetWidgets != null)
            {
                foreach (var item in RawPhetWidgets)
                {
                    // The match is exact and case-sensitive. The break means only the first entry
                    // with this subject is used.
                    if (item.subject.Equals(subject))
                    {
                        foreach (var widget in item.tools)
                        {
                            PhETWidgets.Add(new PhETWidget() { Name = widget.toolName, Thumbnail = new BitmapImage(new Uri(widget.toolThumbnail, UriKind.Absolute)), Link = widget.toolLink });
                        }
                        break;
                    }
                }
            }
            loadingGrid.Visibility = Visibility.Collapsed;
        }
        #endregion

        CollectionView view;
        #region Preparing for UI
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.GetPhETData();
            // The filter goes on the default view of the bound source, which is the same view
            // searchTxtBx_TextChanged refreshes.
            view = (CollectionView)CollectionViewSource.GetDefaultView(PhETWidgetCollection.ItemsSource);
            view.Filter = UserFilter;
        }

        /// <summary>
        /// An empty search shows every item; otherwise the match is a case-insensitive substring of
        /// Name, so "wave" matches "Waves Intro".
        /// </summary>
        private bool UserFilter(object item)
        {
            if (String.IsNullOrEmpty(searchTxtBx.Text))
                return true;
            else
                return ((item as PhETWidget).Name.IndexOf(searchTxtBx.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void AllWidgets_Checked(object sender, RoutedEventArgs e)
        {
            this.ProcessPhETWidgets();
        }

        public void LaunchWidget(object sender)
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                System.Windows.MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            // The parameter's ToString becomes the gadget's address.
            var phet = new WPF.Controls.Player.WebGadgets(sender.ToString());
            phet.ScreenCaptured += new WPF.Controls.DropLayer.DropLayerEventHandler(Widget_ScreenCaptured);
            // The gadget is handed over before Close, and its ScreenCaptured subscription keeps
            // forwarding screenshots through this window.
            this.WebGadgetDropped?.Invoke(this, new FunctionSelectedEventArgs(phet));

            this.Close();
        }
        #endregion
        #region Raising Events
        private void Widget_ScreenCaptured(object sender, DropLayerEventArgs args)
        {
            // The arguments are re-raised unchanged, with this window as sender.
            this.ScreenshotDropped?.Invoke(this, args);
        }

        public event EventHandler<FunctionSelectedEventArgs> WebGadgetDropped;

        public event DropLayerEventHandler ScreenshotDropped;
        #endregion

        #region Filters
        private void MathematicsBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Each subject toggle passes a fixed subject string that must equal the service's
            // subject text exactly.
            GetSpecificWidgets("Maths");
        }

        private void BiologyBtn_Checked(object sender, RoutedEventArgs e)
        {
            GetSpecificWidgets("Biology");
        }

        private void ChemistryBtn_Checked(object sender, RoutedEventArgs e)
        {
            GetSpecificWidgets("Chemistry");
        }

        private void EarthScienceBtn_Checked(object sender, RoutedEventArgs e)
        {
            GetSpecificWidgets("Earth Science");
        }


        private void PhysicsBtn_Checked(object sender, RoutedEventArgs e)
        {
            GetSpecificWidgets("Physics");
        }



        #endregion

        #region USED TO PREVENT OVER-SCROLLING BUG
        /// <summary>
        /// Marking the boundary feedback handled stops WPF from shifting the window when a touch
        /// pan reaches the scroll limit.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

    }


    #region Welvitor PhET Models

    /// <summary>
    /// One entry per tool, built from the raw response for display.
    /// </summary>
    public class PhETWidget
    {
        public string Name { get; set; }
        public BitmapImage Thumbnail { get; set; }
        public string Link { get; set; }
    }
    #endregion
}
