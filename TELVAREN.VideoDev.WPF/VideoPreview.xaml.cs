/*
 * Shows a live camera feed: Init opens the matching device, sizes a Bgr32 bitmap to the video and
 * starts a background worker. The worker polls for new frames, copies each frame's BGR bytes under
 * a lock and passes them to DrawFrame, which fills the bitmap on the UI thread. The control starts
 * paused, so frames appear only after Play is called. UnInit ends the loop and releases the video
 * source. The brightness properties read and write the device that the last Init call looked up.
 */
namespace TELVAREN.VideoDev.WPF
{
    using TELVAREN.VideoDev.Enums;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for VideoPreview.xaml
    /// </summary>
    public partial class VideoPreview : UserControl
    {
        #region 내부변수

        /// <summary>
        /// 이미지
        /// </summary>
        private WriteableBitmap FrameBitmapWriter;

        /// <summary>
        /// 렌더링여부
        /// </summary>
        private Boolean IsRendering;

        /// <summary>
        /// 비디오 객체
        /// </summary>
        private UvcVideoSource CurrentVideo;

        /// <summary>
        /// Static, so one lock is shared by every VideoPreview instance. It keeps Init from
        /// disposing CurrentVideo while a worker is copying a frame from it.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 백그라운드로 비디오를 실행하는 스레드
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// 현재장치
        /// </summary>
        private VideoDevice CurrentDevice;

        private Boolean _IsFlipped;

        /// <summary>
        /// Holds a clone of the bitmap taken after each drawn frame, so it does not change when
        /// later frames are written into FrameBitmapWriter.
        /// </summary>
        private BitmapSource _Image;

        /// <summary>
        /// Starts true, so a freshly initialised preview copies no frames until Play is called.
        /// </summary>
        private Boolean _IsPaused = true;

        /// <summary>
        /// 일시정지 여부
        /// </summary>
        public Boolean IsPaused
        {
            get { return _IsPaused; }
            private set { _IsPaused = value; }
        }

        #endregion 내부변수

        #region 구성자

        public VideoPreview()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 화면 플립
        /// </summary>
        public Boolean IsFlipped
        {
            get
            {
                return this._IsFlipped;
            }
            set
            {
                this._IsFlipped = value;
                if (value)
                {
                    this.PreviewImage.RenderTransform = new RotateTransform(180);
                    // Rotating about the centre (0.5, 0.5) keeps the image in place; around the
                    // default top-left origin it would swing out of view.
                    this.PreviewImage.RenderTransformOrigin = new Point(0.5, 0.5);
                }
                else
                {
                    this.PreviewImage.RenderTransform = null;
                }
            }
        }

        #endregion 구성자

        #region 외부속성

        /// <summary>
        /// 출력되는 결과 이미지
        /// </summary>
        public BitmapSource ImageSource
        {
            get
            {
                // This is the live bitmap that the worker keeps overwriting; Image returns the
                // last snapshot instead.
                return FrameBitmapWriter;
            }
        }

        public BitmapSource Image
        {
            get
            {
                return this._Image;
            }
        }

        #endregion 외부속성

        #region 이벤트

        public event EventHandler Paused;

        public event EventHandler ImageCopied;

        #endregion 이벤트

        /// <summary>
        /// 초기화
        /// </summary>
        public VideoDevice Init(string deviceName, string devicePath, Boolean hdOn)
        {
            // CurrentDevice is assigned even when the lookup fails, and a null result returns null
            // instead of throwing.
            var device = (new DeviceExplorer()).GetByNameAndPathContains(deviceName, devicePath);

            CurrentDevice = device;
            if (device == null) return null;

            // Disposes any previous source under the lock, so a running worker cannot be copying
            // from it at the same time.
            semaphoreSlim.Wait();
            try
            {
                if (CurrentVideo != null)
                {
                    CurrentVideo.Dispose();
                    CurrentVideo = null;
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }

            Thread.Sleep(1000);

            // 비디오초기화
            CurrentVideo = new UvcVideoSource(device, ColorSpace.BGR, hdOn);

            // 비디오 사이즈에 맞추어 비트맵 재정의
            FrameBitmapWriter = new WriteableBitmap(CurrentVideo.GetWidth(), CurrentVideo.GetHeight(), 96, 96, PixelFormats.Bgr32, null);
            // Nearest-neighbour scaling and aliased edges keep pixels sharp when the control is
            // scaled.
            PreviewImage.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
            PreviewImage.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            // 화면 개체에 그리기
            PreviewImage.Source = FrameBitmapWriter;
            IsRendering = false;
            CurrentVideo.Start();

            // 비디오 백그라운드 실행
            if (device != null && CurrentVideo != null)
            {
                worker = new BackgroundWorker();
                worker.DoWork += Background_DoWork;
                worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                worker.WorkerSupportsCancellation = true;
                worker.RunWorkerAsync();
            }
            else
            {
                throw new ApplicationException("Device not found!");
            }

            return device;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("worker completed");
        }

        /// <summary>
        /// 백그라운드 처리 핸들러
        /// </summary>
        private void Background_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {

                // The loop runs until UnInit clears IsRendering or CurrentVideo becomes null;
                // CancelAsync's flag is not checked here.
                IsRendering = true;
                while (IsRendering)
                {
                    if (CurrentVideo == null)
                    {
                        IsRendering = false;
                        break;
                    }
                    byte[] image = null;
                    semaphoreSlim.Wait();
                    try
                    {
                        // Copies only a frame that is new while playback is not paused, and does
                        // it inside the lock so the source cannot be disposed mid-copy.
                        if (CurrentVideo != null && CurrentVideo.IsNewFrame() && !IsPaused)
                        {
                            IntPtr imagePtr = CurrentVideo.GetImage();

                            // Three bytes per pixel; for example, 640×480 gives 921,600 bytes.
                            image = new byte[CurrentVideo.GetWidth() * CurrentVideo.GetHeight() * 3];
                            Marshal.Copy(imagePtr, image, 0, CurrentVideo.GetWidth() * CurrentVideo.GetHeight() * 3);
                        }
                    }
                    finally
                    {
                        semaphoreSlim.Release();
                    }
                    // Drawing happens outside the lock, so the UI-thread dispatch does not hold
                    // the semaphore.
                    if (image != null)
                    {
                        DrawFrame(image);
                    }

                    // A 35 ms sleep allows at most about 28 polls per second (1000 / 35 ≈ 28.6).
                    Thread.Sleep(35);   // 약 30fps.
                }

                // Once the loop exits, the worker releases the source itself.
                if (CurrentVideo != null)
                {
                    CurrentVideo.Dispose();
                    CurrentVideo = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 비디오 및 비디오 스레드 해제
        /// </summary>
        public void UnInit()
        {
            // Clearing this flag ends the worker loop after its current pass.
            IsRendering = false;
            if (worker != null)
            {
                worker.CancelAsync();
            }
            // Gives the worker time to leave its loop before the source is disposed here as well.
            Thread.Sleep(1000);

            if (CurrentVideo != null)
            {
                CurrentVideo.Dispose();
                CurrentVideo = null;
            }

            Thread.Sleep(500);
            // Blocks until all finalizers already queued have run.
            GC.WaitForPendingFinalizers();
        }

        public void Play()
        {
            IsPaused = false;
        }

        /// <summary>
        /// 일시정지
        /// </summary>
        public void Pause()
        {
            IsPaused = true;
        }

        /// <summary>
        /// 비트맵 렌더링
        /// </summary>
        private unsafe void DrawFrame(byte[] img)
        {
            if (FrameBitmapWriter == null || CurrentVideo == null || img == null) return;

            try
            {
                byte* pBackBuffer = null;
                int stride = 0;
                int h = 0;
                int w = 0;

                // WriteableBitmap belongs to the UI thread, so Lock and the back-buffer details
                // are read there. Invoke is synchronous, so the locals are set when it returns.
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        if (FrameBitmapWriter == null) return;
                        FrameBitmapWriter.Lock();
                        pBackBuffer = (byte*)FrameBitmapWriter.BackBuffer;
                        stride = FrameBitmapWriter.BackBufferStride;
                        w = (int)FrameBitmapWriter.Width;
                        h = (int)FrameBitmapWriter.Height;
                    }));

                // y is the read offset into img, advancing 3 bytes per pixel. Rows are written
                // from the bottom up, so the frame is flipped vertically. With w = 2 and h = 2,
                // bytes 0–5 fill row 1 and bytes 6–11 fill row 0.
                int y = 0;
                for (int iy = h - 1; iy >= 0; iy--)
                    for (int x = 0; x < w; x++)
                    {
                        // Pixel address is row × stride plus 4 bytes per column; stride may exceed
                        // w × 4.
                        uint* pPixel = (uint*)(pBackBuffer + iy * stride + x * 4);
                        // Packs the source bytes B, G, R into 0x00RRGGBB. Little-endian memory
                        // then holds B, G, R and an unused byte, matching Bgr32.
                        int color_data = img[y + 2] << 16;
                        color_data |= img[y + 1] << 8;
                        color_data |= img[y];
                        *pPixel = (uint)color_data;
                        y += 3;
                    }

                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (FrameBitmapWriter == null || CurrentVideo == null) return;
                    // Marks the whole frame as changed before Unlock, so WPF redraws it.
                    FrameBitmapWriter.AddDirtyRect(new Int32Rect(0, 0, CurrentVideo.GetWidth(), CurrentVideo.GetHeight()));
                    FrameBitmapWriter.Unlock();
                    _Image = FrameBitmapWriter.Clone();
                }));
            }
            catch (Exception ex)
            {
                // Any failure is only printed and that frame is dropped.
                Console.WriteLine("Exception:" + ex.Message);
            }
        }

        #region 카메라 설정

        public Int32 MinBrightness
        {
            get
            {
                // All brightness properties call CurrentDevice, so they throw a
                // NullReferenceException if no device was found by Init.
                return CurrentDevice.GetPropertyValue(TELVAREN.VideoDev.Enums.PropertyValue.Brightness, TELVAREN.VideoDev.Enums.PropertyType.Min);
            }
        }

        public Int32 MaxBrightness
        {
            get
            {
                return CurrentDevice.GetPropertyValue(TELVAREN.VideoDev.Enums.PropertyValue.Brightness, TELVAREN.VideoDev.Enums.PropertyType.Max);
            }
        }

        public Int32 Brightness
        {
            get
            {
                return CurrentDevice.GetPropertyValue(TELVAREN.VideoDev.Enums.PropertyValue.Brightness, TELVAREN.VideoDev.Enums.PropertyType.Value);
            }
            set
            {
                // Writes the raw value; MinBrightness and MaxBrightness give the device's range.
                CurrentDevice.SetPropertyValue(TELVAREN.VideoDev.Enums.PropertyValue.Brightness, value, TELVAREN.VideoDev.ValueType.Value);
            }
        }

        #endregion 카메라 설정
    }
}
