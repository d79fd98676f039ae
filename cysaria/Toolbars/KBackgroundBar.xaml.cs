/*
 * A WPF toolbar control that lets the user pick a canvas background, either a preset DrawingBrush
 * from application resources or a custom image, and reports the choice through events. A picker
 * button's Checked handler first marks that button as the only checked one in its panel. It then
 * calls HandleBackgroundChange, which builds the brush through CreateBrush, stores it and raises
 * BackgroundSelected and SelectedBackgroundTypeEvent. Last, it unchecks BackgroundBtn to close the
 * picker and swaps the toolbar icon. GetBackgroundBrush maps a saved PageBackground back to a
 * brush, downloading the image when the stored type matches no preset. SelectedBrush,
 * LastSetBackgroundType and currentBackground are shared state; currentBackground decides which
 * picker button is highlighted the next time the picker opens.
 */
#region Using directives

using System;
using System.Net.Http;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELVAREN.QUATELOR.ScratchPad.Language;
using LangSource = TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.IO;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.IntelliSpace.Res;
using TELVAREN.Utils.Helpers;

#endregion

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
	public partial class KBackgroundBar : UserControl, INotDeleteable, ICanIgnoreTransform
	{
		/// <summary>
		/// The type highlighted by SetSelectedCanvasBg when the picker opens. ResetBrush,
		/// HandleBackgroundChange and UpdateBtnBackground update it, but GetBackgroundBrush does
		/// not.
		/// </summary>
		private KBackgroundTypes currentBackground; 

		public KBackgroundBar()
		{
			InitializeComponent();
		    // ResetBrush writes to BackgroundBtnImg, which only exists once InitializeComponent
		    // has loaded the XAML, so this order is required.
		    ResetBrush();
		}
	   
        /// <summary>
        /// The setter is public, so outside code can replace the brush without
        /// LastSetBackgroundType or the icon following it.
        /// </summary>
        public Brush SelectedBrush {get;set;}

        /// <summary>
        /// Restores the dark preset as brush, type, icon and highlighted type, but raises no event,
        /// so listeners keep whatever brush they last received.
        /// </summary>
        public void ResetBrush()
        {
			// FindResource throws if the key is missing, and the as-cast yields null if the
			// resource is not a DrawingBrush.
			SelectedBrush = Application.Current.FindResource("BG_Dark") as DrawingBrush;
			LastSetBackgroundType = KBackgroundTypes.BG_DARK;
			// GetContentControl already puts the new control into BackgroundBtnImg.Content, so
			// this assignment stores the same object a second time.
			BackgroundBtnImg.Content = GetContentControl("BG_Dark_Icon");
			currentBackground = LastSetBackgroundType;
		}

		public KBackgroundTypes LastSetBackgroundType { get; set; }

		/// <summary>
		/// BackgroundSelected carries the brush, SelectedBackgroundTypeEvent the type, and
		/// UploadBgImageEvent the path of a chosen custom image file.
		/// </summary>
		public event BrushSelectedEventHandler BackgroundSelected;
		public event EventHandler FillBucketBtnClicked;
		public event EventHandler FillBucketBtnUnchecked;
		public event EventHandler CloseSubMenuEvent;
        public event EventHandler<string> UploadBgImageEvent;
        public event EventHandler<KBackgroundTypes> SelectedBackgroundTypeEvent;


        /// <summary>
        /// Always reports false, and the setter discards any assigned value.
        /// </summary>
        public bool IsTransformAllowed { get { return false; } set { } }

        /// <summary>
        /// Applies a picked type. A null brush, from a cancelled or failed custom import or an
        /// unlisted enum value, returns before any state changes or events fire.
        /// </summary>
        private void HandleBackgroundChange(KBackgroundTypes bgtype)
        {
			Console.WriteLine("HandleBackgroundChange :" + bgtype.ToString());

			var brush = CreateBrush(bgtype);
			if (brush == null)
			{
				// Let's not set it. Most likely due to cancelled custom background image
				return;
			}
            // State is updated before the events are raised, so handlers that read SelectedBrush
            // or LastSetBackgroundType already see the new values.
            LastSetBackgroundType = bgtype;

            SelectedBrush = brush;

			if (BackgroundSelected != null)
			    BackgroundSelected(this, new BrushSelectedEventArgs(SelectedBrush));

            SelectedBackgroundTypeEvent?.Invoke(this, LastSetBackgroundType);
			currentBackground = LastSetBackgroundType;
		}

		/// <summary>
		/// Re-sends the stored brush to listeners and resyncs the icon and currentBackground
		/// through UpdateBtnBackground. It does nothing while SelectedBrush is null and does not
		/// raise SelectedBackgroundTypeEvent.
		/// </summary>
		public void ApplyLastSelectedBrushForCanvas()
		{
			if (SelectedBrush != null)
            {
                BackgroundSelected?.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
				UpdateBtnBackground(LastSetBackgroundType);
			}
		}

		/// <summary>
		/// Matches bgType against enum names, so for example "BG_MATH" selects the BG_Math
		/// resource. The method contains no await, so it runs to completion synchronously,
		/// including any image download. A null pageBackground returns the current brush and type
		/// unchanged. It leaves the icon and currentBackground alone.
		/// </summary>
		public async Task<Tuple<Brush, KBackgroundTypes>> GetBackgroundBrush(PageBackground pageBackground)
		{
			if (pageBackground != null)
			{
				if (pageBackground.bgType == KBackgroundTypes.BG_DARK.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_Dark") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_DARK;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				if (pageBackground.bgType == KBackgroundTypes.BG_LIGHT.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_Light") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_LIGHT;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				if (pageBackground.bgType == KBackgroundTypes.BG_MATH.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_Math") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_MATH;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				if (pageBackground.bgType == KBackgroundTypes.BG_LINES.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_Lines") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_LINES;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				if (pageBackground.bgType == KBackgroundTypes.BG_ENGLISH.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_English") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_ENGLISH;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				if (pageBackground.bgType == KBackgroundTypes.BG_GREEN.ToString())
				{
					SelectedBrush = Application.Current.FindResource("BG_Green") as DrawingBrush;
					LastSetBackgroundType = KBackgroundTypes.BG_GREEN;
					return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
				}
				else
				{
					// Any bgType that is not one of the six preset names, including null, is
					// treated as an image URL.
					SelectedBrush = GetImageAsync(pageBackground.bgUrl);
					// The null check keeps LastSetBackgroundType from being set to BG_CUSTOM when
					// no brush came back.
					if (SelectedBrush != null)
					{
						LastSetBackgroundType = KBackgroundTypes.BG_CUSTOM;
					}
				}
			}
			return new Tuple<Brush, KBackgroundTypes>(SelectedBrush, LastSetBackgroundType);
		}

	    /// <summary>
	    /// Despite the name, this works synchronously and blocks the caller during the download. An
	    /// empty URL or a null stream falls back to the light preset, and a malformed URL makes the
	    /// Uri constructor throw.
	    /// </summary>
	    public Brush GetImageAsync(string url)
	    {
	        if (string.IsNullOrEmpty(url))
	        {
	            return Application.Current.FindResource("BG_Light") as DrawingBrush;
            }

		    // StreamSource may only be set between BeginInit and EndInit, so the null check sits
		    // inside that window.
		    BitmapImage image = new BitmapImage();
		    image.BeginInit();
		    var stream = LazyThumb.DownloadImage(new Uri(url));
		    if (stream != null)
			{
		        image.StreamSource = stream;
			}
			else
			{
		        return Application.Current.FindResource("BG_Light") as DrawingBrush;
			}
			// OnLoad decodes the whole image during EndInit, so the stream is no longer read
			// afterwards. Freeze makes the bitmap immutable so it can be shared across threads.
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.EndInit();
			image.Freeze();
			return new ImageBrush(image);
		}

		
		/// <summary>
		/// Maps a background type to a brush. BG_CUSTOM opens a file dialog, and any value not
		/// listed returns null, which HandleBackgroundChange treats as "no change".
		/// </summary>
		private Brush  CreateBrush(KBackgroundTypes bgtype)
		{
			Brush brush = null;

			switch(bgtype)
			{
				case KBackgroundTypes.BG_ENGLISH:
					brush = Application.Current.FindResource("BG_English") as DrawingBrush;
					break;
				case KBackgroundTypes.BG_LINES:
					brush = Application.Current.FindResource("BG_Lines") as DrawingBrush;
					break;
				case KBackgroundTypes.BG_MATH:
					brush = Application.Current.FindResource("BG_Math") as DrawingBrush;
					break;
				case KBackgroundTypes.BG_LIGHT:
					brush = Application.Current.FindResource("BG_Light") as DrawingBrush;
					break;
				case KBackgroundTypes.BG_DARK:
					brush = Application.Current.FindResource("BG_Dark") as DrawingBrush;
					break;
			    case KBackgroundTypes.BG_GREEN:
			        brush = Application.Current.FindResource("BG_Green") as DrawingBrush;
			        break;
				case KBackgroundTypes.BG_CUSTOM:
					brush = CreateImageBrush();
					break;
			}
			return brush;
		}

		/// <summary>
		/// Builds a tiled brush from one solid 100x100 square in the given color.
		/// </summary>
		private Brush CreateColorBrush(Color color)
		{
			DrawingBrush NewDrawingBrush = new DrawingBrush();
			GeometryDrawing half1GeometryDrawing = new GeometryDrawing(
				new SolidColorBrush(color),
				null,
				new RectangleGeometry(new Rect(0, 0, 100, 100)));

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(half1GeometryDrawing);
			NewDrawingBrush.Drawing = drawingGroup;

			// The casts prevent integer division. With a 1920x1080 screen the ratio is about
			// 1.778, so the viewport is 0.03 by about 0.0533 of the target. On a target with the
			// screen's size that is 57.6 by 57.6 pixels, a square tile. A zero ScreenHeight would
			// make the ratio infinite.
			double ratio = (double)StaticHelper.ScreenWidth / (double)StaticHelper.ScreenHeight;
			double gridLineWidth = 0.03;
			NewDrawingBrush.Viewport = new Rect(0.0, 0.0, gridLineWidth, gridLineWidth * ratio);
			NewDrawingBrush.TileMode = TileMode.Tile;
			NewDrawingBrush.Stretch = Stretch.Uniform;

			return NewDrawingBrush;

		}

		/// <summary>
		/// Asks the user for a file. An empty name from the dialog returns null. UploadBgImageEvent
		/// fires with the path even when the import is not an Image and no brush is built.
		/// </summary>
		private Brush CreateImageBrush()
		{
			Brush returnVal = null;
			try
			{
				string fileName = FileImporter.GetFilenameFromDialog(TELVAREN.Utils.IO.FileTypes.KBackground);
			    if (!string.IsNullOrEmpty(fileName))
				{
					Image imgTmp = FileImporter.ImportImage(fileName) as Image;
					if (imgTmp != null)
					{
						returnVal = new ImageBrush(imgTmp.Source);
					}
					UploadBgImageEvent?.Invoke(this, fileName);
				}
				return returnVal;
			}
			catch (Exception)
			{

				// Any exception from the dialog, the import, the brush or an UploadBgImageEvent
				// handler shows this warning. If a handler threw after the brush was built, that
				// brush is still returned below.
				MessageBox.Show(LangSource.Get("CouldNotOpen"), LangSource.Get("CouldNotOpenCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			return returnVal;
		}

		/// <summary>
		/// Builds a light-grey square with a white 98.5 square inset by 0.5. This leaves a 0.5-unit
		/// grey edge at top and left and a 1-unit edge at right and bottom, so adjacent tiles join
		/// into 1.5-unit grid lines.
		/// </summary>
		private Brush CreateGridBrush()
		{
			DrawingBrush NewDrawingBrush = new DrawingBrush();
			GeometryDrawing half1GeometryDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(255, 237, 237, 237)),
				null,
				new RectangleGeometry(new Rect(0, 0, 100, 100)));

			GeometryGroup innerWhiteBorder = new GeometryGroup();
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0.5, 0.5, 98.5, 98.5)));
			GeometryDrawing innerWhiteBorderDrawing = new GeometryDrawing(
				Brushes.White,
				null,
				innerWhiteBorder);

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(half1GeometryDrawing);
			drawingGroup.Children.Add(innerWhiteBorderDrawing);

			NewDrawingBrush.Drawing = drawingGroup;

			double ratio = (double)StaticHelper.ScreenWidth / (double)StaticHelper.ScreenHeight;
			double gridLineWidth = 0.03;
			NewDrawingBrush.Viewport = new Rect(0.0, 0.0, gridLineWidth, gridLineWidth * ratio);
			NewDrawingBrush.TileMode = TileMode.Tile;
			// Uniform keeps the 100x100 drawing square inside its viewport rather than stretching
			// it.
			NewDrawingBrush.Stretch = Stretch.Uniform;

			return NewDrawingBrush;
		}

		/// <summary>
		/// The same grid layout with the colors swapped: a white base shows at the edges as lines,
		/// and a partly transparent grey inner square fills the cells.
		/// </summary>
		private Brush CreateInvertGridBrush()
		{
			DrawingBrush NewDrawingBrush = new DrawingBrush();
			GeometryDrawing half1GeometryDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
				null,
				new RectangleGeometry(new Rect(0, 0, 100, 100)));

			GeometryGroup innerWhiteBorder = new GeometryGroup();
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0.5, 0.5, 98.5, 98.5)));
			GeometryDrawing innerWhiteBorderDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(221, 221, 221, 221)),
				null,
				innerWhiteBorder);

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(half1GeometryDrawing);
			drawingGroup.Children.Add(innerWhiteBorderDrawing);

			NewDrawingBrush.Drawing = drawingGroup;

			double ratio = (double)StaticHelper.ScreenWidth / (double)StaticHelper.ScreenHeight;
			double gridLineWidth = 0.03;
			NewDrawingBrush.Viewport = new Rect(0.0, 0.0, gridLineWidth, gridLineWidth * ratio);
			NewDrawingBrush.TileMode = TileMode.Tile;
			NewDrawingBrush.Stretch = Stretch.Uniform;

			return NewDrawingBrush;
		}

		/// <summary>
		/// Places a 5x5 grid of radius-2 dots at 10, 30, 50, 70 and 90 on a white square. The
		/// 10-unit margin makes the gap across a tile seam (90 to the next tile's 10) equal the
		/// 20-unit spacing inside a tile.
		/// </summary>
		private Brush CreateDotsGridBrush()
		{
			DrawingBrush NewDrawingBrush = new DrawingBrush();

			GeometryDrawing half1GeometryDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
				null,
				new RectangleGeometry(new Rect(0, 0, 100, 100)));

			GeometryGroup dotsMargin = new GeometryGroup();
			dotsMargin.Children.Add(new EllipseGeometry(new Point(10, 10), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(30, 10), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(50, 10), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(70, 10), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(90, 10), 2, 2));


			dotsMargin.Children.Add(new EllipseGeometry(new Point(10, 30), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(30, 30), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(50, 30), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(70, 30), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(90, 30), 2, 2));


			dotsMargin.Children.Add(new EllipseGeometry(new Point(10, 50), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(30, 50), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(50, 50), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(70, 50), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(90, 50), 2, 2));

			dotsMargin.Children.Add(new EllipseGeometry(new Point(10, 70), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(30, 70), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(50, 70), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(70, 70), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(90, 70), 2, 2));

			dotsMargin.Children.Add(new EllipseGeometry(new Point(10, 90), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(30, 90), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(50, 90), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(70, 90), 2, 2));
			dotsMargin.Children.Add(new EllipseGeometry(new Point(90, 90), 2, 2));

			GeometryDrawing dotsMarginDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(255, 237, 237, 237)),
				null,
				dotsMargin);

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(half1GeometryDrawing);
			drawingGroup.Children.Add(dotsMarginDrawing);

			NewDrawingBrush.Drawing = drawingGroup;
			// This viewport is a fixed fraction of the target, not corrected by screen ratio.
			// Without a Stretch setting the drawing fills the viewport, so on a 1920x1080 target
			// each tile is 192 by 172.8 and the dots come out slightly oval.
			NewDrawingBrush.Viewport = new Rect(0.0, 0.0, 0.1, 0.16);
			NewDrawingBrush.TileMode = TileMode.Tile;

			return NewDrawingBrush;
		}

		private Brush CreateLineGridBrush()
		{
			DrawingBrush NewDrawingBrush = new DrawingBrush();
			GeometryDrawing half1GeometryDrawing = new GeometryDrawing(
				new SolidColorBrush(Color.FromArgb(255, 237, 237, 237)),
				null,
				new RectangleGeometry(new Rect(0, 0, 100, 100)));

			GeometryGroup innerWhiteBorder = new GeometryGroup();
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0, 0, 100, 19)));
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0, 20, 100, 19)));
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0, 40, 100, 19)));
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0, 60, 100, 19)));
			innerWhiteBorder.Children.Add(new RectangleGeometry(new Rect(0, 80, 100, 20)));


			GeometryDrawing innerWhiteBorderDrawing = new GeometryDrawing(
				Brushes.White,
				null,
				innerWhiteBorder);

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(half1GeometryDrawing);
			drawingGroup.Children.Add(innerWhiteBorderDrawing);

			NewDrawingBrush.Drawing = drawingGroup;
			NewDrawingBrush.Viewport = new Rect(0.0, 0.0, 0.1, 0.16);
			NewDrawingBrush.TileMode = TileMode.Tile;

			return NewDrawingBrush;
		}

#region Button Event Handlers

		/// <summary>
		/// Opens the picker. Other sub-menus are asked to close first, then listeners are told the
		/// fill bucket was clicked, and the current background's button is highlighted.
		/// </summary>
		private void BackgroundBtn_Checked(object sender, RoutedEventArgs e)
		{
		    CloseSubMenuEvent?.Invoke(this, null);

            PlaySoundHelper.PlaySound();
			BgSelectCanvas.Visibility = Visibility.Visible;

			if (FillBucketBtnClicked != null)
			{
				FillBucketBtnClicked(this, EventArgs.Empty);
			}
			SetSelectedCanvasBg(currentBackground);
		}

		/// <summary>
		/// Each picker handler sets BackgroundBtn.IsChecked to false, which runs this handler to
		/// collapse the picker and notify listeners.
		/// </summary>
		private void BackgroundBtn_Unchecked(object sender, RoutedEventArgs e)
		{
			PlaySoundHelper.PlaySound();
			BgSelectCanvas.Visibility = Visibility.Collapsed;
			
			if (FillBucketBtnUnchecked != null)
			{
				FillBucketBtnUnchecked(this, EventArgs.Empty);
			}
            CloseSubMenuEvent?.Invoke(this, null);

		}

		/// <summary>
		/// Loads an icon from a relative URI returned by ResHelper.GetKIconPath. The bitmap is
		/// neither frozen nor given a cache option.
		/// </summary>
		private BitmapImage SetImageBtn(string name)
		{
			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.UriSource = new Uri(ResHelper.GetKIconPath(name), UriKind.Relative);

			bitmapImage.EndInit();

			return bitmapImage;
		}

		/// <summary>
		/// Wraps a DataTemplate resource in a new ContentControl and also places it into
		/// BackgroundBtnImg itself, so callers get the icon shown even if they ignore the return
		/// value.
		/// </summary>
		ContentControl GetContentControl(string resourceName)
		{
			var retVal = new ContentControl();
			retVal.ContentTemplate = Application.Current.FindResource(resourceName) as DataTemplate;
			BackgroundBtnImg.Content = retVal;
			return retVal;
		}

		private void BGImgBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Image Background Selected");
			HandleButtons(BGImgBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_CUSTOM);
			BackgroundBtn.IsChecked = false;
			// The icon changes only if a custom brush was actually applied. After a cancelled
			// dialog, HandleBackgroundChange leaves LastSetBackgroundType at its previous value.
			if (LastSetBackgroundType == KBackgroundTypes.BG_CUSTOM)
				BackgroundBtnImg.Content = GetContentControl("BG_Custom_Icon");
		}

		private void BGGreenBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Green Background Selected");
			HandleButtons(BGGreenBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_GREEN);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_Green_Icon");
			// Repeats the type that HandleBackgroundChange already stored. If that call returned
			// early on a null brush, this still sets the icon and type, but SelectedBrush and
			// currentBackground stay at their previous values.
			LastSetBackgroundType = KBackgroundTypes.BG_GREEN;
		}

		private void BGBlackBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Black Background Selected");
			HandleButtons(BGBlackBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_DARK);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_Dark_Icon");
			LastSetBackgroundType = KBackgroundTypes.BG_DARK;
		}

		private void BGMathBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Math Background Selected");
			HandleButtons(BGMathBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_MATH);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_Math_Icon");
			LastSetBackgroundType = KBackgroundTypes.BG_MATH;
		}

		private void BGLinesBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Lines Background Selected");
			HandleButtons(BGLinesBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_LINES);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_Lines_Icon");
			LastSetBackgroundType = KBackgroundTypes.BG_LINES;
		}

		private void BGEnglishBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("English Background Selected");
			HandleButtons(BGEnglishBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_ENGLISH);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_English_Icon");
			LastSetBackgroundType = KBackgroundTypes.BG_ENGLISH;
		}

		private void BGLightBtn_Checked(object sender, RoutedEventArgs e)
		{
			MixPanelTracking.Track("Light Background Selected");
			HandleButtons(BGLightBtn);
			HandleBackgroundChange(KBackgroundTypes.BG_LIGHT);
			BackgroundBtn.IsChecked = false;
			BackgroundBtnImg.Content = GetContentControl("BG_Light_Icon");
			LastSetBackgroundType = KBackgroundTypes.BG_LIGHT;
		}

		#endregion

		/// <summary>
		/// Forces the sender into the checked state, with the guard avoiding a redundant set. Every
		/// other toggle in the same parent panel is then unchecked. A sender that is not a
		/// FrameworkElement causes a NullReferenceException, and a parent that is not a Panel
		/// passes null.
		/// </summary>
		private void HandleButtons(object sender)
		{
			if (sender is NToggleButton)
			{
				if ((sender as NToggleButton).IsChecked == false)
				{
					(sender as NToggleButton).IsChecked = true;
				}
			}
			NToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender);
		}

		/// <summary>
		/// Sets the icon for a type and records it as currentBackground for the next opening of the
		/// picker. A value not listed updates only currentBackground.
		/// </summary>
		public void UpdateBtnBackground(KBackgroundTypes backgroundTypes)
		{
			currentBackground = backgroundTypes;
			switch (backgroundTypes)
			{
				case KBackgroundTypes.BG_DARK:
					BackgroundBtnImg.Content = GetContentControl("BG_Dark_Icon");
					break;
				case KBackgroundTypes.BG_LIGHT:
					BackgroundBtnImg.Content = GetContentControl("BG_Light_Icon");
					break;
				case KBackgroundTypes.BG_MATH:
					BackgroundBtnImg.Content = GetContentControl("BG_Math_Icon");
					break;
				case KBackgroundTypes.BG_ENGLISH:
					BackgroundBtnImg.Content = GetContentControl("BG_English_Icon");
					break;
				case KBackgroundTypes.BG_LINES:
					BackgroundBtnImg.Content = GetContentControl("BG_Lines_Icon");
					break;
				case KBackgroundTypes.BG_GREEN:
					BackgroundBtnImg.Content = GetContentControl("BG_Green_Icon");
					break;
				case KBackgroundTypes.BG_CUSTOM:
					BackgroundBtnImg.Content = GetContentControl("BG_Custom_Icon");
					break;

			}
		}

		/// <summary>
		/// Clears the highlight from every button in BGBlackBtn's parent panel, then paints only
		/// the button matching the type. Each case parses the same ARGB hex string into a new brush
		/// through BrushConverter.
		/// </summary>
		private void SetSelectedCanvasBg(KBackgroundTypes backgroundTypes)
		{
			var parent = BGBlackBtn.Parent as Panel;
			NToggleButton.ClearBtnBackground(parent);

			switch (backgroundTypes)
			{
				case KBackgroundTypes.BG_DARK:
					BGBlackBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_LIGHT:
					BGLightBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_LINES:
					BGLinesBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_MATH:
					BGMathBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_ENGLISH:
					BGEnglishBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_GREEN:
					BGGreenBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
				case KBackgroundTypes.BG_CUSTOM:
					BGImgBtn.Background = new BrushConverter().ConvertFromString("#BF34495E") as Brush;
					break;
			}
		}
	}
}
