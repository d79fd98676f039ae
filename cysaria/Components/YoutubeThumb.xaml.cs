/*
 * A XAML user control carrying a public Url field for callers to set.
 */
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public partial class YoutubeThumb : UserControl
    {
        public string Url;
    
        public YoutubeThumb()
        {
            InitializeComponent();
        }
    }
}
