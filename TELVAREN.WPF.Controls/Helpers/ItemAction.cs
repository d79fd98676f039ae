/*
 * Runs a configurable item action that can play a sound, import a file as a visual element and
 * request a web page, in that order, each step only when its setting is present. Playback and
 * import failures are logged at debug level and swallowed, so later steps still run. Imported
 * elements are centred in the StaticHelper.ResizedWidth by ResizedHeight area and handed out
 * through ItemDropped, and the web address goes out through OpenBrowserEvent; with no subscribers
 * the result is dropped. Clone and ApplyValuesTo copy only the three settings, never event
 * subscriptions.
 */
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.IO;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.IO;

namespace TELVAREN.WPF.Controls.Helpers
{
	public class ItemAction
	{
		protected static readonly ILog log = LogManager.GetLogger(typeof(ItemAction));

		public event DropLayerEventHandler ItemDropped;
		public event EventHandler OpenBrowserEvent;

		public string SoundPath { get; set; }
		public string FilePath { get; set; }
		public string WebUri { get; set; }

		public void Execute()
		{
			if (!String.IsNullOrEmpty(this.SoundPath) && File.Exists(this.SoundPath))
			{
				try
				{
					// SoundPlayer.Play returns without waiting for playback to finish.
					new SoundPlayer(this.SoundPath).Play();
				}
				catch (Exception ex)
				{
					log.Debug(ex.Message);
					log.Debug(ex.StackTrace);
				}
			}
			if (!String.IsNullOrEmpty(this.FilePath) && File.Exists(this.FilePath))
			{
				try
				{
                    var obj = FileImporter.Import(this.FilePath);
                    if (obj != null)
                    {
                        if (obj is FrameworkElement)
                        {
                            FrameworkElement e = obj as FrameworkElement;
                            if (ItemDropped != null)
                            {
                                TransformHelper.TransformToCenter(e, new Size(StaticHelper.ResizedWidth, StaticHelper.ResizedHeight));
                                ItemDropped.Invoke(this, new DropLayerEventArgs(e));
                            }
                        }
                    }
				}
				catch (Exception ex)
				{
					log.Debug(ex.Message);
					log.Debug(ex.StackTrace);
				}
			}
			if (!String.IsNullOrEmpty(this.WebUri))
			{
				if (this.OpenBrowserEvent != null)
				{
					// The address is passed as the sender argument, with null event args.
					this.OpenBrowserEvent.Invoke(this.WebUri, null);
				}
			}
		}

		public ItemAction Clone()
		{
			ItemAction ret = new ItemAction();
			ret.SoundPath = this.SoundPath;
			ret.FilePath = this.FilePath;
			ret.WebUri = this.WebUri;

			return ret;
		}

		public void ApplyValuesTo(ItemAction action)
		{
			action.SoundPath = this.SoundPath;
			action.FilePath = this.FilePath;
			action.WebUri = this.WebUri;
		}
	}
}
