/*
 * Raises routed touch events on whichever window element lies under each point, and groups points
 * per element for two-finger manipulation. SelectedElements maps each element a point went down on
 * to a FloscManipulation holding those points. Each public method runs its work synchronously on
 * the window's dispatcher, since callers come from the listen thread and WPF elements may only be
 * used on their own thread. Down adds to the map, up removes from it, and manipulation calls feed
 * every tracked element's processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using TELVAREN.EyeRIS.Receiver.FloscEvents;

namespace TELVAREN.EyeRIS.Receiver
{
  public  class TouchEventGenerator
    {
        public event EventHandler<Manipulation2DDeltaEventArgs> ManipulationDelta;

        

        #region fields

        private Window Root;

        /// <summary>
        /// An entry is created on an element's first down and removed as soon as an up leaves it
        /// fewer than two points.
        /// </summary>
        private IDictionary<UIElement, FloscManipulation> SelectedElements;

        #endregion
        public TouchEventGenerator(Window root)
        {
            Root = root;
            SelectedElements = new System.Collections.Generic.Dictionary<UIElement,FloscManipulation >();
        }

        /// <summary>
        /// Positions are window coordinates, used for hit-testing. TouchMove is raised only while
        /// the element under the point tracks at most one point. With two or more fingers down, the
        /// element moves through manipulation deltas instead.
        /// </summary>
        public void TriggerMove(FloscEventArgs args)
        {  
            Root.Dispatcher.Invoke(new Action(() =>
            {
                Point point = args.GetPosition();

                IInputElement input = Root.InputHitTest(point);
               
                if (input is UIElement)
                {
                    UIElement UIe = (input as UIElement);

                    if (!SelectedElements.ContainsKey(UIe) || SelectedElements[UIe].FPoints.Count<=1 )
                    {
                        FloscTouchDevice touchD = new FloscTouchDevice(point, args.Id, TouchAction.Move);
                        TouchEventArgs touchArgs = new TouchEventArgs(touchD, 1);
                        touchArgs.RoutedEvent = UIElement.TouchMoveEvent;
                        UIe.RaiseEvent(touchArgs);
                    }

                   
                }
            }));
        }

        /// <summary>
        /// Records the point, with time 1, under the element it lands on, then raises TouchDown
        /// there. A point that hits no UIElement is not tracked.
        /// </summary>
        public void TriggerDown(FloscEventArgs args)
        {
            Root.Dispatcher.Invoke(new Action(() =>
            {
                Point point = args.GetPosition();

                IInputElement input = Root.InputHitTest(point);
                

                if (input is UIElement)
                {

                    
                    UIElement UIe = (input as UIElement);
                    FloscManipulation fman;
                    if (!SelectedElements.ContainsKey(UIe))
                    {
                        //focus on given element
                        fman = new FloscManipulation();
                        fman.Delta += new EventHandler<Manipulation2DDeltaEventArgs>(fman_Delta);
                        fman.Element = UIe;
                        fman.FPoints.Add(new FloscPoint(point, args.Id, 1));
                        SelectedElements.Add(UIe, fman);
                    }
                    else
                    {
                        SelectedElements[UIe].FPoints.Add(new FloscPoint(point, args.Id, 1));
                    }

                    FloscTouchDevice touchD = new FloscTouchDevice(point, args.Id, TouchAction.Down);
                    TouchEventArgs touchArgs = new TouchEventArgs(touchD, 1);
                    touchArgs.RoutedEvent = UIElement.TouchDownEvent;
                    UIe.RaiseEvent(touchArgs);
                }
            }));
        }

      

        /// <summary>
        /// The sender is the FloscManipulation's Element, and the delta is passed on only when it
        /// is a UIElement.
        /// </summary>
        private void fman_Delta(object sender, Manipulation2DDeltaEventArgs e)
        {
            Root.Dispatcher.Invoke(new Action(() =>
            {
                if (sender is UIElement)
                {
                    if (ManipulationDelta != null)
                    {
                        ManipulationDelta(sender as UIElement, e);
                    }
                }
            }));
        }

        /// <summary>
        /// Example: fingers 4 and 7 are down on one element. Lifting 7 leaves one point, so the
        /// entry is dropped and later moves of 4 raise TouchMove again. TouchUp itself goes to the
        /// element under the lift position.
        /// </summary>
        public void TriggerUp(FloscEventArgs args)
        {
            Root.Dispatcher.Invoke(new Action(() =>
            {
                  Point point = args.GetPosition();

                IInputElement input = Root.InputHitTest(point);

                //the element the finger went down on, wherever it is lifted
                UIElement downOn = SelectedElements.Keys.FirstOrDefault(k => SelectedElements[k].FPoints.Any(fp => fp.Id == args.Id));
                if (downOn != null)
                {
                    SelectedElements[downOn].RemovePoint(args.Id);

                    if (SelectedElements[downOn].FPoints.Count<2)
                    {
                        // A new delegate for the same method and target equals the one added, so
                        // this unhooks it.
                        SelectedElements[downOn].Delta -= new EventHandler<Manipulation2DDeltaEventArgs>(fman_Delta);
                        SelectedElements.Remove(downOn);
                    }
                }

                if (input is UIElement)
                {
                    UIElement UIe = (input as UIElement);


                    FloscTouchDevice touchD = new FloscTouchDevice(point, args.Id, TouchAction.Up);
                    TouchEventArgs touchArgs = new TouchEventArgs(touchD, 1);
                    touchArgs.RoutedEvent = UIElement.TouchUpEvent;
                    UIe.RaiseEvent(touchArgs);
                }
            }));
        }

        /// <summary>
        /// Every tracked element gets the whole list, and each FloscManipulation keeps only the Ids
        /// that went down on it.
        /// </summary>
        public void TriggerManipulation(IList<FloscPoint> args)
        {
            Root.Dispatcher.Invoke(new Action(() =>
            {
                    foreach (FloscManipulation FMan in SelectedElements.Values)
                    {
                        FMan.ProcessFloscPoints(args);
                    }
            }));
        }


    }
}
