/*
 * Exposes start and stop commands and a bindable status text for a live session view. Each command
 * getter wraps its handler in a RelayCommand, and GoLiveInfo raises PropertyChanged whenever it is
 * assigned.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Input;
using SocketIOClient;

using TELVAREN.Web.Flow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using log4net;

using System.Windows.Threading;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ApiModels;


namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class GoLiveViewModel : ViewModelBase
	{
		protected static readonly ILog log = LogManager.GetLogger(typeof(GoLiveViewModel));
		
        #region Data Members
        private string goLiveInfo;
        #endregion

        #region Constructors
        public GoLiveViewModel()
        {

        }
        #endregion
        #region Public Properties and Commands
         /// <summary>
         /// A new RelayCommand is created on every read of the property, so each binding holds its
         /// own instance that calls the same handler.
         /// </summary>
         public ICommand StartGoLive
                {
                    get { return new RelayCommand(OnStartGoLiveCommand); }
                }

                public ICommand StopGoLive
                {
                    get { return new RelayCommand(OnStopGoLiveCommand); }
                }

                private void OnStartGoLiveCommand(object sender)
                {

                }

                private void OnStopGoLiveCommand(object sender)
                {

                }
        #endregion
        /// <summary>
        /// Raises a change notification on every assignment, even when the value is the same, so
        /// bound text refreshes each time.
        /// </summary>
        public string GoLiveInfo
                {
                    get { return goLiveInfo; }

                    set
                    {
                        goLiveInfo = value;
                        OnPropertyChanged("GoLiveInfo");
                    }
                }

        #region Helping Methods
        #endregion
    }
}
