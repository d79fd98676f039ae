/*
 * Holds the assignment page address that an institute view binds to. It starts from
 * UrlUtils.welvitorCloud_URL, and each assignment raises a change notification.
 */
using System;
using System.Windows;
using TELVAREN.Web.Flow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Utils.IO;
using static TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using log4net;
using TELVAREN.Web.Flow.ViewModels;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class InstituteViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(InstituteViewModel));

        #region Data Members
        private string assignmentUrl = UrlUtils.welvitorCloud_URL;
        private KClassItem welvitorClassItem;
        #endregion

        #region Constructors
        public InstituteViewModel()
        {

        }
        #endregion
        #region Public Properties and Commands
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        #endregion
        /// <summary>
        /// Setting this raises PropertyChanged so a bound browser control reloads with the new
        /// address.
        /// </summary>
        public string AssignmentUrl
        {
            get { return assignmentUrl; }

            set
            {
                assignmentUrl = value;
                OnPropertyChanged("AssignmentUrl");
            }
        }
    }
}
