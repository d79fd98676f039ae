/*
 * Tells single clicks from double clicks on one WPF element using a 350 ms System.Timers.Timer. A
 * mouse-up that follows a mouse-down on the target marks one click and starts the timer. A second
 * such mouse-up before the timer fires raises DoubleClick, either directly or through a loading
 * indicator. If the timer fires first, its handler goes back to the element's dispatcher to raise
 * SingleClick, bring the element to the front and select it. Exceptions in the timer and mouse-up
 * paths are logged at debug level and swallowed.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using log4net;
using TELVAREN.LMS.Controls.Abstract;

namespace TELVAREN.LMS.Controls
{
    public class DoubleClickLogic
    {
        #region Fields (6)

        protected static readonly ILog log = LogManager.GetLogger(typeof(DoubleClickLogic));

        /// <summary>
        /// Static, so all instances share it. Each single click gives its element the next value,
        /// which puts the last clicked element above earlier ones: the first click sets 99, the
        /// next 100.
        /// </summary>
        private static int ZIndex = 99;

        #endregion Fields

        public DoubleClickLogic(FrameworkElement target)
        {
            Target = target;
            // System.Timers.Timer raises Elapsed on a pool thread, which is why the handler calls
            // Dispatcher.Invoke before touching the element.
            FalseTimer = new Timer(350);
            FalseTimer.Elapsed += new ElapsedEventHandler(
                (o, e) =>
                {
                    try
                    {
                        if (IsClickedOnce)
                        {
                            // Invoke waits for the UI thread to run the single-click work, and
                            // only then is the pending click cleared.
                            target.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    if (SingleClick != null)
                                    {
                                        SingleClick(this, null);
                                    }

                                    //Set element to top
                                    if (Selectable != null)
                                    {
                                        Panel.SetZIndex(target, ZIndex++);

                                        // A single click only selects, and only when selection is
                                        // enabled; it never clears an existing selection.
                                        if (Selectable.EnableSelect && !Selectable.IsSelected)
                                        {
                                            Selectable.IsSelected = true;
                                        }
                                    }
                                }));


                            IsClickedOnce = false;
                        }

                        // Stopped each time because the timer repeats by default; otherwise it
                        // would keep firing every 350 ms.
                        FalseTimer.Stop();
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.Message);
                        log.Debug(ex.StackTrace);
                    }
                });

            Target.MouseDown += new System.Windows.Input.MouseButtonEventHandler(target_MouseDown);
            Target.MouseUp += new System.Windows.Input.MouseButtonEventHandler(target_MouseUp);
        }

        #region Properties (3)

        public event EventHandler SingleClick;

        public event EventHandler DoubleClick;

        public ISelectable Selectable
        {
            get;
            set;
        }

        public LoadingAnimation LoadingIndicator
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods (3)

        // Private Methods (3) 

        private void target_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Records that the press began on the target, so a mouse-up from a press that started
            // elsewhere is not counted.
            IsDown = true;
        }

        private void target_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (IsDown)
                {
                    if (IsClickedOnce)
                    {
                        // A second click counts as a double-click only when DoubleClick has
                        // subscribers. Otherwise it falls through and is handled as a first click.
                        if (DoubleClick != null)
                        {
                            IsClickedOnce = false;
                            FalseTimer.Stop();
                            // With a loading indicator and no load already running, DoubleClick is
                            // raised from the callback passed to Load, and BlockInput is cleared
                            // afterwards. In every other case DoubleClick is raised directly.
                            if (LoadingIndicator != null && !BlockInput)
                            {
                                BlockInput = true;
                                LoadingIndicator.Load(() =>
                                {
                                    if (DoubleClick != null) { DoubleClick(this, null); }
                                    BlockInput = false;
                                });
                            }
                            else if (DoubleClick != null)
                            {
                                DoubleClick(this, null);
                            }
                            IsDown = false;
                            return;
                        }
                    }

                    // First click: the timer decides later whether it stays a single click.
                    IsClickedOnce = true;
                    FalseTimer.Start();
                }

                IsDown = false;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// True from the moment a double-click is handed to LoadingIndicator.Load until its
        /// callback has raised DoubleClick.
        /// </summary>
        private bool BlockInput;

        private Timer FalseTimer;

        private bool IsDown = false;

        private bool IsClickedOnce = false;

        private FrameworkElement Target = null;

        /// <summary>
        /// Unhooks the mouse handlers and stops the timer. Stopping and disposing the timer are
        /// wrapped in a try block, and failures are only logged.
        /// </summary>
        public void Dispose()
        {
            Target.MouseDown -= new System.Windows.Input.MouseButtonEventHandler(target_MouseDown);
            Target.MouseUp -= new System.Windows.Input.MouseButtonEventHandler(target_MouseUp);

            try
            {
                FalseTimer.Stop();
                FalseTimer.Dispose();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        #endregion Methods
    }
}
