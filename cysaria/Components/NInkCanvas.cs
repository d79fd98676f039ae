/*
 * An InkCanvas that builds its own strokes from raw mouse and touch events, hooked on the root
 * window when one is passed in. Each pointer id (the mouse uses -1) gets a run of points in
 * CurrentPoints. HandleStrokeMove regularly fits a curve to the run and appends it to
 * PointSampler. HandleStrokeFinish fits the rest, raises StrokeCollected with the combined stroke
 * and, if DeleteStrokeOnRelease is set, removes that id's preview strokes from StrokeBuffer after
 * a short delay. IsTouch makes mouse handlers ignore input while a touch is down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public class NInkCanvas : InkCanvas
    {
        public bool IsPreSmoothingEnabled { get; set; }
        public bool IsSmoothingEnabled { get; set; }

        public bool DeleteStrokeOnRelease { get; set; }

        /// <summary>
        /// Raw points of the segment in progress per id; an entry exists only between begin and
        /// finish for that id.
        /// </summary>
        Dictionary<int, StylusPointCollection> CurrentPoints;
        /// <summary>
        /// Fitted curve points of every finished segment per id, in order; at finish they form the
        /// collected stroke.
        /// </summary>
        Dictionary<int, StylusPointCollection> PointSampler;

        Dictionary<int, List<Stroke>> StrokeBuffer;
        bool IsDown;
        private int FPSCount;
        DateTime FPSTimestamp;
        private bool IsTouch;
        int FPSid = -1;
        /// <summary>
        /// Id of the first pointer to begin since the last reset; it is cleared when that id
        /// finishes or when no pointer is active.
        /// </summary>
        int FirstTouchId = -1;
        /// <summary>
        /// Read only by Initialize, so setting it after construction does not move the event hooks.
        /// </summary>
        public Window RootWindow;
        private int ScreenH;

        public NInkCanvas()
        {
            Initialize();
        }

        public NInkCanvas(Window root)
        {
            RootWindow = root;
            Initialize();
        }

        private void Initialize()
        {
            DeleteStrokeOnRelease = true;
            ScreenH = (int)SystemParameters.PrimaryScreenHeight;
            Background = Brushes.Transparent;
            CurrentPoints = new Dictionary<int, StylusPointCollection>();
            PointSampler = new Dictionary<int, StylusPointCollection>();
            // This list parallels CurrentPoints and contains strokes which we are building one piece 
            // at a time with FitCurve so that we can perform inkification on the fly        
            StrokeBuffer = new Dictionary<int, List<Stroke>>();

            EditingMode = InkCanvasEditingMode.Ink;
            Cursor = new CursorHelper().Cursor;
            ForceCursor = true;
            IsEnabled = true;

            // always prefer the window hooks so we get all events 
            FrameworkElement topParent = this;
            // With the window as source, the handlers see input everywhere; HandleStrokeBegin only
            // starts strokes whose event source is this canvas.
            if (RootWindow != null) { topParent = RootWindow; }

            // Go ahead and bind events directly 
            topParent.TouchDown += NInkCanvas_TouchDown;
            topParent.TouchMove += NInkCanvas_TouchMove;
            topParent.TouchUp += NInkCanvas_TouchUp;
            topParent.PreviewMouseDown += topparent_PreviewMouseDown;
            topParent.PreviewMouseMove += topparent_PreviewMouseMove;
            topParent.PreviewMouseUp += topparent_PreviewMouseUp;
        }

        private void topparent_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events are skipped while IsTouch is set, i.e. between a touch down and its
            // touch up.
            if (!IsTouch)
            {
                HandleStrokeBegin((int)-1, e.GetPosition(this), e.Source);
            }
        }

        private void topparent_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsTouch)
            {
                HandleStrokeMove((int)-1, e.GetPosition(this), e.Source);
            }
        }

        private void topparent_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDown = false;
            if (!IsTouch)
            {
                HandleStrokeFinish((int)-1, e.GetPosition(this));
            }
        }

        private void NInkCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            IsTouch = true;
            HandleStrokeBegin(e.TouchDevice.Id, e.GetTouchPoint(this).Position, e.Source);
        }
        

        private void NInkCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            int tadID = e.TouchDevice.Id;
            try {
               
                // Moves for unknown ids skip these checks and are also ignored by
                // HandleStrokeMove.
                if (CurrentPoints.ContainsKey(tadID))
                {
                    Point point = e.GetTouchPoint(this).Position;
                    // The collection is never empty here: begin adds one point and every rollover
                    // leaves five.
                    StylusPoint lastPoints = CurrentPoints[tadID].Last();
                    if (point.X == lastPoints.X && point.Y == lastPoints.Y)
                    {
                        return;
                    }
                    // A touch within 1 unit of the StaticHelper screen bounds ends the stroke;
                    // later moves for that id are ignored because its entry is removed.
                    if (point.X <= 1 || point.Y <= 1 || point.X >= StaticHelper.ScreenWidth - 1 || point.Y >= StaticHelper.ScreenHeight - 1)
                    {
                        HandleStrokeFinish(e.TouchDevice.Id, e.GetTouchPoint(this).Position);
                        return;
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Exception handled");
            }            
            HandleStrokeMove(e.TouchDevice.Id, e.GetTouchPoint(this).Position, e.Source);
        }        

        private void NInkCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            IsDown = false;
            IsTouch = false;
            HandleStrokeFinish(e.TouchDevice.Id, e.GetTouchPoint(this).Position);
        }

        private void HandleStrokeBegin(int id, Point p, object source)
        {
            // Recorded before the checks below, so an id whose stroke is refused can still become
            // FirstTouchId.
            if(FirstTouchId == -1)
            {
                FirstTouchId = id;
            }
            // A stroke starts only on this canvas, for an id not already drawing, while enabled; a
            // repeated down for an active id is ignored.
            if (source == this && !CurrentPoints.ContainsKey(id) && IsEnabled)
            {
                IsDown = true;

                StylusPoint point = new StylusPoint(p.X, p.Y);
                StylusPointCollection points = new StylusPointCollection();
                StylusPointCollection pointToShow = new StylusPointCollection();
                StylusPointCollection pointView = new StylusPointCollection();

                points.Add(point);

                CurrentPoints.Add(id, points);
                PointSampler.Add(id, pointToShow);

                Stroke newStroke = CreateStroke(points);

                if (StrokeBuffer.ContainsKey(id))
                {
                    StrokeBuffer[id].Add(newStroke);
                }
                else
                {
                    StrokeBuffer.Add(id, new List<Stroke>() { newStroke });
                }
                // Preview strokes are shown only while more than one pointer is active.
                if(CurrentPoints.Count > 1)
                {
                    Strokes.Add(newStroke);
                }                
            }
        }

        /// <summary>
        /// Copies the individual drawing attributes from DefaultDrawingAttributes; returns null if
        /// building the stroke throws.
        /// </summary>
        private Stroke CreateStroke(StylusPointCollection points)
        {
            try
            {
                var stroke = new Stroke(points);
                stroke.DrawingAttributes.Color = DefaultDrawingAttributes.Color;
                stroke.DrawingAttributes.Width = DefaultDrawingAttributes.Width;
                stroke.DrawingAttributes.Height = DefaultDrawingAttributes.Height;
                stroke.DrawingAttributes.StylusTip = DefaultDrawingAttributes.StylusTip;
                stroke.DrawingAttributes.StylusTipTransform = DefaultDrawingAttributes.StylusTipTransform;
                stroke.DrawingAttributes.IsHighlighter = DefaultDrawingAttributes.IsHighlighter;
                return stroke;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            return null;
        }

        private void HandleStrokeMove(int id, Point p, object source)
        {
            // we got a move before a down
            if (CurrentPoints.ContainsKey(id) && StrokeBuffer.ContainsKey(id))
            {
                StylusPoint point = new StylusPoint(p.X, p.Y);
                // Rollover: at 26 points (indices 0–25), indices 21–25 start the new segment and
                // four removals leave 0–21, so old and new segments share point 21 and the fitted
                // curves join.
                if (CurrentPoints[id].Count > 25)
                {                    
                    StylusPointCollection newCollection = new StylusPointCollection();
                    newCollection.Add(CurrentPoints[id][(CurrentPoints[id].Count - 5)]);
                    newCollection.Add(CurrentPoints[id][(CurrentPoints[id].Count - 4)]);
                    newCollection.Add(CurrentPoints[id][(CurrentPoints[id].Count - 3)]);
                    newCollection.Add(CurrentPoints[id][(CurrentPoints[id].Count - 2)]);
                    newCollection.Add(CurrentPoints[id][(CurrentPoints[id].Count - 1)]);

                    CurrentPoints[id].RemoveAt(CurrentPoints[id].Count - 1);
                    CurrentPoints[id].RemoveAt(CurrentPoints[id].Count - 1);
                    CurrentPoints[id].RemoveAt(CurrentPoints[id].Count - 1);
                    CurrentPoints[id].RemoveAt(CurrentPoints[id].Count - 1);

                    // The shortened old segment is fitted with tolerance 1.0 and its points are
                    // appended to the sampler.
                    PointSampler[id].Add(FitCurves.FitCurve(CurrentPoints[id], 1.0));
                    CurrentPoints[id] = newCollection;

                    // convert the current strokes to a curve
                    Stroke newStroke = CreateStroke(newCollection);
                    StrokeBuffer[id].Add(newStroke);
                    if(CurrentPoints.Count > 1)
                    {
                        Strokes.Add(newStroke);
                    }
                }
                int currentIndex = CurrentPoints[id].Count;
                // The new point is added after any rollover, so a fresh segment starts with six
                // points.
                CurrentPoints[id].Add(point);
            }
        }

        private void HandleStrokeFinish(int id, Point p)
        {
            try
            {
                // sometimes we get a finish before a move
                if (CurrentPoints.ContainsKey(id))
                {
                    // convert the current strokes to a curve

                    CurrentPoints[id] = FitCurves.FitCurve(CurrentPoints[id], 1.0);
                    PointSampler[id].Add(CurrentPoints[id]);
                    Stroke newStroke = CreateStroke(PointSampler[id]);

                    // The stroke of FirstTouchId is not raised; finishing it only clears
                    // FirstTouchId.
                    if (id != FirstTouchId)
                    {
                        OnStrokeCollected(new InkCanvasStrokeCollectedEventArgs(newStroke));
                    }
                    else {
                        FirstTouchId = -1;
                    }
                    
                    CurrentPoints.Remove(id);
                    PointSampler.Remove(id);

                    //remove the last stroke 
                    List<Stroke> strokesToRemove = StrokeBuffer[id];
                    StrokeBuffer.Remove(id);



                    if (DeleteStrokeOnRelease)
                    {
                        // The worker sleeps 20 ms off the UI thread, then posts the removal to the
                        // dispatcher so UI collections are changed on their own thread.
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += delegate
                        {
                            Thread.Sleep(20);
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                foreach (Stroke stroke in strokesToRemove)
                                {
                                    Strokes.Remove(stroke);
                                }

                                // When no pointer is active any more, ClearStrokes empties the
                                // canvas and every buffer.
                                if (CurrentPoints.Count == 0)
                                {
                                    ClearStrokes();
                                }
                            }));
                        };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch(Exception ex)
            {                
                Console.WriteLine("Threading problem related Exception handled in HandleStrokeFunction" + ex.Message);
            }
            // Once every pointer has finished, the next begin records a new first id.
            if(CurrentPoints.Count == 0) {
                FirstTouchId = -1;
            }
        }

        /// <summary>
        /// Removes every stroke on the canvas, not only previews, along with all buffered preview
        /// lists.
        /// </summary>
        public void ClearStrokes()
        {
            Strokes.Clear();
            StrokeBuffer.Clear();
        }
    }
}
