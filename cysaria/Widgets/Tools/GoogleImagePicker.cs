/*
 * Drops a chosen web image result onto the layer as an NRectImage. If the BitmapImage is still
 * downloading, the drop position is kept in DropList and its progress in DownloadProgressList
 * until the download completes or fails; otherwise it is dropped at once. DownloadProgress shows
 * the average of all pending downloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools {
	public class GoogleImagePicker: ImagePicker {

		/// <summary>
		/// Percent progress per pending download; entries are removed on completion or failure.
		/// </summary>
		IDictionary<BitmapSource, int> DownloadProgressList;

		public GoogleImagePicker()
		{
			DownloadProgressList = new Dictionary<BitmapSource, int>();
		}


		public void SetThumbs(IList<GoogleImage> img)
		{
			this.Paging.SetThumbs(img);
		}

		/// <summary>
		/// A failed image is dropped from both lists and never placed.
		/// </summary>
		void src_DownloadFailed(object sender, ExceptionEventArgs e)
		{
			DownloadProgress.Value = 0;

			if (sender is BitmapSource) {
				BitmapSource src = sender as BitmapSource;

				if (DropList.ContainsKey(src))
					DropList.Remove(src);

				if (DownloadProgressList.ContainsKey(src))
					DownloadProgressList.Remove(src);
			}
		}

		/// <summary>
		/// Drops at the recorded position; without a DropList entry the image lands at (0,0).
		/// </summary>
		void src_DownloadCompleted(object sender, EventArgs e)
		{	
			if (sender is BitmapSource) {
				BitmapSource src = sender as BitmapSource;

				Point p = new Point();

				if (DropList.ContainsKey(src)) {
					p = this.DropList[src];
					DropList.Remove(src);
				}

				if (DownloadProgressList.ContainsKey(src))
					DownloadProgressList.Remove(src);
								
				this.OnDrop(new DropLayerEventArgs(new NRectImage(src)) { DropPosition = p });
				DownloadProgress.Value = 0;
			}
		}

		/// <summary>
		/// Averages all pending downloads: 40 and 80 show 60. A source not in the list shows 0.
		/// </summary>
		void src_DownloadProgress(object sender, DownloadProgressEventArgs e)
		{	
			if (sender is BitmapSource) {
				BitmapSource src = sender as BitmapSource;

				double p = 0;
				
				if (DownloadProgressList.ContainsKey(src)) {
					DownloadProgressList[src] = e.Progress;

					foreach(int progress in DownloadProgressList.Values) {
						p += progress;
					}
				
					p /= DownloadProgressList.Count;
				}

				DownloadProgress.Value = Math.Round(p, 0);
			}
		}

		protected override void OnSelected(Point mpos)
		{
			GoogleImage movtg = this.MoveObj as GoogleImage;
			// Each call creates a new BitmapImage, so the Add calls below do not meet duplicate
			// keys.
			BitmapSource src = new BitmapImage(new Uri(movtg.ImgResult.Url));

			if (src.IsDownloading) {
				src.DownloadProgress += new EventHandler<DownloadProgressEventArgs>(src_DownloadProgress);
				src.DownloadCompleted += new EventHandler(src_DownloadCompleted);
				src.DownloadFailed += new EventHandler<ExceptionEventArgs>(src_DownloadFailed);
				DropList.Add(src, mpos);
				DownloadProgressList.Add(src, 0);
			} else
				this.OnDrop(new DropLayerEventArgs(new NRectImage(src)) { DropPosition = mpos });
		}
	}
}
