/*
 * Turns each frame of points into down, move and up events by comparing Ids with the previous
 * frame. CurrentPoints keeps the last known point per Id. A new Id raises down, a known Id has its
 * point replaced and raises move, and an Id missing from the frame raises up and is dropped.
 * Frames with more than one point also raise a manipulation event carrying the whole list.
 * ConvertLocation scales points to screen pixels in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.EyeRIS.Receiver.FloscEvents;

namespace TELVAREN.EyeRIS.Receiver
{
    public class FloscPointAnalyzer
    {

        #region (public) event
        public event FloscDownEventHandler FloscDown;
        public event FloscUpEventHandler FloscUp;
        public event FloscMoveEventHandler FloscMove;
        public event FloscManipulationEventHandler FloscManipulation;
        #endregion

        #region (public) constructor
        /// <summary>
        /// default constructor
        /// </summary>
        public FloscPointAnalyzer()
        {
            CurrentPoints = new System.Collections.Generic.Dictionary<long, FloscPoint>();
        }
        #endregion

        #region (public) method
        /// <summary>
        /// IPoints keeps the frame's Ids in order, so index i pairs each key with points[i]. An Id
        /// that appears twice in one frame raises down, then move.
        /// </summary>
        public void Anaylze(IList<FloscPoint> points)
        {
            IList<long> IPoints = new List<long>();
            foreach (FloscPoint p in points)
            {
                IPoints.Add(p.Id);
            }


            int i = 0;
            foreach (long key in IPoints)
            {
                if (!CurrentPoints.ContainsKey(key))
                {
                    CurrentPoints.Add(key, points[i]);
                    if (FloscDown != null)
                    {
                        // ConvertLocation changes the stored point in place, so the dictionary
                        // entry holds pixel coordinates afterwards.
                        FloscDown(this, new TELVAREN.EyeRIS.Receiver.FloscEvents.FloscDownEventArgs(ConvertLocation(CurrentPoints[key])));
                    }
                }
                else
                {
                    CurrentPoints[key] = ConvertLocation(points[i]); //assign new location.

                    if (FloscMove != null)
                    {
                        FloscMove(this, new TELVAREN.EyeRIS.Receiver.FloscEvents.FloscMoveEventArgs(CurrentPoints[key]));
                    }
                }
                i++;            
            }

            // Ids are collected first because CurrentPoints cannot change while its keys are
            // enumerated. An empty frame lifts every tracked point.
            IList<long> rmpoints= new List<long>();

            foreach (long key in CurrentPoints.Keys)
            {
                if (!IPoints.Contains(key))
                {
                    rmpoints.Add(key);
                 }
            }

            foreach (long key in rmpoints)
            {
                if (CurrentPoints.ContainsKey(key))
                {
                    if (FloscUp != null)
                    {
                        FloscUp(this, new TELVAREN.EyeRIS.Receiver.FloscEvents.FloscUpEventArgs(CurrentPoints[key]));
                    }

                    CurrentPoints.Remove(key);
                }
            }

            if (points.Count > 1)
            {
                if (FloscManipulation != null)
                {
                    FloscManipulation(this, new TELVAREN.EyeRIS.Receiver.FloscEvents.FloscManipulationEventArgs(points));
                }
            }


        }
        #endregion

        #region (private) property
        private System.Collections.Generic.IDictionary<long, FloscPoint> CurrentPoints;
        #endregion
        #region (private) helper functions
        /// <summary>
        /// Scales by the primary screen size and clamps negatives to zero, changing p itself and
        /// returning it. On a 1920 by 1080 screen, (0.5, -0.1) becomes (960, 0). Values above 1 are
        /// not clamped.
        /// </summary>
        private FloscPoint ConvertLocation(FloscPoint p)
        {
            p.Location = new System.Windows.Point(p.Location.X * System.Windows.SystemParameters.PrimaryScreenWidth, 
                                                  p.Location.Y * System.Windows.SystemParameters.PrimaryScreenHeight);

            if (p.Location.X < 0)
                p.Location=new System.Windows.Point(0,p.Location.Y);
            if (p.Location.Y < 0)
                p.Location=new System.Windows.Point(p.Location.X,0);
            
            return p;
        
        }
        #endregion
    }
}
