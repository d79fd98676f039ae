/*
 * Hosts a live camera feed inside a closable player frame and lets the user pan, zoom, snapshot
 * and switch sources. The constructor enumerates capture devices, drops any whose name is on a
 * blacklist, and fills SourceBox. Choosing a device, or toggling HD, goes through Connect, which
 * re-initialises VideoElement, restores the brightness slider from the device's range and probes
 * the capture formats to set the aspect ratio. The zoom slider scales VideoElement and sizes
 * PosRect inside the minimap. Dragging the video or the minimap pans it, and both paths keep the
 * video offset and PosRect in step. The pointer flags IsDown, IsDownOnMiniMap and IsDownOnSlider
 * are shared by these handlers, and clearing either of the last two schedules a delayed hide of
 * the minimap.
 */
using TELVAREN.VideoDev;
using TELVAREN.VideoDev.Enums;
using TELVAREN.VideoDev.WPF;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Player.PlaceHolder;
using TELVAREN.WPF.Controls.ViewModels;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WPFMediaKit.DirectShow.Interop;

namespace TELVAREN.WPF.Controls.Player
{ 
    public partial class EyeSIGHTInterface : ClosableVideo, IHasInternalControls
    {
        /// <summary>
        /// Shared logger for debug traces from device enumeration, connection failures and snapshot
        /// failures.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(EyeSIGHTInterface));

        /// <summary>
        /// Raised by CopyBtn_Click with the captured frame wrapped in DropLayerEventArgs.
        /// </summary>
        public event DropLayer.DropLayerEventHandler ImageDropped;
        /// <summary>
        /// Raised by Frame_PipClicked after the video margin and zoom have been adjusted; the bool
        /// is the new PiP checked state.
        /// </summary>
        public event EventHandler<bool> OnPipModeEvt;

        private delegate void EmptyAction();

        /// <summary>
        /// Setting this to false calls HideMinimap, which collapses the minimap seven seconds later
        /// unless a press has started again. Setting it to true does not show the minimap.
        /// </summary>
        public bool IsDownOnMiniMap
        {
            get { return _isDownOnMiniMap; }
            set
            {
                _isDownOnMiniMap = value;

                if (!_isDownOnMiniMap)
                {
                    HideMinimap();
                }
            }
        }
        private bool _isDownOnMiniMap = false;

        /// <summary>
        /// Works like IsDownOnMiniMap and shares the same delayed hide. While either flag is true,
        /// a pending hide does nothing.
        /// </summary>
        public bool IsDownOnSlider
        {
            get { return _isDownOnSlider; }
            set
            {
                _isDownOnSlider = value;

                if (!_isDownOnSlider)
                {
                    HideMinimap();
                }
            }
        }
        private bool _isDownOnSlider = false;
        
        /// <summary>
        /// The setter removes the old handlers, then hooks MouseDown on VideoHolder and
        /// MouseMove/MouseUp on the new parent. Movement and release anywhere over that parent then
        /// reach the pan handlers, not just over the video. The old handlers are removed first so a
        /// second assignment does not leave two subscriptions.
        /// </summary>
        public FrameworkElement HookParent
        {
            get { return _HookParent; }
            set
            {
                if (HookParent != null)
                {
                    VideoHolder.MouseDown -= VideoHolder_MouseDown;
                    HookParent.MouseMove -= VideoHolder_MouseMove;
                    HookParent.MouseUp -= VideoHolder_MouseUp;
                }
                _HookParent = value;
                VideoHolder.MouseDown += VideoHolder_MouseDown;
                HookParent.MouseMove += VideoHolder_MouseMove;
                HookParent.MouseUp += VideoHolder_MouseUp;
            }
        }

        private FrameworkElement _HookParent;
        /// <summary>
        /// True from a mouse down on VideoHolder until a mouse up; while set, MouseMove pans the
        /// video instead of the minimap.
        /// </summary>
        private bool IsDown;
        /// <summary>
        /// Last pointer position in VideoHolder coordinates. HandleMove overwrites it on every
        /// move, so each pan delta is measured from the previous move, not from the press.
        /// </summary>
        private Point DownPos;
        
        /// <summary>
        /// Result of VideoElement.Init in Connect. While it is null, BrightnessSlider changes are
        /// not sent to any device.
        /// </summary>
        VideoDevice CurrentDevice;
        List<string> BlackListedDevices;
        /// <summary>
        /// Origin of this control under its render transform, captured when a scale-thumb drag
        /// starts and passed to every scale step of that drag.
        /// </summary>
        private Point ItemPosition;
        private Point StartOffset;

        /// <summary>
        /// Set by ZoomSlider_ValueChanged when the zoom factor exceeds the threshold. CopyBtn_Click
        /// uses it to choose between the raw frame and a render of the zoomed element.
        /// </summary>
        private bool isZoomed = false;

        EyeSIGHTViewModel eyeSightViewModel;
        /// <summary>
        /// Zoom slider value saved by ResetZoom and written back in Frame_PipClicked.
        /// </summary>
        private double zoomValue;
        /// <summary>
        /// Last minimap point requested by HandleMiniMapMove, before centring and clamping, so the
        /// same pan can be replayed after a PiP toggle.
        /// </summary>
        private Point posRectTarget;
        private bool isZoomChanged;
        /// <summary>
        /// Marks a touch that began on SourceBox while its drop-down was closed; SourceBox_TouchUp
        /// consumes it.
        /// </summary>
        private bool IsSourceBoxDown;

        public EyeSIGHTInterface() : base("")
        {
            // The view model is assigned as DataContext before InitializeComponent, so the
            // elements built from XAML inherit it. Its HD event is routed to EnableHD.
            eyeSightViewModel = new EyeSIGHTViewModel();
            eyeSightViewModel.HdEnabledEvt += EyeSightViewModel_HdEnabledEvt;
            this.DataContext = eyeSightViewModel;

            InitializeComponent();
            BlackListedDevices = new List<string>();
            BlackListedDevices.Add("Solvenex 3-D Visual Touch");
            BlackListedDevices.Add("UScreenCapture");
            BlackListedDevices.Add("screen-capture-recorder");
            // A WPF element can have only one parent, so VideoHolder must leave VideoGrid before
            // it can be added to the frame's player content.
            VideoGrid.Children.Remove(VideoHolder);
            Frame.PlayerContent.Children.Add(VideoHolder);
            MiniMap.MouseDown += MiniMap_MouseDown;
            MiniMap.TouchDown += MiniMap_TouchDown;
            MiniMap.TouchUp += MiniMap_TouchUp;

            DeviceExplorer de = new DeviceExplorer();

            VideoDevice selectedDevice = null;

            Frame.Closed += Frame_Closed;
            Frame.PipEvt += Frame_PipClicked;
            Frame.ShowPip = true;


            // Each device is added inside its own try block, so one device that throws (for
            // example from GetNativeDevice) is logged and skipped without ending the scan. The
            // index i given to EyeSIGHTDevice is the position in the full enumerated array, so
            // blacklisted or null entries leave gaps in those indices.
            SourceBox.Items.Clear();
            VideoDevice[] LastDevices = de.EnumerateAllDevices();
            for (int i = 0; i < LastDevices.Length; i++)
            {
                try
                {
                    if (LastDevices[i] != null && LastDevices[i].Name != null && !BlackListedDevices.Contains(LastDevices[i].Name))
                        SourceBox.Items.Add(new EyeSIGHTDevice(i, LastDevices[i], LastDevices[i].GetNativeDevice() as DsDevice));
                }
                catch (Exception e)
                {
                    log.Debug("Error while searching for Devices for the scan:");
                    log.Debug(e.Message);
                    log.Debug(e.StackTrace);
                }
            }

            if (SourceBox.Items.Count > 0) // camera is connected
            {
                // The first listed device becomes the selection, and its VideoDevice is read back
                // from the selected EyeSIGHTDevice.
                SourceBox.SelectedIndex = 0;
		        selectedDevice = (SourceBox.SelectedValue as EyeSIGHTDevice).Dev;
                if (SourceBox.Items.Count > 1) // no extra camera - source box hidden unless changes are made to HardWareManager
                    SourceBox.Visibility = Visibility.Visible;
            }
             
            else // camera is not connected
            {
                if (selectedDevice == null)
                {
                    // An empty device list ends here with a warning built from localised strings.
                    MessageBox.Show(LangSource.Get("EyeSIGHTCouldNotConnect"), LangSource.Get("EyeSIGHTCouldNotConnectCap"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    Connect(selectedDevice.Name, selectedDevice.Path, eyeSightViewModel.IsHDState);
                }
            }

            // Both sliders set IsDownOnSlider on mouse down. The zoom slider also clears it on
            // mouse up, and clearing it schedules the minimap hide.
            BrightnessSlider.MouseDown += Slider_MouseDown;
            ZoomSlider.MouseDown += Slider_MouseDown;
            ZoomSlider.MouseUp += Slider_MouseUp;
        }

        // Handler for changes in the ViewModel
        private void EyeSightViewModel_HdEnabledEvt(object sender, bool enable)
        {
            // Invoke runs EnableHD synchronously on this control's dispatcher, which it needs
            // because it updates HdOnOff and reconnects the camera.
            this.Dispatcher.Invoke(() =>
            {
                EnableHD(enable);
            });
        }

        /// <summary>
        /// Looks up the DirectShow video input device whose name and path both match, and opens it
        /// as a source filter in a new filter graph. It then walks the media types on its capture
        /// pin and keeps the width and height of the widest one. The view model's aspect ratio
        /// becomes 4:3 when width*3 equals height*4, otherwise Custom. An empty name or no match
        /// returns early, and any exception is written to the console, both leaving the aspect
        /// ratio unchanged.
        /// </summary>
        private void FindAndSetMaxResAspectRatio(string deviceName, string devicePath)
        {
            // Get device
            try
            {
                DsDevice camDevice = null;

                if (string.IsNullOrEmpty(deviceName))
                {
                    Console.WriteLine("FindAndSetMaxResAspectRatio deviceName empty return");
                    return;
                }
                DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                if (devices != null)
                {
                    foreach (DsDevice device in devices)
                    {
                        if (device.Name.Equals(deviceName) && device.DevicePath.Equals(devicePath))
                        {
                            camDevice = device;
                            break;
                        }
                    }
                }

                if (camDevice == null)
                {
                    Console.WriteLine("FindAndSetMaxResAspectRatio DsDevice null return");
                    return;
                }
                else
                {
                    // Look through formats
                    long maxBitsPerSec = 0;
                    long maxResolutionSize = 0;
                    long maxWidth = 0;
                    long maxHeight = 0;

                    IBaseFilter sourceFilter = null;
                    // The filter graph exists only to create the source filter from the device
                    // moniker, so the capture pin's formats can be read.
                    var hr = ((IFilterGraph2)new FilterGraph()).AddSourceFilterForMoniker(camDevice.Mon, null, camDevice.Name, out sourceFilter);
                    var pRaw = DsFindPin.ByCategory(sourceFilter, PinCategory.Capture, 0);

                    VideoInfoHeader v = new VideoInfoHeader();

                    // Enumerate the capabilities
                    IEnumMediaTypes enumTypes;

                    // Media types are fetched one at a time into a one-element array, and the loop
                    // runs for as long as that slot holds a type.
                    pRaw.EnumMediaTypes(out enumTypes);

                    AMMediaType[] mediaTypes = new AMMediaType[1];
                    IntPtr fetched = IntPtr.Zero;
                    enumTypes.Next(1, mediaTypes, fetched);
                    while (mediaTypes[0] != null)
                    {
                        // The format block is copied into v as a VideoInfoHeader. Entries with a
                        // zero header size or bit count are ignored.
                        Marshal.PtrToStructure(mediaTypes[0].formatPtr, v);
                        if (v.BmiHeader.Size != 0 && v.BmiHeader.BitCount != 0)
                        {
                            if (v.BmiHeader.BitCount > maxBitsPerSec)
                                maxBitsPerSec = v.BmiHeader.BitCount;
                            // The >= test means a later format with the same width replaces the
                            // stored height.
                            if (v.BmiHeader.Width >= maxWidth)
                            {
                                maxWidth = v.BmiHeader.Width;
                                maxHeight = v.BmiHeader.Height;
                            }
                        }
                        enumTypes.Next(1, mediaTypes, fetched);
                    }

                    // Example: 1280x960 gives 3840 == 3840, so 4:3; 1920x1080 gives 5760 vs 4320,
                    // so Custom.
                    eAspectRatio aspRatio = maxWidth * 3 == maxHeight * 4 ? eAspectRatio._4_3 : eAspectRatio.Custom;
                    eyeSightViewModel.ChangeAspectRatio(aspRatio);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Caught Exception:" + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Forwards the PiP state to the view model and shifts VideoElement's top margin for the
        /// mode. Entering PiP also saves and zeroes the zoom. After OnPipModeEvt is raised, if any
        /// zoom change has happened, the saved zoomValue is written back to the slider and the last
        /// minimap target is replayed.
        /// </summary>
        private void Frame_PipClicked(object sender, bool pipChecked)
        {
            Console.WriteLine("Frame_PipClicked In:" + pipChecked.ToString());

            eyeSightViewModel.HandlePipEvent(pipChecked);
            
            if (pipChecked == true)
            {
                VideoElement.Margin = new Thickness(0.0f, -20.5f, 0.0f, 0.0f);
                ResetZoom();
            }
            else
            {
                VideoElement.Margin = new Thickness(0.0f, -41.0f, 0.0f, 0.0f);
            }

            OnPipModeEvt?.Invoke(this, pipChecked);

            if(isZoomChanged)
            {
                ZoomSlider.Value = zoomValue;
                HandleMiniMapMove(posRectTarget);
            }
        }
        
        /// <summary>
        /// Passing true shows the diagonal scale thumb and attaches its drag handlers. Passing
        /// false only collapses the thumb and leaves any attached handlers in place.
        /// </summary>
        public void SetScaleThumb(bool isILFS)
        {
            if (isILFS)
            {
                ScaleThumb.Icon = ThumbIcon.ScaleDiagonal;

                ScaleThumb.Visibility = Visibility.Visible;
                ScaleThumb.DragStarted += ScaleThumb_DragStarted;
                ScaleThumb.DragDelta += ScaleThumb_DragDelta;
            }
            else
            {
                ScaleThumb.Visibility = Visibility.Collapsed;
            }
        }
        private void ScaleThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            ItemPosition = this.RenderTransform.Transform(new Point(0.0, 0.0));
        }

        /// <summary>
        /// Grows or shrinks the control by the horizontal drag while keeping its on-screen aspect
        /// ratio, with a minimum width of 600. The scale factors are relative to the current
        /// transformed size. Example: at 800x600 (ratio 1.333), a +100 drag gives 900x675 and
        /// scales of 1.125. A -300 drag gives width 500, clamped to 600, and height 375, clamped to
        /// 450, so both scales are 0.75.
        /// </summary>
        private void ScaleThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            const double MIN_SIZE = 600;
            NRect origRect = new NRect(0.0, 0.0, this.ActualWidth, this.ActualHeight);
            origRect = NRect.ToNRect(this.RenderTransform.TransformBounds(new Rect(origRect.X, origRect.Y, origRect.Width, origRect.Height)));

            double Ratio = origRect.Width / origRect.Height;

            double newWidth = origRect.Width + e.HorizontalChange;
            double newHeight = newWidth / Ratio;

            if (newWidth <= MIN_SIZE) newWidth = MIN_SIZE;
            if (newHeight <= MIN_SIZE / Ratio) newHeight = MIN_SIZE / Ratio;

            double ScaleXValue = newWidth / origRect.Width;
            double ScaleYValue = newHeight / origRect.Height;

            TransformHelper.Transform(this, 0.0, 0.0, 0.0, ScaleXValue, ScaleYValue, ItemPosition);
        }


        public void ResetToDefaultSizeAndPosition()
        {
            // An identity matrix drops every move, scale and rotation applied to the control.
            this.RenderTransform = new MatrixTransform(new Matrix());
        }

        private void MiniMap_TouchUp(object sender, TouchEventArgs e)
        {
            // Ends both the minimap and the video drag; clearing the minimap flag schedules the
            // hide.
            IsDownOnMiniMap = false;
            IsDown = false;
            e.Handled = true;
        }

        private void CopyBtn_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            CopyBtn.UnPress();
        }

        private void PlayPauseBtn_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            CopyBtn.UnPress();
        }
        
        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDownOnSlider = true;
            e.Handled = true;
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDownOnSlider = false;
            e.Handled = true;
        }
        
        /// <summary>
        /// A touch on the minimap starts a minimap drag and jumps the view to the touched point at
        /// once.
        /// </summary>
        private void MiniMap_TouchDown(object sender, TouchEventArgs e)
        {
            IsDownOnMiniMap = true;
            HandleMiniMapMove(e.GetTouchPoint(MiniMap).Position);
            e.Handled = true;
        }

        private void MiniMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDownOnMiniMap = true;
            HandleMiniMapMove(e.GetPosition(MiniMap));
            e.Handled = true;
        }

        /// <summary>
        /// Centres PosRect on the target and clamps it inside MiniMapGrid, then maps its offset
        /// proportionally onto the scaled video bounds. The difference from the current offset
        /// myBounds.X/Y is passed to the helper to pan VideoElement. Example: with a 200x150 grid
        /// at zoom 2, PosRect is 100x75. A target of (180,20) becomes (130,-17.5), which clamps to
        /// (100,0). With a scaled bounds width of 1600, newpos.X is -100*1600/200 = -800.
        /// </summary>
        private void HandleMiniMapMove(Point targetpos)
        {
            posRectTarget = targetpos;
            targetpos = new Point(targetpos.X - PosRect.Width / 2, targetpos.Y - PosRect.Height / 2);

            if (targetpos.X < 0)
                targetpos.X = 0;
            if (targetpos.Y < 0)
                targetpos.Y = 0;

            if (targetpos.X + PosRect.Width > MiniMapGrid.Width)
                targetpos.X = MiniMapGrid.Width - PosRect.Width;
            if (targetpos.Y + PosRect.Height > MiniMapGrid.Height)
                targetpos.Y = MiniMapGrid.Height - PosRect.Height;

            Rect myBounds = VideoElement.RenderTransform.TransformBounds(new Rect(0, 0, VideoElement.Width - 15, VideoElement.Height-15));

            Point newpos = new Point(0f, 0f);
            newpos.X = -targetpos.X * myBounds.Width / MiniMapGrid.Width;
            newpos.Y = -targetpos.Y * myBounds.Height / MiniMapGrid.Height;

            TransformHelper.Transform(PosRect, targetpos.X, targetpos.Y, 0, 1, 1, true);
            TransformHelper.Transform(VideoElement, newpos.X - myBounds.X, newpos.Y - myBounds.Y);
        }

        /// <summary>
        /// Saves the current zoom for Frame_PipClicked, then sets the slider to 0, which
        /// ZoomSlider_ValueChanged maps to a zoom factor of 1.
        /// </summary>
        private void ResetZoom()
        {
            zoomValue = ZoomSlider.Value;
            ZoomSlider.Value = 0;
        }

        /// <summary>
        /// Releasing over the hook parent ends both drags, and clearing the minimap flag schedules
        /// the hide.
        /// </summary>
        private void VideoHolder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDown = false;
            IsDownOnMiniMap = false;
        }

        private void VideoHolder_MouseMove(object sender, MouseEventArgs e)
        {
            // A video drag takes precedence over a minimap drag when both flags are set.
            if (IsDown == true)
            {
                Point pos = e.GetPosition(VideoHolder);
                HandleMove(pos);
            }
            else if(IsDownOnMiniMap)
            {
                HandleMiniMapMove(e.GetPosition(MiniMap));
            }
        }

        /// <summary>
        /// Pans VideoElement by the pointer delta while keeping the scaled bounds from exposing
        /// empty space. The video is then mirrored into PosRect by scaling its negative offset into
        /// minimap coordinates. Example: with the bounds at X=-50 and a dx of +80, -50+80 = 30 &gt;
        /// 0, so dx becomes 50 and the left edge stops at 0.
        /// </summary>
        private void HandleMove(Point pos)
        {
            double dx = pos.X - DownPos.X;
            double dy = pos.Y - DownPos.Y;
            Rect myBounds = VideoElement.RenderTransform.TransformBounds(new Rect(0, 0, VideoElement.Width - 15, VideoElement.Height - 15));

            if(myBounds.X + dx > 0)
            {
                dx = -myBounds.X; 
            }
            
            if (myBounds.Y + dy > 0 )
            {
                dy = -myBounds.Y;
            }
                        
            // These two checks cap the pan on the far side when the offset magnitude would exceed
            // the overhang, which is the scaled size minus the element size.
            if (Math.Abs(myBounds.X + dx) > myBounds.Width - VideoElement.Width)
            {
                dx = Math.Abs(myBounds.X + (myBounds.Width - VideoElement.Width));
            }

            if (Math.Abs(myBounds.Y + dy) > myBounds.Height - VideoElement.Height)
            {
                dy = Math.Abs(myBounds.Y + (myBounds.Height - VideoElement.Height));
            }

            // When the rounded scaled width equals the unzoomed width less 15, the view is not
            // zoomed, so the move is cancelled entirely.
            if (Math.Round(myBounds.Width) == VideoElement.Width - 15)
            {
                dx = 0;
                dy = 0;
            }

            TransformHelper.Transform(VideoElement, dx, dy);
                       
            Point newpos = VideoElement.RenderTransform.Transform(new Point(0.0, 0.0));
            TransformHelper.Transform(PosRect, -newpos.X / myBounds.Width * MiniMapGrid.Width, -newpos.Y / myBounds.Height * MiniMapGrid.Height, 0, 1, 1, true);

            // Storing the new position makes the next move incremental.
            DownPos = pos;
        }

        private void VideoHolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starting a video drag cancels any minimap drag, which also schedules the minimap
            // hide.
            IsDownOnMiniMap = false;
            IsDown = true;
            e.Handled = true;
            DownPos = e.GetPosition(VideoHolder);
        }

        private void Frame_Closed(object sender, EventArgs e)
        {
            Close();
        }

		public override void Release()
		{
			Frame.Release();
		}

		/// <summary>
		/// Re-initialises VideoElement for the given device and HD flag, starts playback and shares
		/// its image source with the minimap thumbnail. The brightness slider is then set from the
		/// device's current value as a percentage of its range. A value sitting at either end of
		/// the range is moved to the midpoint first. Example: with min 0 and max 255, a value of 64
		/// gives about 25.1, while 255 becomes 127.5, giving 50. A failure in the brightness step
		/// only hides the brightness controls.
		/// </summary>
		private void Connect(string deviceName, string devicePath, bool hdOn)
        {
            try
            {
                // Ensure uninit complete before reinit
                // Without disconnect UI has crash on device reconnect
                VideoElement.UnInit();
                System.Threading.Thread.Sleep(1000);
                CurrentDevice = VideoElement.Init(deviceName, devicePath, hdOn);
                VideoElement.Play();

                VideoThumb.Source = VideoElement.ImageSource;
                try
                {
                    if (CurrentDevice != null)
                    {
                        double value = VideoElement.Brightness;
                        double minvalue = VideoElement.MinBrightness;
                        double maxvalue = VideoElement.MaxBrightness;

                        if (value == minvalue || value == maxvalue)
                            value = (maxvalue + minvalue) / 2;

                        BrightnessSlider.Value = ((value - minvalue) / (maxvalue - minvalue))*100;
                        BrightnessBlock.Visibility = Visibility.Visible;
                        BrightnessSlider.Visibility = Visibility.Visible;

                        FindAndSetMaxResAspectRatio(deviceName, devicePath);
                    }
                }
                catch
                {
                    BrightnessBlock.Visibility = Visibility.Collapsed;
                    BrightnessSlider.Visibility = Visibility.Collapsed;
                }
            }
            catch(Exception ex)
            {
                // A connection failure shows a warning on the application dispatcher and closes
                // the control once OK is chosen.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (MessageBox.Show("Could not connect Camera", "Camera connect error!", MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK)
                    {
                        Frame_Closed(this, null);
                    }
                }));
                log.Debug(ex.Message.ToString());
                log.Debug(ex.StackTrace.ToString());
            }
        }
        
        public void Play()
        {
            // Unchecked is the playing state in PlayPauseBtn_Click. Setting IsChecked here does
            // not itself call HandlePlay.
            PlayPauseBtn.IsChecked = false;
        }
        
        public override void OnDeleted()
        {
            // Stops the camera, then Dispose removes the pointer handlers from VideoHolder and
            // HookParent.
            VideoElement.UnInit();
            Dispose();
        }
      
        /// <summary>
        /// Switching sources reconnects using the view model's current HD state.
        /// </summary>
        private void SourceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SourceBox.SelectedItem is EyeSIGHTDevice)
            {
                VideoDevice selectedDevice = (SourceBox.SelectedItem as EyeSIGHTDevice).Dev;
                Connect(selectedDevice.Name, selectedDevice.Path, eyeSightViewModel.IsHDState);
            }
        }

        private void CloseBtn_TouchDown(object sender, TouchEventArgs e)
        {
            Close();
            e.Handled = true;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// The path argument is ignored, and every placeholder is an EyeSIGHTPlaceHolder.
        /// </summary>
        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new EyeSIGHTPlaceHolder();
        }

        private void HandlePlay()
        {
            PlayPauseBtn.Content = Resources["PauseImg"];
            VideoElement.Play();
        }

        private void HandlePause()
        {
            PlayPauseBtn.Content = Resources["PlayImg"];
            VideoElement.Pause();
        }

        /// <summary>
        /// Does nothing if the video is already paused. Otherwise VideoElement.Pause runs on a
        /// BackgroundWorker thread, and the UI thread blocks for 300 ms before the optional visual
        /// update. That update presses the button and calls HandlePause, which pauses again on the
        /// UI thread.
        /// </summary>
        public void Pause(bool visually)
        {
            if (!VideoElement.IsPaused)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    VideoElement.Pause();
                };
                bw.RunWorkerAsync();

                System.Threading.Thread.Sleep(300);

                if (visually)
                {
                    PlayPauseBtn.Press();
                    HandlePause();
                }
            }
        }

        /// <summary>
        /// A checked button means paused. Handled is set only when e is present, so the handler can
        /// also be called with null.
        /// </summary>
        private void PlayPauseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PlayPauseBtn.IsChecked.Value)
            {
                HandlePause();
            }
            else
            {
                HandlePlay();
            }

            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// When not zoomed, the raw frame is used; when zoomed, VideoElement is rendered to a
        /// bitmap so the snapshot shows the zoomed view. A flipped video is rotated 180 degrees,
        /// the image is centred for the screen size, and ImageDropped is raised. Failures show a
        /// message and are logged. Afterwards playback resumes if the play/pause button is
        /// unchecked.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BitmapSource bitmapSource = null;
                if (isZoomed == false)
                {
                    bitmapSource = VideoElement.Image;
                }
                else
                {
                    bitmapSource = UIConverter.ConvertToBitmapSource(VideoElement);
                }

                NRectImage image = new NRectImage(bitmapSource);

                if (VideoElement.IsFlipped)
                {
                    TransformHelper.Transform(image, 0, 0, 180, 1);
                }

                TransformHelper.TransformToCenter(image, new System.Windows.Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));

                if (ImageDropped != null)
                    ImageDropped(this, new DropLayerEventArgs(image));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to capture image from camera", "Camera capture error!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }

            if(!PlayPauseBtn.IsChecked.Value)
                VideoElement.Play();

            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Maps the slider value to a zoom factor of 1 + value*0.02, so 50 gives 2.0 and 1 gives
        /// 1.02, which is still at the threshold and keeps the minimap hidden. Above the threshold,
        /// PosRect is sized as MiniMapGrid divided by the zoom and placed from the current video
        /// offset. VideoElement is scaled by newZoom/oldZoom, so successive changes compound to the
        /// absolute zoom: 0 to 50 scales by 2, then 50 to 25 scales by 1.5/2 = 0.75.
        /// </summary>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            isZoomChanged = true;

            double zoomThreshhold = 1.02;

            double newZoom = 1 + e.NewValue * 0.02;
            double oldZoom = 1 + e.OldValue * 0.02;
           
            if (newZoom <= zoomThreshhold)
            {
                MiniMap.Visibility = Visibility.Collapsed;
                isZoomed = false;
            }
            else
            {
                isZoomed = true;
                MiniMap.Visibility = Visibility.Visible;

                PosRect.Width = MiniMapGrid.Width / newZoom;
                PosRect.Height = MiniMapGrid.Height / newZoom;

                Rect myBounds = VideoElement.RenderTransform.TransformBounds(new Rect(0.0, 0.0, VideoElement.Width, VideoElement.Height));

                TransformHelper.Transform(PosRect, -myBounds.X / myBounds.Width * MiniMapGrid.Width, -myBounds.Y / myBounds.Height * MiniMapGrid.Height, 0, 1, 1, true);
            }
            if (VideoElement != null)
            {
                if (oldZoom != 0)
                {
                    TransformHelper.Transform(VideoElement, 0, 0, 0, newZoom / oldZoom, newZoom / oldZoom);

                    // After scaling, these offsets pull an edge back when it has moved inside the
                    // viewport or past the overhang. At zoom 1, the whole offset is removed.
                    double xtrans = 0;
                    double ytrans = 0;

                    Rect myBounds = VideoElement.RenderTransform.TransformBounds(new Rect(0.0, 0.0, VideoElement.Width-15, VideoElement.Height-15));

                    if (Math.Abs(myBounds.X) > myBounds.Width - VideoElement.Width)
                    {
                        xtrans = myBounds.X + (myBounds.Width - VideoElement.Width-15);
                    }

                    if (Math.Abs(myBounds.Y) > myBounds.Height - VideoElement.Height)
                    {
                        ytrans = myBounds.Y + (myBounds.Height - VideoElement.Height-15);
                    }

                    if (myBounds.X > 0)
                    {
                        xtrans = myBounds.X;
                    }

                    if (myBounds.Y > 0)
                    {
                        ytrans = myBounds.Y;
                    }

                    if (newZoom == 1)
                    {
                        xtrans = myBounds.X;
                        ytrans = myBounds.Y;
                    }                    

                    TransformHelper.Transform(VideoElement, -xtrans , -ytrans);
                }
            }
        }

        private void ZoomSlider_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Maps the slider percentage onto both the brightness and the contrast range of the
        /// current device. Example: with a range of -64..64, a value of 75 gives -64 + 128*0.75 =
        /// 32. The int cast truncates toward zero. Any failure shows a localised warning.
        /// </summary>
        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (CurrentDevice != null)
                {
                    int currMinValue = CurrentDevice.GetPropertyValue(PropertyValue.Brightness, PropertyType.Min);
                    int currMaxValue = CurrentDevice.GetPropertyValue(PropertyValue.Brightness, PropertyType.Max);
                    CurrentDevice.SetPropertyValue(PropertyValue.Brightness, (int)(currMinValue + ((currMaxValue - currMinValue) * e.NewValue / 100)));

                    currMinValue = CurrentDevice.GetPropertyValue(PropertyValue.Contrast, PropertyType.Min);
                    currMaxValue = CurrentDevice.GetPropertyValue(PropertyValue.Contrast, PropertyType.Max);
                    CurrentDevice.SetPropertyValue(PropertyValue.Contrast, (int)(currMinValue + ((currMaxValue - currMinValue) * e.NewValue / 100)));
                }
            }
            catch (Exception)
            {
                MessageBox.Show(LangSource.Get("CouldNotChangeBrightness"), LangSource.Get("CouldNotChangeBrightnessCap"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Removes the same three handlers that the HookParent setter attaches.
        /// </summary>
        public void Dispose()
        {
            VideoHolder.MouseDown -= VideoHolder_MouseDown;
            HookParent.MouseMove -= VideoHolder_MouseMove;
            HookParent.MouseUp -= VideoHolder_MouseUp;
        }

        /// <summary>
        /// Only a touch that began while the drop-down was closed has its touch-up marked handled.
        /// The flag is reset either way.
        /// </summary>
        private void SourceBox_TouchUp(object sender, TouchEventArgs e)
        {
            if(IsSourceBoxDown)
                e.Handled = true;

            IsSourceBoxDown = false;


        }

        private void SourceBox_TouchDown(object sender, TouchEventArgs e)
        {
            if (!SourceBox.IsDropDownOpen)
            {
                IsSourceBoxDown = true;
            }
        }

        private void HdOnOff_TouchUp(object sender, TouchEventArgs e)
        {
            // A null IsChecked is treated as off. The click handler below does the same.
            this.EnableHD(HdOnOff.IsChecked.GetValueOrDefault());
        }

        private void HdOnOff_Click(object sender, RoutedEventArgs e)
        {
            this.EnableHD(HdOnOff.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Switches the button image and reconnects the selected device with the requested HD flag.
        /// Nothing is reconnected when no EyeSIGHTDevice is selected.
        /// </summary>
        private void EnableHD(bool enabled)
        {
            HdOnOff.Content = enabled ? (Image)Resources["HdImg"] : (Image)Resources["SdImg"];
            if (SourceBox.SelectedItem is EyeSIGHTDevice)
            {
                VideoDevice selectedDevice = (SourceBox.SelectedItem as EyeSIGHTDevice).Dev;
                this.Connect(selectedDevice.Name, selectedDevice.Path, enabled);
            }
        }

        /// <summary>
        /// Each call starts its own seven-second timer. Any timer that fires while neither press
        /// flag is set collapses the minimap, with the check and the change run on the UI thread.
        /// </summary>
        private void HideMinimap()
        {
            Task.Delay(7000).ContinueWith(t =>
            {
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        if (this.IsDownOnMiniMap || this.IsDownOnSlider)
                            return;
                        MiniMap.Visibility = Visibility.Collapsed;
                    });
                }
            });
        }
    }
}
