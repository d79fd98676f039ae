/*
 * A vertical tile for one file that shows the file name, adds an 80-pixel-wide preview on demand
 * and starts a copy drag carrying itself when pressed. The constructor builds only the name label.
 * LoadThumbnail must be called to add the preview, which appears below the label because it is
 * appended after it. Image files are decoded straight from disk, XAML files are imported and
 * previewed only when they yield an NRectImage, and other types get extra vertical margin instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Input;
using log4net;

using TELVAREN.Utils.IO;

using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    public class BrowseFolderImageThumb : StackPanel
    {
        protected static readonly ILog log =
            LogManager.GetLogger(typeof(BrowseFolderImageThumb));

        /// <summary>
        /// Set once by the constructor and exposed read-only through Path.
        /// </summary>
        private string _Path;
        /// <summary>
        /// Holds the preview once created; while it is null, each LoadThumbnail call tries again,
        /// as happens for non-image types and for XAML files that are not an NRectImage.
        /// </summary>
        private Image Img = null;

        public string Path
        {
            get { return _Path; }
        }

        public BrowseFolderImageThumb(string file)
        {
            _Path = file;

            this.MouseDown += new MouseButtonEventHandler(BrowseFolderImageThumb_MouseDown);
            this.TouchDown += new EventHandler<TouchEventArgs>(BrowseFolderImageThumb_TouchDown);

            Orientation = Orientation.Vertical;


            TextBlock name = new TextBlock();
            name.FontFamily = Application.Current.FindResource("Poppins")
                as FontFamily;
            name.Foreground = Brushes.White;
            // The label is the text after the last backslash, so "C:\pics\cat.png" shows
            // "cat.png", and a path without backslashes shows in full.
            string[] words = file.Split('\\');
            name.Text = words[words.Length - 1];
            name.HorizontalAlignment = HorizontalAlignment.Center;
            name.VerticalAlignment = VerticalAlignment.Bottom;
            name.TextAlignment = TextAlignment.Center;
            this.Children.Add(name);

            this.MinHeight = 100;


          
        }

        /// <summary>
        /// Load the images as thumbnail
        /// </summary>
        public void LoadThumbnail()
        {
            if (Img == null)
            {
                FileTypes type = FileImporter.GetFileTypeByPath(
                    this.Path);

                if (type == FileTypes.Image)
                {
                	if (Img == null)
                	{
                 
                		Img = new System.Windows.Controls.Image();
                        Img.HorizontalAlignment = HorizontalAlignment.Center;
                		Img.Margin = new Thickness(8);

                		BitmapImage bitmap = new BitmapImage();
                		bitmap.BeginInit();
                        // Decoding to 80 pixels wide keeps only a small bitmap in memory, matching
                        // the Image width set below.
                        bitmap.DecodePixelWidth = 80;
                		// OnLoad reads the whole image during EndInit, which lets the stream close
                		// at the end of the using block.
                		bitmap.CacheOption = BitmapCacheOption.OnLoad;
                		using (FileStream fs = 
							new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                		{
                			bitmap.StreamSource = fs;
                			bitmap.EndInit();
                		}
                		// Freezing makes the bitmap read-only and usable from other threads.
                		bitmap.Freeze();
                		Img.Source = bitmap;
                        Img.Width = 80;
                		this.Children.Add(Img);
                	}
                }
                else if (type == FileTypes.XAML)
                {
                    // Import or conversion errors are logged at debug level and leave the tile
                    // without a preview.
                    try
                    {
                        FrameworkElement readobject = FileImporter.ImportXAML(Path, true);

                        if (readobject is NRectImage)
                        {
                            BitmapImage thumb = NImageHelper.
                                GetBitmapImageFromString(((readobject as NRectImage).ImageData), 80);


                            Img = new Image();
                            Img.HorizontalAlignment = HorizontalAlignment.Center;
                            Img.Margin = new Thickness(8);

                            Img.Source = thumb;
                            Img.Width = 80;
                            this.Children.Add(Img);
                        }
                    }
                    catch (System.Exception exc)
                    {
                        log.Debug(exc.Message);
                        log.Debug(exc.StackTrace);
                    }

                    
                }
                else
                {
                    // Types with no preview get 40 pixels above and below in place of a picture.
                    this.Margin = new Thickness(0, 40, 0, 40);
                }

            }
        }

        void BrowseFolderImageThumb_TouchDown(object sender, TouchEventArgs e)
        {
            // The DataObject is keyed by this type, so a drop target must ask for that format to
            // get the tile and its Path; DoDragDrop blocks until the drag ends.
            DataObject data = new DataObject(typeof(BrowseFolderImageThumb), this);
            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
        }

        void BrowseFolderImageThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataObject data = new DataObject(typeof(BrowseFolderImageThumb), this);
            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
        }

    }
}
