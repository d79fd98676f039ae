/*
 * A thumbnail tile showing an image, a title, a type badge, a check marker and an item menu. A
 * tile is built either from a path, wrapped in a LazyThumb that loads only when StartLoading is
 * called, or from a ready Image; both routes go through SetThumb. Loading is cancelled when the
 * tile leaves a UniformGrid. The menu's rename event rewrites OriginalPath. While the menu's name
 * dialog is open, transforms are turned off for the tile.
 */
namespace TELVAREN.WPF.Controls.Images
{
	using TELVAREN.WPF.Controls.Composition;
	using TELVAREN.WPF.Controls.Dialogs.Menu;
	using TELVAREN.WPF.Controls.Helpers;
	using TELVAREN.QUATELOR.ScratchPad.Helpers;
	using System;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media.Animation;
	using System.Windows.Controls;
	using System.IO;

	public partial class ThumbnailImage : UserControl, Interfaces.ISelectionTarget, Interfaces.IThumbHasItemMenu, Interfaces.ICanIgnoreTransform, Interfaces.ILazyLoader
	{
		public string OriginalPath;

		public bool ItemBlocked { get; set; }
		private bool _MenuEnabled = false;
		/// <summary>
		/// Setting true shows the menu; setting false only stores the flag and does not hide it.
		/// </summary>
		public bool MenuEnabled
		{
			get { return _MenuEnabled; }
			set
			{
				if (value == true)
				{
					ShowMenu();
				}

				_MenuEnabled = value;
			}
		}


		private Window _RootWindow;
		public Window RootWindow
		{
			get { return _RootWindow; }
			set
			{
				_RootWindow = value;
				ItemMenu.RootWindow = value;
			}
		}
		public bool IsTransformAllowed{ get; set;}

		private Image _ImageSrc;

		/// <summary>
		/// Write-only. The title shows the file name without its extension, e.g. "C:/pics/cat.png"
		/// gives "cat"; if Path throws, the raw value is shown instead.
		/// </summary>
		public string Description
		{
			set
			{
				try
				{
					TitleText.Text = Path.GetFileNameWithoutExtension(value);
				}
				catch (Exception)
				{
					TitleText.Text = value;
				}
			}
		}


		/// <summary>
		/// The checked state is read from PickedImg's visibility. Setting true plays the beep every
		/// time, even if the tile was already checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				if (PickedImg.Visibility == Visibility.Visible)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
				{
					PickedImg.Visibility = Visibility.Visible;
					System.Media.SoundPlayer _bspButSharp = new System.Media.SoundPlayer(TELVAREN.WPF.Controls.Properties.Resources.beep2);
					_bspButSharp.Play();
				}
				else
					PickedImg.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Runs through Dispatcher.Invoke so that it can be set from other threads. The value must
		/// not be null. An image that already has a parent is not added to ImageHolder, since an
		/// element can have only one parent, but the field is still updated.
		/// </summary>
		public Image ImageSrc
		{
			get { return _ImageSrc; }
			set
			{
				this.Dispatcher.Invoke(() =>
				{

					if (value.Parent == null)
					{
						ImageHolder.Children.Clear();
						ImageHolder.Children.Add(value);
					}
				});
				_ImageSrc = value;
			}
		}

		private ImageType _Type;

		/// <summary>
		/// Only CloudImage and CloudVideo set a badge; any other value leaves TypeImage as it was.
		/// </summary>
		public ImageType Type
		{
			get { return _Type; }
			set
			{
				switch (value)
				{
					case ImageType.CloudImage:
						TypeImage.Source = new BitmapImage(new Uri(TELVAREN.IntelliSpace.Res.ResHelper.GetImagePath(@"smallimagecloud.png"), UriKind.RelativeOrAbsolute));
						break;
					case ImageType.CloudVideo:
						TypeImage.Source = new BitmapImage(new Uri(TELVAREN.IntelliSpace.Res.ResHelper.GetImagePath(@"smallvideocloud.png"), UriKind.RelativeOrAbsolute));
						break;
				}
				_Type = value;
			}
		}

		public ThumbnailImage()
		{
			IsTransformAllowed = true;
			this.InitializeComponent();
		}

		public ThumbnailImage(string src, string original, string description, ImageType type) : this()
		{
			SetThumb(new LazyThumb(this, src), original, description, type);
		}

		public ThumbnailImage(Image imgsrc, string original, string description, ImageType type) : this()
		{
			SetThumb(imgsrc, original, description, type);
		}

		public void StartLoading()
		{
			if (this.ImageSrc != null && this.ImageSrc is LazyThumb)
			{
				(this.ImageSrc as LazyThumb).StartLoading();
			}
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);

			if (oldParent is UniformGrid && (this.ImageSrc != null && this.ImageSrc is LazyThumb))
			{
				(this.ImageSrc as LazyThumb).CancelLoading();
			}
		}
		/// <summary>
		/// The new name comes from sender.ToString(), keeping the old directory and extension:
		/// "C:\lib\a.png" renamed to "b" becomes "C:\lib/b.png". Transforms are turned on again.
		/// </summary>
		void ItemMenu_Renamed(object sender, EventArgs e)
		{
			IsTransformAllowed = true;
			string newName = sender.ToString();

			string scDir = Path.GetDirectoryName(OriginalPath);
			string scExt = Path.GetExtension(OriginalPath);
			OriginalPath = scDir + "/" + newName + scExt;
			TitleText.Text = newName;
		}

		void ItemMenu_InputNameDialogDropped(object sender, EventArgs e)
		{
			FrameworkElement dlg = sender as FrameworkElement;

			// Brings the tile to the front so the dialog added to RootCanvas is drawn above
			// neighbouring tiles.
			ZPositionHelper.AdjustZOrder(this, RelativeZPosition.Front);

			RootCanvas.Children.Add(dlg);
			IsTransformAllowed = false;
		}
		private void SetThumb(Image img, string original, string description, ImageType type)
		{
			InitMenu(original);
			OriginalPath = original;
			img.Stretch = Stretch.UniformToFill;
			ImageSrc = img;
			Description = description;
			Type = type;
		}

		public void ShowMenu()
		{
			ItemMenu.Visibility = Visibility.Visible;
			// The move-to list is rebuilt from ResLibHelper.CustomLibFolder each time the menu is
			// shown.
			ItemMenu.InitMoveToList(ResLibHelper.CustomLibFolder);
		}

		public void HideMenu()
		{
			ItemMenu.Visibility = Visibility.Hidden;
		}

		private void InitMenu(string src)
		{

			if (ItemMenu != null)
			{
				if (RootWindow != null)
				{
					ItemMenu.RootWindow = RootWindow;
				}
				ItemMenu.FilePath = src;
				ItemMenu.SelectedItem = this;
				IsTransformAllowed = true;
				// Each call adds another subscription; the constructors call this once, through
				// SetThumb.
				ItemMenu.InputNameDialogDropped += new EventHandler(ItemMenu_InputNameDialogDropped);
				ItemMenu.Renamed += new EventHandler(ItemMenu_Renamed);
			}


		}
	}
}
