/*
 * Holds a view model with a TotalFilePages string that raises PropertyChanged on every set, plus
 * StartLoading and StopLoading commands over its private handlers, and the OfficeFileOpenWidget
 * code-behind, which only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class OfficeFileCtrlViewModel : ViewModelBase
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(OfficeFileCtrlViewModel));

        private string totalFilePages;

        public String TotalFilePages
        {
            get { return totalFilePages; }
            set { totalFilePages = value; OnPropertyChanged("TotalFilePages"); }
        }

        public ICommand StartLoading
        {
            get
            {
                // Each read builds a new RelayCommand, so a binding gets a fresh command object
                // every time it reads the property.
                return new RelayCommand(this.OnStartLoadingCommand);
            }
        }
        private void OnStartLoadingCommand(Object sender)
        {

        }
        public ICommand StopLoading
        {
            get
            {
                return new RelayCommand(this.OnStopLoadingCommand);
            }
        }
        private void OnStopLoadingCommand(Object sender)
        {

        }
    }

    public partial class OfficeFileOpenWidget : UserControl
    {
        public OfficeFileOpenWidget()
        {
            InitializeComponent();
        }
    }
}
