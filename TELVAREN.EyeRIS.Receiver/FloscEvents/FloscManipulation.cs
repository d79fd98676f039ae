/*
 * Feeds the touch points of one element into a WPF ManipulationProcessor2D and re-raises its delta
 * events with that element as the sender. FPoints holds the points that went down on the element.
 * ProcessFloscPoints passes on only the incoming points whose Id is in that list, and RemovePoint
 * drops a point when it lifts. The processor is created on the first call and unhooked by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.EyeRIS.Receiver;
using System.Windows;
using System.Windows.Input.Manipulations;

namespace  TELVAREN.EyeRIS.Receiver.FloscEvents
{
   public class FloscManipulation : IDisposable
    {
       private IList<FloscPoint> _FPoints;

       /// <summary>
       /// Created empty on first read, so callers can Add without a null check.
       /// </summary>
       public IList<FloscPoint> FPoints
       {
           get {
               if (_FPoints == null)
               {
                   _FPoints = new List<FloscPoint>();
               }
               return _FPoints; }
           set { _FPoints = value; }
       }

       public UIElement  Element { get; set; }

       private ManipulationProcessor2D Processor;


       public event EventHandler<Manipulation2DDeltaEventArgs> Delta;

       /// <summary>
       /// A point with Id 4 in both lists becomes one manipulator at its location. An untracked Id
       /// is skipped, and nothing is sent when no Id matches.
       /// </summary>
       public void ProcessFloscPoints(IList<FloscPoint> points)
       {
          
           if (Processor == null)
           {
               Processor = new ManipulationProcessor2D(Manipulations2D.All);
               
               Processor.Delta += Processor_Delta;
           }
           IList<Manipulator2D> tmpPoints = new List<Manipulator2D>();

           foreach (FloscPoint p in points)
           {
                foreach (FloscPoint fpt in this.FPoints)
                {
                    if (fpt.Id == p.Id)
                    {
                        Manipulator2D man = new Manipulator2D((int)p.Id, (float)p.Location.X, (float)p.Location.Y);
                        tmpPoints.Add(man);
                    }
                }
           }

           if (tmpPoints.Count > 0)
           {
               Processor.ProcessManipulators(1, tmpPoints);
           }
       }

       private void Processor_Delta(object sender, Manipulation2DDeltaEventArgs e)
       {
           if (Delta != null)
           {
               Delta(Element, e);
           }
       }

       /// <summary>
       /// Removes the last tracked point with that Id; an unknown Id changes nothing.
       /// </summary>
       public void RemovePoint(long id)
       {
           FloscPoint p = null;
           foreach (FloscPoint fp in this.FPoints)
           {
               if (fp.Id == id)
               {
                   p = fp;
               }
           }
           if (p != null)
           {
               this.FPoints.Remove(p);
           }
       }

       public void Dispose()
       {
           if (Processor != null)
           {
               Processor.Delta -= Processor_Delta;
           }
       }
    }
}
