/*
 * An Image control that keeps its picture as an encoded string in ImageData and sizes itself from
 * that string. The picture can come from a local file, a BitmapSource, or a remote URL. Remote
 * data is fetched in the background, with numbered "loading" placeholder images shown as it
 * arrives; when it completes, the bytes are decoded, stored in ImageData, Init runs and
 * ImageRenderedEvent is raised. Init fills Source and the natural size, then either shrinks the
 * image to fit DesiredWidth × DesiredHeight or stretches it to that box, and records the result as
 * the base size. For serialization, PrepareForSerialization drops Source and FinishPreparation
 * rebuilds it from ImageData.
 */
namespace TELVAREN.WPF.Controls.Images
{
	using TELVAREN.IntelliSpace.Res;
	using TELVAREN.Utils.IO;
	using TELVAREN.WPF.Controls.Composition;
	using TELVAREN.WPF.Controls.Helpers;
	using TELVAREN.WPF.Controls.SearchLogic;
	using log4net;
	using System;
	using System.IO;
	using System.Net;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	public class NRectImage : Image, IPersistent, INImage
	{
		protected static readonly ILog log = LogManager.GetLogger(typeof(NRectImage));
		public int SideLength { get; set; }
		/// <summary>
		/// Set to true only at the end of Init, once a size has been applied.
		/// </summary>
		public bool IsImageRendered = false;
		/// <summary>
		/// Init does nothing while this is null, so a control built with a null path stays empty.
		/// </summary>
		public string ImageData { get; set; }
		/// <summary>
		/// Zero means "not known yet": Init takes it from the bitmap, and InitialReScale then
		/// overwrites it with the scaled size.
		/// </summary>
		public double ImgWidth { get; set; }
		public double ImgHeight { get; set; }
		/// <summary>
		/// The bitmap currently being downloaded or decoded; the download handlers read it.
		/// </summary>
		private BitmapImage DlImg;
		/// <summary>
		/// If both DesiredWidth and DesiredHeight are still zero, InitialReScale fills them from
		/// StaticHelper.ResizedWidth/ResizedHeight.
		/// </summary>
		public double DesiredWidth { get; set; }
		public double DesiredHeight { get; set; }
		public virtual MetaDataInfo MetaData { get; set; }

		public event EventHandler ImageRenderedEvent;

		public bool IsCloudImage { get; set; }
		public bool IsOfficeImage { get; set; }
		/// <summary>
		/// Decodes ImageData again on every read, at the current ImgWidth × ImgHeight.
		/// </summary>
		public BitmapImage ImageSource { get { return NImageHelper.GetBitmapImageFromString(ImageData, new Size(ImgWidth, ImgHeight)); } }
		public string SrcPath { get; set; } = "";

		/// <summary>
		/// True sends Init through InitialReScale; false fills exactly DesiredWidth × DesiredHeight
		/// with Stretch.Fill.
		/// </summary>
		public bool KeepAspectRatio = true;

		public NRectImage()
		{
			// Init waits for Loaded so that ImageData and sizes set after construction are in
			// place.
			this.Loaded += NRectImage_Loaded;
		}

		void NRectImage_Loaded(object sender, RoutedEventArgs e)
		{
			Init();
			// Unsubscribing keeps a later reload of the control from running Init again.
			this.Loaded -= NRectImage_Loaded;
		}

		public NRectImage(string path)
			: this(path, -1)
		{
			SrcPath = path;
		}

		/// <summary>
		/// Encodes the bitmap into ImageData and sizes the control at once.
		/// </summary>
		public NRectImage(BitmapSource src, bool resize)
		{
			ImageData = NImageHelper.GetStringFromBitmapSource(src);
			Init();
		}
		public NRectImage(BitmapSource src) : this(src, true)
		{

		}
		public NRectImage(string path, int sidelength, MetaDataInfo metaData = null)
		{
			// These ServicePointManager settings are process-wide and affect every later web
			// connection, not just this control.
			System.Net.ServicePointManager.Expect100Continue = true;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			if (path == null)
				return;
			SrcPath = path;
			// new Uri throws UriFormatException for a relative path, so callers must pass an
			// absolute path or URL.
			Uri uri = new Uri(path);
			this.SideLength = sidelength;
			if(metaData != null)
			{
				// Only Key and Bucket are copied into a new MetaDataInfo.
				this.MetaData = new MetaDataInfo{ Key = metaData.Key, Bucket = metaData.Bucket};
			}
			// Local files are read synchronously; any other scheme is downloaded, and Init then
			// runs from WebClient_DownloadDataCompleted.
			if (uri.IsFile)
			{
				ImageData = NImageHelper.GetImageStringFromFile(path);
				Init();
			}
			else
			{
				GetFileAsync(uri.ToString());
			}
		}

		public NRectImage(string path, int sidelength, bool fullscreen)
		{
			System.Net.ServicePointManager.Expect100Continue = true;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			if (path == null)
				return;

			SrcPath = path;
			Uri uri = new Uri(path);
			this.SideLength = sidelength;
			// Reads the path as a local file whatever its URI scheme.
			ImageData = NImageHelper.GetImageStringFromFile(path);
			Init();
		}

		/// <summary>
		/// Downloads through BitmapImage's own URI loading rather than WebClient, showing
		/// loadingdummy.png until a handler replaces it.
		/// </summary>
		public void LoadImage(Uri uri)
		{
			System.Net.ServicePointManager.Expect100Continue = true;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

			DlImg = new BitmapImage();
			DlImg.BeginInit();
			DlImg.DownloadCompleted += img_DownloadCompleted;
			DlImg.DownloadFailed += img_DownloadFailed;
			DlImg.DownloadProgress += DlImg_DownloadProgress;
			DlImg.DecodeFailed += DlImg_DecodeFailed;
			this.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("loadingdummy.png"), UriKind.RelativeOrAbsolute));

			// Together these make the bitmap fetch fresh data instead of reusing a cached image.
			DlImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
			DlImg.CacheOption = BitmapCacheOption.None;
			DlImg.UriSource = uri;
			DlImg.EndInit();
			// A bitmap still downloading cannot be frozen, so it is frozen and shown here only if
			// it finished during EndInit.
			if (!DlImg.IsDownloading)
				DlImg.Freeze();
			if (!DlImg.IsDownloading)
				this.Source = DlImg;
		}

		private void DlImg_DecodeFailed(object sender, ExceptionEventArgs e)
		{
			Console.WriteLine("DlImg_DecodeFailed");
			if (e.ErrorException != null)
			{
				this.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("errorimg.png"), UriKind.RelativeOrAbsolute));
				log.Debug(e.ErrorException.Message);
				log.Debug(e.ErrorException.StackTrace);
			}
		}

		private void DlImg_DownloadProgress(object sender, DownloadProgressEventArgs e)
		{
			int prog = e.Progress;
			// Integer division keeps only the tens digit, e.g. 47 → 4 → 40, so placeholders step
			// in tens; 0 and 100 are skipped, leaving loading10 to loading90.
			double fl = prog / 10;
			Math.Round(fl, 1);
			prog = (int)(fl * 10);
			// 0 , 10, 20, 30, 40, 50, 60, 70, 80, 90, 100
			if (prog > 0 && prog < 100)
			{
				this.Source = new BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("loading" + prog.ToString() + ".png"), UriKind.RelativeOrAbsolute));
			}
		}

		void img_DownloadFailed(object sender, ExceptionEventArgs e)
		{
			Console.WriteLine("img_DownloadFailed src:"+DlImg.UriSource?.ToString() + " error: " + e.ErrorException.Message);
			this.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("errorimg.png"), UriKind.RelativeOrAbsolute));

			if (e.ErrorException != null)
			{
				log.Debug(e.ErrorException.Message);
				log.Debug(e.ErrorException.StackTrace);
			}
			
		}
		
		/// <summary>
		/// Marks the image as cloud unless it is an office image, stores the encoded bitmap, sizes
		/// it through Init, then raises ImageRenderedEvent with null arguments.
		/// </summary>
		void img_DownloadCompleted(Object sender, EventArgs e)
		{
			if (DlImg != null)
			{
				if (!IsOfficeImage)
					IsCloudImage = true;
				this.Source = DlImg;
				ImageData = NImageHelper.GetStringFromBitmapSource(DlImg);
				Init();
				if (ImageRenderedEvent != null)
				{
					ImageRenderedEvent(this, null);
				}
			}
		}

		public void Init()
		{
			if (ImageData == null) return;

			// With no Source yet, the bitmap is decoded from ImageData; otherwise the size of the
			// existing Source is used.
			if (this.Source == null)
			{
				var bi = NImageHelper.GetBitmapImageFromString(ImageData);
				this.Source = bi;
				if (ImgWidth == 0)
					ImgWidth = bi.Width;

				if (ImgHeight == 0)
					ImgHeight = bi.Height;
			}
			else
			{
				if (ImgWidth == 0)
					ImgWidth = this.Source.Width;

				if (ImgHeight == 0)
					ImgHeight = this.Source.Height;

			}
			
			if (KeepAspectRatio)
				InitialReScale();
			else
			{
				Width = this.DesiredWidth;
				Height = this.DesiredHeight;
				Stretch = Stretch.Fill;
			}

			// Base size is recorded after scaling so it holds the final on-screen size.
			UIElementProperties.SetBaseWidth(this, this.Width);
			UIElementProperties.SetBaseHeight(this, this.Height);
			IsImageRendered = true;
		}


		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		/// <summary>
		/// Only shrinks, never enlarges. Example: 2000×1000 in 800×600: s_w=0.4, s_h=0.6; landscape
		/// takes the minimum, giving 800×400. Portrait 1000×2000: the maximum 0.8 gives 800×1600,
		/// then a height-only pass at 0.375 gives 300×600. If only one desired side is zero, the
		/// first pass scales by zero and the size becomes 0×0.
		/// </summary>
		private void InitialReScale()
		{

			double rw = StaticHelper.ResizedWidth;
			double rh = StaticHelper.ResizedHeight;
			double scale = 1;

			double scaledWidth = 1;

			if (DesiredWidth == 0 && DesiredHeight == 0)
			{
				DesiredWidth = rw * scale;
				DesiredHeight = rh * scale;
			}

			while (ImgWidth > DesiredWidth || ImgHeight > DesiredHeight)
			{
				if (ImgWidth <= DesiredWidth && ImgHeight <= DesiredHeight)
				{
					scaledWidth = 1;
				}
				else if (ImgWidth <= DesiredWidth && ImgHeight > DesiredHeight)
				{
					scaledWidth = DesiredHeight / ImgHeight;
				}
				else if (ImgWidth > DesiredWidth && ImgHeight <= DesiredHeight)
				{
					scaledWidth = DesiredWidth / ImgWidth;
				}
				else
				{
					double s_w = DesiredWidth / ImgWidth;
					double s_h = DesiredHeight / ImgHeight;
					if (ImgHeight > ImgWidth)
					{
						scaledWidth = Math.Max(s_w, s_h);
					}
					else
					{
						scaledWidth = Math.Min(s_w, s_h);
					}
				}

				ImgWidth *= scaledWidth;
				ImgHeight *= scaledWidth;

			}
			Width = ImgWidth;
			Height = ImgHeight;

		}

		public void PrepareForSerialization()
		{
			// Clearing Source makes the next Init decode the picture again from ImageData.
			Source = null;
		}

		public void InitAfterDeserialization()
		{

		}

		public void FinishPreparation()
		{
			Init();
		}

		public string ToJson()
		{
			// Returns fixed text, not the image data.
			return "{NRectImage}";
		}

		public void GetFileAsync(string url)
		{
			this.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("loadingdummy.png"), UriKind.RelativeOrAbsolute));
			SrcPath = url;
			try
			{
				// Only errors raised while starting the request are caught here; failures during
				// the download reach WebClient_DownloadDataCompleted.
				using (WebClient webClient = new WebClient())
				{
					webClient.DownloadDataAsync(new Uri(url));
					webClient.DownloadDataCompleted += WebClient_DownloadDataCompleted;
					webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
				}
			}
			catch (Exception ex)
			{
				log.Debug(ex.Message);
				log.Debug(ex.StackTrace);
			}
		}

		private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Placeholders change only at exact multiples of ten from 10 to 90.
			if (e.ProgressPercentage > 0 && e.ProgressPercentage < 100 && e.ProgressPercentage % 10 == 0)
			{
				this.Source = new BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("loading" + e.ProgressPercentage.ToString() + ".png"), UriKind.RelativeOrAbsolute));
			}
		}

		private void WebClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
		{
			// If the result is empty, Source stays null. Reading e.Result throws after a failed
			// download, which sends that case to the catch block and its error image.
			this.Source = null;
			try
			{

				if (e.Result != null && e.Result.Length > 0)
				{
					using (MemoryStream ms = new MemoryStream(e.Result))
					{
						DlImg = new BitmapImage();
						DlImg.BeginInit();
						DlImg.StreamSource = ms;
						// OnLoad decodes the whole stream during EndInit, so disposing the
						// MemoryStream afterwards does not affect the frozen bitmap.
						DlImg.CacheOption = BitmapCacheOption.OnLoad;
						DlImg.EndInit();
						DlImg.Freeze();
						IsCloudImage = true;
						this.Source = DlImg;
						ImageData = NImageHelper.GetStringFromBitmapSource(DlImg);
						Init();
						if (ImageRenderedEvent != null)
						{
							ImageRenderedEvent(this, null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + ResHelper.GetImagePath("errorimg.png"), UriKind.RelativeOrAbsolute));
				log.Debug(ex.Message);
				log.Debug(ex.StackTrace);
			}
		}

		/// <summary>
		/// Applies an explicit size with Stretch.Fill, bypassing InitialReScale, and updates the
		/// base size to match.
		/// </summary>
		public void SetSize(double width, double height)
		{
			ImgWidth = width;
			ImgHeight = height;
			Width = ImgWidth;
			Height = ImgHeight;
			Stretch = Stretch.Fill;
			UIElementProperties.SetBaseWidth(this, this.Width);
			UIElementProperties.SetBaseHeight(this, this.Height);
		}
	}
}
