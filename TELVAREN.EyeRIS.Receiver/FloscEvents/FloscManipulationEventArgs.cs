using System.Collections.Generic;

namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
    /// <summary>
    /// Event Argument for Manipulation -- Rotate, Zoom, Shift
    /// </summary>
   public class FloscManipulationEventArgs
    {
       private IList<FloscPoint> _FPoints;
       /// <summary>
       /// Gets the points.
       /// </summary>
       /// <value>The points.</value>
       public IList<FloscPoint> FPoints
       {
           get { return _FPoints; }
       }

       public FloscManipulationEventArgs(IList<FloscPoint> points)
       {
           // The list is kept as passed in.
           _FPoints = points;
       }

    }
}
