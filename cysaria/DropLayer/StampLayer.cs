/*
 * Places a stamp image wherever the user presses the mouse while the layer is active. Each press
 * builds a 30-by-30 NRectImage from Stamp and passes it to Dropped listeners. It then centres the
 * image on the press point, measured in the parent's BaseGrid, and fades it in. Activate and
 * DeActivate only toggle whether presses are acted on.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class StampLayer: AbstractDropLayer
    {
        bool IsStarted;

        INCanvas Win;
        public string Stamp { get; set; }
        public StampLayer(INCanvas parent):base()
        {
            // Starts hidden; presses are ignored until Activate sets IsStarted.
            Visibility = Visibility.Hidden;
            this.MouseDown += NShapeCanvas_MouseDown;
            this.Win = parent;


            
        }

        public override void Activate()
        {
            IsStarted = true;
            base.Activate();
        }

        public override void DeActivate()
        {
            IsStarted = false;
            base.DeActivate();
          
        }

        private void NShapeCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {


            if (IsStarted)
            {
                Point p = e.GetPosition(this);
                                
                NRectImage element = new NRectImage(this.Stamp, 30)
                {
                    ImgWidth = 30,
                    ImgHeight = 30,
                    Width = 30,
                    Height = 30,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                
                // Listeners receive the element before its position is set below.
                this.OnDropped(this, new DropLayerEventArgs(element));
                


                if (element != null)
                {
                    // Half the 30-unit size (integer 15) is subtracted from each coordinate so the
                    // image's centre lands on the press point; e.g. a press at (100,80) puts its
                    // corner at (85,65).
                    element.RenderTransform = new TranslateTransform(e.GetPosition(this.Win.BaseGrid).X - (30 / 2), e.GetPosition(this.Win.BaseGrid).Y - (30 / 2));
                    AnimationHelper.AppearSmoothly(element);
                }

            }

        }
    }
}
