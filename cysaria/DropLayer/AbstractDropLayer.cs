using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    /// <summary>
    /// Base of the overlays that turn the user's input into elements dropped on the canvas.
    /// </summary>
    public abstract class AbstractDropLayer : Grid
    {
        public event DropLayerEventHandler Dropped;

        protected AbstractDropLayer()
        {
            // inactive until Activate; transparent, so that the whole layer takes the input while active
            Visibility = Visibility.Hidden;
            Background = Brushes.Transparent;
        }

        public virtual void Activate()
        {
            Visibility = Visibility.Visible;
        }

        public virtual void DeActivate()
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Subclasses raise Dropped through here because a C# event can only be invoked from its
        /// declaring class. Without handlers nothing happens.
        /// </summary>
        protected void OnDropped(object sender, DropLayerEventArgs args)
        {
            if (Dropped != null)
                Dropped(sender, args);
        }
    }
}
