/*
 * Lists students from a StudentViewModel that serves as the data context, relays its loading event
 * with this control as sender, and filters the list by first name as the search box changes.
 */
using CefSharp;
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Utils;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ViewModels;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Net.Http;
using System.Drawing.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class KStudentInfo : UserControl, ICanIgnoreTransform
    {
        private System.Windows.Data.CollectionView view;
        protected static readonly ILog log = LogManager.GetLogger(typeof(KStudentInfo));
        public StudentViewModel StudentViewModel
        {
            get;
            set;
        }

        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;

        public Boolean IsTransformAllowed
        {
            get { return false; }
            set { }
        }

        public KStudentInfo()
        {
            InitializeComponent();
            StudentViewModel = new StudentViewModel();
            this.DataContext = StudentViewModel;
            StudentViewModel.ShowOrHideLoadingEvent += StudentViewModel_ShowOrHideLoadingEvent;
            this.Loaded += KStudentInfo_Loaded;
        }

        /// <summary>
        /// Relays the view model's loading state so the host can show or hide its overlay.
        /// </summary>
        private void StudentViewModel_ShowOrHideLoadingEvent(object sender, LoadingModel e)
        {
            this.ShowOrHideLoadingEvent(this, e);
        }

        /// <summary>
        /// The filter is attached once to the default view of the student list; later text changes
        /// only refresh that view.
        /// </summary>
        void KStudentInfo_Loaded(object sender, RoutedEventArgs e)
        {
            this.view =
                (System.Windows.Data.CollectionView)
                System.Windows.Data.CollectionViewSource.GetDefaultView(StudentCollection.ItemsSource);
            this.view.Filter = UserFilter;
        }
        private void searchTxtBx_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(StudentCollection.ItemsSource).Refresh();
        }
        /// <summary>
        /// Null or empty text keeps every student; otherwise a case-insensitive substring test on
        /// StudentFirstName, so "an" keeps "Daniel". Items are expected to be Student.
        /// </summary>
        private bool UserFilter(object item)
        {
            if (String.IsNullOrEmpty(searchTxtBx.Text))
                return true;
            else
                return ((item as Student).StudentFirstName.IndexOf(searchTxtBx.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
        /// <summary>
        /// Handling the feedback keeps WPF from shifting the window when touch scrolling hits a
        /// boundary.
        /// </summary>
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
