/*
 * Implements a compass widget with two legs, Radius1 and Radius2, worked by three thumbs. The
 * rotate thumb turns the whole control about the left leg's tip, so that tip stays planted. The
 * scale thumb opens or closes the legs about a hinge and sets Radius. The draw thumb rotates the
 * same way while appending one point per whole degree to a path, which is handed out through
 * CircleRefDropped when the drag starts and frozen and announced through CircleRefRendered when it
 * completes. Rotate and draw both feed the shared CurrentAngle readout, and IsFlipped mirrors the
 * X coordinates each handler computes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
	/// <summary>
	/// Interaction logic for Compass.xaml
	/// </summary>
	public partial class Compass : ClosableControl
	{
		/// <summary>
		/// Leg tips in the control's local coordinates, set once in Init from Width and Height;
		/// handlers pass them through the leg's RenderTransform and then the control's to find
		/// their position in the parent.
		/// </summary>
		private Point LeftLeg;
		private Point RightLeg;		

		/// <summary>
		/// Starts at 130 and is overwritten by HandleScale with the measured tip-to-tip distance;
		/// DrawThumb_DragDelta uses it as the circle radius.
		/// </summary>
		private double Radius = 130; //radius at 0 degree
		/// <summary>
		/// Both are reset in HandleScaleStart and accumulated over one scale drag.
		/// </summary>
		private double CurrentScaleAngle = 0;
		private Vector CurrentScaleDistance = new Vector();

		/// <summary>
		/// The circle being drawn: created in DrawThumb_DragStarted, filled in DrawThumb_DragDelta
		/// and frozen in DrawThumb_DragCompleted, so a non-null, unfrozen CircleGeo marks a drawing
		/// in progress.
		/// </summary>
		PathGeometry CircleGeo;
		PathFigure CircleFigure;
		Path CirclePath;

		/// <summary>
		/// CurrentAngle is the running rotation in degrees; LastAngle is the value last written to
		/// AngleT.
		/// </summary>
		private double CurrentAngle;
		private double LastAngle;

		/// <summary>
		/// Grab point inside the thumb, recorded on DragStarted by the rotate and draw thumbs and
		/// used to locate the dragged handle.
		/// </summary>
		private Point StartOffset;

		public event DropLayerEventHandler CircleRefDropped;
		public event EventHandler<FrameworkElement> CircleRefRendered;

		private bool IsFlipped = false;

		/// <summary>
		/// Offset must be set before Init; it is added to the X of every drawn point and of the
		/// centre marker.
		/// </summary>
		public Compass(int offset)
		{
			InitializeComponent();
			Offset = offset;
			Init();
		}

		/// <summary>
		/// Stay null until ShowDebugLines runs; both drag handlers test l1 before updating them.
		/// </summary>
		Line l1;
		Line l2;
		Line l3;

		public void ShowDebugLines(Panel parent)
		{
			l1 = new Line();
			l2 = new Line();
			l3 = new Line();

			l1.Stroke = Brushes.Red;
			l2.Stroke = Brushes.Blue;
			l3.Stroke = Brushes.Green;

			l1.StrokeThickness = 2;
			l2.StrokeThickness = 2;
			l3.StrokeThickness = 2;

			parent.Children.Add(l1);
			parent.Children.Add(l2);
			parent.Children.Add(l3);
		}

		private void Init()
		{
			//icons of the thumbs
			this.ScaleThumbRight.Icon = ThumbIcon.Scale;
			this.RotateThumb.Icon = ThumbIcon.Rotate;
			this.DrawThumb.Icon = ThumbIcon.Pen;

			// Reads Width and Height, so it relies on InitializeComponent having set them from the
			// XAML.
			this.LeftLeg = new Point(5, this.Height + 2);
			this.RightLeg = new Point(this.Width - 5, this.Height + 3);

			//events
			this.RotateThumb.DragStarted += RotateThumb_DragStarted;
			this.RotateThumb.DragDelta += RotateThumb_DragDelta;

			this.ScaleThumbRight.DragDelta += ScaleThumbRight_DragDelta;
			this.ScaleThumbRight.DragStarted += ScaleThumbRight_DragStarted;

			this.DrawThumb.DragDelta += DrawThumb_DragDelta;
			this.DrawThumb.DragStarted += DrawThumb_DragStarted;
			this.DrawThumb.DragCompleted += DrawThumb_DragCompleted;
		}

		private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
		{		
			this.StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);
		}

		/// <summary>
		/// Finds the pivot (left tip) and the grabbed handle (RightLegGrid margin plus thumb margin
		/// plus grab offset, through Radius1's transform). It then gets an angle from those two
		/// points and the drag delta, and rotates the control by it about the left tip's position
		/// in the parent.
		/// </summary>
		private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			Point fmLeftLeg = this.Radius2.RenderTransform.Transform(this.LeftLeg);
			Point fmRightLeg = this.Radius1.RenderTransform.Transform(
				new Point(
				this.RightLegGrid.Margin.Left + this.RotateThumb.Margin.Left + this.StartOffset.X,
				this.RightLegGrid.Margin.Top + this.RotateThumb.Margin.Top + this.StartOffset.Y)
				);

			// Mirrors X across the control's width to match the horizontal flip FlipControl
			// applied to the control.
			if (this.IsFlipped)
			{
				fmLeftLeg = new Point(this.Width - fmLeftLeg.X, fmLeftLeg.Y);
				fmRightLeg = new Point(this.Width - fmRightLeg.X, fmRightLeg.Y);
			}

			Point delta = new Point(e.HorizontalChange, e.VerticalChange);

			//Debug Lines
			if (this.l1 != null)
			{
				Point p11 = this.RenderTransform.Transform(fmLeftLeg);
				Point p22 = this.RenderTransform.Transform(fmRightLeg);
				Point deltaTransformedP = delta;

				Point p21 = new Point(p22.X + deltaTransformedP.X, p22.Y + deltaTransformedP.Y);
				Vector deltaM = Vector.Add(new Vector(p11.X + p22.X - p11.X, p11.Y + p22.Y - p11.Y), new Vector(deltaTransformedP.X, deltaTransformedP.Y));

				this.l1.X1 = p11.X;
				this.l1.Y1 = p11.Y;
				this.l1.X2 = p22.X;
				this.l1.Y2 = p22.Y;

				this.l2.X1 = p22.X;
				this.l2.Y1 = p22.Y;
				this.l2.X2 = p21.X;
				this.l2.Y2 = p21.Y;

				this.l3.X1 = p11.X;
				this.l3.Y1 = p11.Y;
				this.l3.X2 = deltaM.X;
				this.l3.Y2 = deltaM.Y;
			}

			double angle = GeometryHelper.GetRotateAngle(fmLeftLeg, fmRightLeg, new Vector(delta.X, delta.Y));
			Point pg = (Point)this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(this.LeftLeg));
			TransformHelper.Transform(this, 0, 0, angle, 1.0, 1.0, pg);

			UpdateAngleText(angle);
		}

		/// <summary>
		/// Wraps once into range: 359 plus 3 gives 362, which becomes 2. The text changes only when
		/// the rounded value differs, so 10.2 followed by 10.4 leaves "10°" untouched; LastAngle is
		/// updated inside that assignment.
		/// </summary>
		private void UpdateAngleText(double angle)
		{
			this.CurrentAngle += angle;

			if (this.CurrentAngle > 360)
				this.CurrentAngle -= 360;
			else
				if (this.CurrentAngle < 0)
					this.CurrentAngle += 360;

			if (Math.Round(Math.Abs(this.CurrentAngle)) != Math.Round(Math.Abs(this.LastAngle)))
			{
				this.AngleT.Text = Math.Round(this.LastAngle = this.CurrentAngle, 0) + "°";
			}
		}

		private void ScaleThumbRight_DragDelta(object sender, DragDeltaEventArgs e)
		{
			HandleScale(new Point(e.HorizontalChange, e.VerticalChange));
		}

		private void ScaleThumbRight_DragStarted(object sender, DragStartedEventArgs e)
		{
			HandleScaleStart();
		}

		private void HandleScaleStart()
		{
			this.CurrentScaleAngle = 0;
			this.CurrentScaleDistance = new Vector();
		}

		private void HandleScale(Point delta)
		{
			// The hinge at (Width/2, 88) in local coordinates; both legs rotate about it.
			Point middlePoint = new Point(this.Width / 2, 88);
			Point Right = this.RightLeg;
			Point Left = this.LeftLeg;

			Point t = this.RenderTransform.Transform(middlePoint);
			Point fmRight = this.RenderTransform.Transform(this.Radius1.RenderTransform.Transform(Right));
			Point fmLeft = this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(Left));

			// The current opening angle between the two tips, seen from the hinge in parent
			// coordinates.
			Vector v1 = new Vector(fmRight.X - t.X, fmRight.Y - t.Y);
			Vector v2 = new Vector(fmLeft.X - t.X, fmLeft.Y - t.Y);
			double currentAngle = Vector.AngleBetween(v1, v2);

			Point tmpR = new Point(fmRight.X - delta.X / 2, fmRight.Y - delta.Y);
			Point tmpL = new Point(fmLeft.X + delta.X / 2, fmLeft.Y + delta.Y);
			Vector v1a = new Vector(tmpR.X - t.X, tmpR.Y - t.Y);
			Vector v2a = new Vector(tmpL.X - t.X, tmpL.Y - t.Y);
			double futureAngle = Vector.AngleBetween(v1a, v2a);

			// The tip-to-tip distance before this step.
			double futureDistance = new Vector(fmRight.X - fmLeft.X, fmRight.Y - fmLeft.Y).Length;

			double multiplier = 1;
			if (this.IsFlipped)
				multiplier = -1;

			// Keeps the distance after the step within 7..503, reversing the sign of delta.X when
			// flipped; for example, a distance of 500 with delta.X of 10 clamps delta.X to 3.
			// delta.Y is not clamped.
			if (futureDistance + delta.X * multiplier >= 503)
				delta.X = (503 - futureDistance) * multiplier;
			if (futureDistance + delta.X * multiplier <= 7)
				delta.X = (7 - futureDistance) * multiplier;
			// Recomputed with the clamped delta, moving each tip by half of delta.X in opposite
			// directions.
			futureAngle = Vector.AngleBetween(new Vector(fmRight.X - delta.X / 2 - t.X, fmRight.Y - delta.Y - t.Y), new Vector(fmLeft.X + delta.X / 2 - t.X, fmLeft.Y + delta.Y - t.Y));


			double delta1Angle = futureAngle - currentAngle;
			this.CurrentScaleAngle += delta1Angle;

			// Splits the change in angle evenly between the legs, with opposite signs, so the
			// hinge stays centred.
			TransformHelper.Transform(this.Radius1, 0, 0, (delta1Angle / 2), 1.0, 1.0, middlePoint);
			TransformHelper.Transform(this.Radius2, 0, 0, (delta1Angle / 2) * -1.0, 1.0, 1.0, middlePoint);

			// Rotating Radius2 moved the left tip; the control is translated by the difference so
			// that tip returns to where it was.
			tmpL = this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(Left));
			Vector delta2 = new Vector(fmLeft.X - tmpL.X, fmLeft.Y - tmpL.Y); //translate back	
			TransformHelper.Transform(this, new ManipulationDelta(delta2, 0, new Vector(1.0, 1.0), new Vector(1.0, 1.0)), middlePoint);

			// The thumbs get the negative half angle, opposite to Radius1's turn.
			TransformHelper.Transform(this.RotateThumb, 0, 0, -(delta1Angle / 2), 1.0, 1.0);
			TransformHelper.Transform(this.ScaleThumbRight, 0, 0, -(delta1Angle / 2), 1.0, 1.0);
			TransformHelper.Transform(this.DrawThumb, 0, 0, -(delta1Angle / 2), 1.0, 1.0);

			this.CurrentScaleDistance = Vector.Add(this.CurrentScaleDistance, delta2);

			// Radius is measured again after the transforms, and the cm text is replaced only when
			// the string changes.
			fmRight = this.RenderTransform.Transform(this.Radius1.RenderTransform.Transform(Right));
			fmLeft = this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(Left));
			Vector vv = new Vector(fmRight.X - fmLeft.X, fmRight.Y - fmLeft.Y);
			this.Radius = vv.Length;

			string l = Math.Round(this.Radius / StaticHelper.PointsPerCm, 1) + " cm";

			if (l != this.DistanceT.Text)
				this.DistanceT.Text = l;
		}

		/// <summary>
		/// The CircleGeo checks skip work when no drawing was started or it was already finalised.
		/// Every point is shifted so the bounds start at (0,0), and the Path is translated back by
		/// the same amount so it stays in place on screen. The path is then cached, frozen and
		/// announced. The foreach cast holds because DragDelta only adds LineSegments.
		/// </summary>
		private void DrawThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			//if paths are complete create a static (frozen) version that has no uselesss transform elemnts

			if (CircleGeo != null && !CircleGeo.IsFrozen)
			{
				Rect r = CircleGeo.Bounds;

				//recalc points so it starts at 0 0
				Point beginP = CircleFigure.StartPoint;
				CircleFigure.StartPoint = new Point(beginP.X - r.X, beginP.Y - r.Y);

				foreach (LineSegment l in CircleFigure.Segments)
				{
					Point p = l.Point;
					l.Point = new Point(p.X - r.X, p.Y - r.Y);
				}

				UIElementProperties.SetBaseWidth(CirclePath, CirclePath.Data.Bounds.Width);
				UIElementProperties.SetBaseHeight(CirclePath, CirclePath.Data.Bounds.Height);

				TransformHelper.Transform(this.CirclePath, r.X, r.Y);
				CirclePath.CacheMode = new BitmapCache();
				CircleGeo.Freeze();

				UIElementProperties.SetIsElementRendered(this.CirclePath, true);

				if (this.CircleRefRendered != null)
					this.CircleRefRendered(this, this.CirclePath);
			}
		}

		/// <summary>
		/// Each drag starts a fresh path and raises CircleRefDropped before any points exist, so
		/// the listener hosts it while segments stream in; it stays marked as not rendered until
		/// DragCompleted.
		/// </summary>
		private void DrawThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);

			this.CircleGeo = new PathGeometry();
			this.CirclePath = new Path();
			this.CirclePath.Data = this.CircleGeo;
			this.CirclePath.Stroke = Brushes.Black;

			this.CircleFigure = new PathFigure();
			this.CircleGeo.Figures.Add(CircleFigure);

			UIElementProperties.SetIsElementRendered(this.CirclePath, false);
			if (this.CircleRefDropped != null)
				this.CircleRefDropped(this, new DropLayerEventArgs(this.CirclePath));


			//Draw an circle marker something like it
			Point pm = new Point(20, 20);
			EllipseGeometry dot = new EllipseGeometry(pm, 0.2,0.2);
			dot.Freeze();
			Path p = new Path();
			p.Stroke = Brushes.Black;
			p.Data = dot;

			Point orgP = this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(new Point(this.LeftLeg.X, this.LeftLeg.Y)));
			orgP = new Point(orgP.X+Offset,orgP.Y);

			TransformHelper.Transform(p, orgP.X - pm.X, orgP.Y - pm.Y);
			UIElementProperties.SetIsElementRendered(p, true);

			if (this.CircleRefDropped != null)
				this.CircleRefDropped(this, new DropLayerEventArgs(p));
		}

		public int Offset;


		/// <summary>
		/// The handle position is measured from the control's bottom-right corner using the draw
		/// thumb's margins and grab offset. The rotation then proceeds as in RotateThumb_DragDelta.
		/// </summary>
		private void DrawThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			Point fmLeftLeg = this.Radius2.RenderTransform.Transform(this.LeftLeg);
			Point fmRightLeg = this.Radius1.RenderTransform.Transform(
				new Point(
				this.Width + this.DrawThumb.Margin.Left - this.StartOffset.X,
				this.Height - this.DrawThumb.Margin.Bottom - this.StartOffset.Y)
				);

			if (this.IsFlipped)
			{
				fmLeftLeg = new Point(this.Width - fmLeftLeg.X, fmLeftLeg.Y);
				fmRightLeg = new Point(this.Width - fmRightLeg.X, fmRightLeg.Y);
			}

			if (this.l1 != null)
			{
				Point p11 = this.RenderTransform.Transform(fmLeftLeg);
				Point p22 = this.RenderTransform.Transform(fmRightLeg);
				Point deltaTransformedP = new Point(e.HorizontalChange, e.VerticalChange);

				Point p21 = new Point(p22.X + deltaTransformedP.X, p22.Y + deltaTransformedP.Y);
				Vector deltaM = Vector.Add(new Vector(p11.X + p22.X - p11.X, p11.Y + p22.Y - p11.Y), new Vector(deltaTransformedP.X, deltaTransformedP.Y));

				this.l1.X1 = p11.X;
				this.l1.Y1 = p11.Y;
				this.l1.X2 = p22.X;
				this.l1.Y2 = p22.Y;

				this.l2.X1 = p22.X;
				this.l2.Y1 = p22.Y;
				this.l2.X2 = p21.X;
				this.l2.Y2 = p21.Y;

				this.l3.X1 = p11.X;
				this.l3.Y1 = p11.Y;
				this.l3.X2 = deltaM.X;
				this.l3.Y2 = deltaM.Y;
			}

			Vector delta = new Vector(e.HorizontalChange, e.VerticalChange);
			double angle = GeometryHelper.GetRotateAngle(fmLeftLeg, fmRightLeg, delta);
			// Read before the rotation below, so the arc starts at the previous orientation.
			double angleActual = GeometryHelper.GetAngleFrom(this);

			Point pg = (Point)this.RenderTransform.Transform(this.Radius2.RenderTransform.Transform(this.LeftLeg));
			TransformHelper.Transform(this, 0, 0, angle, 1.0, 1.0, pg);

			// Shifts the arc centre by Offset to match the centre marker.
			pg = new Point(pg.X + Offset, pg.Y);

			int delX = 1;
			if (angle < 0)
				delX = -1;

			int flip = 1;
			if (this.IsFlipped)
				flip = -1;


			// Adds one point per whole degree of |angle|, stepping in the angle's direction; an
			// angle of 2.5 gives i = 0, 1, 2, and 0.3 gives one point at angleActual. Degrees are
			// scaled by Radian360/360, and flip negates both offsets from the centre.
			for (int i = 0; i < Math.Abs(angle); i++)
			{
				Point p = new Point(Math.Cos(((angleActual + i * delX) / 360) * StaticHelper.Radian360) * this.Radius * flip + pg.X, Math.Sin(((angleActual + i * delX) / 360) * StaticHelper.Radian360) * this.Radius * flip + pg.Y);

				// The first point of an empty figure also becomes its StartPoint.
				if (this.CircleFigure.Segments.Count == 0)
					this.CircleFigure.StartPoint = p;

				this.CircleFigure.Segments.Add(new LineSegment(p, true));
			}

			this.CircleGeo.FillRule = FillRule.EvenOdd;

			UpdateAngleText(angle);
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The thumbs and texts are flipped inside the already flipped control, so the two
		/// mirrorings cancel for them.
		/// </summary>
		private void FlipBtn_Click(object sender, RoutedEventArgs e)
		{
			this.FlipControl(this);

			this.FlipControl(this.RotateThumb);
			this.FlipControl(this.ScaleThumbRight);
			this.FlipControl(DrawThumb);
			this.FlipControl(DistanceT);
			this.FlipControl(AngleT);

			this.IsFlipped = !this.IsFlipped;
		}

		/// <summary>
		/// Removes the element's rotation, mirrors it on X, then restores the rotation, so the
		/// mirror is taken in the unrotated frame.
		/// </summary>
		private void FlipControl(FrameworkElement e)
		{
			double angle = GeometryHelper.GetAngleFrom(e);
			TransformHelper.Transform(e, 0, 0, -angle, 1.0, 1.0);
			TransformHelper.Transform(e, 0, 0, 0.0, -1.0, 1.0);
			TransformHelper.Transform(e, 0, 0, angle, 1.0, 1.0);
		}

		private void FlipBtn_TouchUp(object sender, TouchEventArgs e)
		{
			// Marks touch-up as handled so it goes no further along the route.
			e.Handled = true;
		}
	}
}
