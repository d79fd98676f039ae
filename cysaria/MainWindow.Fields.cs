/*
 * Holds the state that the partial MainWindow class shares across its parts: manager objects,
 * overlay layers, dialogs and helper fields. QUATELORCanvas, History and LassoSelector are read
 * through MenuMan on every access, and SelectedItem is read through ToolMan. Those managers must
 * therefore be assigned before any of these properties is read. LoggedIn is not stored; it is
 * computed from FlowMan each time. Every other member simply holds whatever is assigned to it.
 */
using CefSharp.Wpf;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.EventManager;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.Utils;
using TELVAREN.VideoDev;
using TELVAREN.Web.Flow;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using log4net;
using log4net.Appender;
using Newtonsoft.Json;
using QRCoder;
using SocketIOClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public partial class MainWindow : Window, IDisposable
    {
        #region members

        /// <summary>
        /// Evaluated on each access, so it returns whatever canvas MenuMan holds at that moment. It
        /// throws NullReferenceException if MenuMan is still null.
        /// </summary>
        public INCanvas QUATELORCanvas
        {
            get
            {
                return MenuMan.QUATELORCanvas;
            }
        }


        /// <summary>
        /// Backs QUATELORCanvas, History and LassoSelector. It is the only manager kept private;
        /// the other three are public fields.
        /// </summary>
        private TELVAREN.QUATELOR.ScratchPad.EventManager.MenuManager MenuMan;
        public TELVAREN.QUATELOR.ScratchPad.EventManager.ToolbarManager ToolMan;
        public TELVAREN.QUATELOR.ScratchPad.EventManager.FlowManager FlowMan;
        public TELVAREN.QUATELOR.ScratchPad.EventManager.LiveBroadcastManager LiveBroadcastMgr;

        /// <summary>
        /// Keyed by Panel, so the dictionary holds at most one AbstractHistoryWorker per panel.
        /// Like QUATELORCanvas, it needs MenuMan to be set first.
        /// </summary>
        public IDictionary<Panel, AbstractHistoryWorker> History
        {
            get
            {
                return MenuMan.History;
            }
        }

        public LassoSelectionDecorator LassoSelector
        {
            get
            {
                return MenuMan.LassoSelector;
            }
        }

        public KClassItem CurrentClassItem
        {
            get;
            set;
        }

        /// <summary>
        /// Delegates to ToolMan rather than MenuMan, so reading it before ToolMan is assigned
        /// throws NullReferenceException.
        /// </summary>
        public FrameworkElement SelectedItem
        {
            get
            {
                return ToolMan.SelectedItem;
            }
        }

        /// <summary>
        /// Unlike the delegating properties above, the layer and widget properties from here on are
        /// plain auto-properties. They start null and hold whatever is assigned to them.
        /// </summary>
        public InkLayer InkOverlay
        {
            get;
            set;
        }

        public StampLayer StampOverlay
        {
            get;
            set;
        }

        public TextLayer TextOverlay
        {
            get;
            set;
        }

        public ShapeLayer ShapeOverlay
        {
            get;
            set;
        }

        public ShapeEditLayer ShapeEditOverlay
        {
            get;
            set;
        }

        public ItemMenu FlowMenu
        {
            get;
            set;
        }

        public TransformFrame FlowTransform
        {
            get;
            set;
        }

        public TransformMenu ScaleRotateMenu
        {
            get;
            set;
        }

        public InkRecognitionLayer InkReco
        {
            get;
            set;
        }

        public OnlineMediaSearch UniSearch
        {
           get;
           set;
        }
        public AskEinsChatWindow AskEinsSearch
        {
           get;
           set;
        }
        public CALRAROSearchWindow CALRAROSearchWnd
        {
           get;
           set;
        }
        public TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.TextAndMathRecoToolbox MathEqnToolbox
        {
            get;
            set;
        }

        public KExportFileInput exportFileInput
        {
            get;
            set;
        }

        public KExportPanel exportPanel { get; set; }
        private TELVAREN.WPF.Controls.Dialogs.ChooseUserFolderControls ExportFolderView;

        public BucketHandler FillBucket
        {
            get;
            set;
        }

        public EraseHandler Eraser
        {
            get;
            set;
        }
        #endregion

        #region FIELDS

        private Grid TopGrid;
        private Canvas TopCanvas;

        /// <summary>
        /// True only when FlowMan exists and its FlowId is neither null nor empty. For example,
        /// FlowMan null gives false, and a FlowId of "" also gives false. The private setter has an
        /// empty body, so the value can change only through FlowMan.
        /// </summary>
        public bool LoggedIn { get 
        { 
            return (FlowMan != null && !string.IsNullOrEmpty(FlowMan.FlowId));
        } 
            private set { }
        }
        public bool IsLocalBoard;
        private CommandList EraseCommandBuffer;

        private ImageSearchDropTarget LMSDropTarget;

        private AutoSave AutoSaveMgr;

        private UpdaterDlUtil updaterDlUtil;
        private Point droppedPosition;

        private PageBackgroundElements LastPageBackgroundElement;


        #endregion

        /// <summary>
        /// None of the fields from here down has an initialiser. Reference types stay null and
        /// isPubished stays false until something assigns them, so code reading them must allow for
        /// those defaults.
        /// </summary>
        private OfficeFileControl officeFileControl;

        private ToggleButton userInfoBtn;
        private GoLivePanel goLivePanel;
        private bool isPubished;
        private KExportPdfFile exportPdfPanel;
        private DispatcherTimer mousePointerTimer;
    }
}
