/*
 * An image picker variant that hides the download bar and, on selection, drops a 320 by 240
 * YoutubeVideo built from the URL of the thumbnail under the moved object.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Player;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools {
  public class YoutubePicker: ImagePicker {

    public YoutubePicker() {
      IsDownloadBarVisible = false;
    }

    protected override void OnSelected(Point mpos) {

      if (MoveObj != null) {
        // Searches the visual tree starting at MoveObj for a YoutubeThumb. When none is found,
        // nothing is dropped.
        YoutubeThumb yt = VisualHierarchyHelper.GetTreeElementTypeOf(typeof(YoutubeThumb), MoveObj) as YoutubeThumb;
        if (yt != null) {
          OnDrop(new DropLayerEventArgs(new YoutubeVideo(yt.Url, 320, 240, null))
            { DropPosition = mpos }
          );
        }
      }
    }
  }
}
