/*
 * A protractor tool control that draws arcs and lets the user turn itself and its angle arm. A
 * press on RulerCatchForm starts an arc at the pointer's angle around the rotation center. Later
 * mouse moves on the parent window extend it one degree at a time. Mouse up shifts the arc's
 * points to start at 0,0, moves the path back into place, freezes it and raises CircleRefRendered.
 * The drag thumbs go through HandleRotate, which turns the whole control (tracked in
 * CurrFullAngle) or only the arm (tracked in CurrAngle and shown as text). ParentWindow must be
 * set before any drawing events arrive.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.WPF.Controls.Buttons;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
	/// <summary>
	/// Interaction logic for Protractor.xaml
	/// </summary>
	public partial class Protractor : TELVAREN.WPF.Controls.ClosableControl
	{
		/// <summary>
		/// CircleGeo, CircleFigure and CirclePath hold the arc being drawn; a non-null CircleFigure
		/// marks a draw in progress, from the press until mouse up.
		/// </summary>
		private PathGeometry CircleGeo;
		private PathFigure CircleFigure;
		private Path CirclePath;
		private double CurrDrawAngle;
		/// <summary>
		/// Negative, set in Init; multiplying cos and sin by it puts each point on the opposite
		/// side of the center.
		/// </summary>
		private double Radius;
		public bool IsDown;

		private Point StartOffset;
		private Point RotationCenter;
		private Window _ParentWindow;

		/// <summary>
		/// Added to the center's X whenever arc points are computed.
		/// </summary>
		public int Offset;

		public event DropLayerEventHandler CircleRefDropped;
		public event EventHandler<FrameworkElement> CircleRefRendered;

		/// <summary>
		/// CurrAngle is the arm angle shown in the texts; CurrFullAngle is the control's own
		/// rotation in degrees, wrapped below 360 after each increase.
		/// </summary>
		private double CurrAngle = 90.0;
		private double CurrFullAngle = 90.0;
		/// <summary>
		/// Degrees become radians as deg / 360 * Radian360.
		/// </summary>
		private double Radian360 = 2 * Math.PI;

		/// <summary>
		/// Set Parent Window (Top most window) handled events by 
		/// this time.
		/// </summary>
		public Window ParentWindow
		{
			get { return _ParentWindow; }
			// Handlers are removed from the previous window before being attached to the new one,
			// so nothing is subscribed twice; the press handler sits on RulerCatchForm, not on the
			// window.
			set
			{
				if (_ParentWindow != null)
				{
					this.RulerCatchForm.PreviewMouseDown -= _ParentWindow_PreviewMouseDown;
					this._ParentWindow.MouseMove -= _ParentWindow_MouseMove;
					this._ParentWindow.MouseUp -= _ParentWindow_MouseUp;
				}

				this._ParentWindow = value;
				this.RulerCatchForm.PreviewMouseDown += _ParentWindow_PreviewMouseDown;
				this._ParentWindow.MouseMove += _ParentWindow_MouseMove;
				this._ParentWindow.MouseUp += _ParentWindow_MouseUp;

			}
		}

		public Protractor(int offset)
		{
			InitializeComponent();
			this.Offset = offset;
			this.Init();
		}

		private void _ParentWindow_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (this.CircleFigure != null)
			{
				if (this.CircleGeo != null && !this.CircleGeo.IsFrozen)
				{
					// Finds the smallest X and Y over all points and subtracts them so the bounds
					// start at 0,0. Translating the path by minX, minY keeps it in place on
					// screen, e.g. points from (300,120) to (500,250) become (0,0) to (200,130)
					// and move by (300,120).
					double minX = CircleFigure.StartPoint.X, minY = CircleFigure.StartPoint.Y;
					foreach (LineSegment ls in CircleFigure.Segments)
					{
						if (ls.Point.X < minX)
							minX = ls.Point.X;
						if (ls.Point.Y < minY)
							minY = ls.Point.Y;
					}

					foreach (LineSegment ls in CircleFigure.Segments)
					{
						ls.Point = new Point((ls.Point.X - minX), ls.Point.Y - minY);
					}
					this.CircleFigure.StartPoint = new Point(
						(CircleFigure.StartPoint.X - minX),
						(CircleFigure.StartPoint.Y - minY)
					);
					// Base size is stored after the shift, so it is the arc's own extent.
					UIElementProperties.SetBaseWidth(CirclePath, CirclePath.Data.Bounds.Width);
					UIElementProperties.SetBaseHeight(CirclePath, CirclePath.Data.Bounds.Height);

					TransformHelper.Transform(CirclePath, minX, minY);
					CirclePath.CacheMode = new BitmapCache();
					// Freezing comes after every point edit; the IsFrozen check above means a
					// figure is only processed once.
					this.CircleGeo.Freeze();
					UIElementProperties.SetIsElementRendered(CirclePath, true);
					if (this.CircleRefRendered != null)
						this.CircleRefRendered(this, CirclePath);
				}
				// Clearing the figure ends the draw, so later moves add nothing.
				this.CircleFigure = null;
			}
		}

		private void _ParentWindow_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.CircleFigure != null)
			{
				if (Parent == null)
				{
					return;
				}
				Point mouseAt = e.GetPosition(Parent as IInputElement);
				double nextAngle = CalcDrawAngle(mouseAt);

				// reqDiff is the number of degrees to extend. Past 180 the pointer has left the
				// half-circle: a jump over 180 goes back to 0, otherwise the arc runs to 180. E.g.
				// at 170 with next 190, reqDiff 20 becomes 10; at 10 with next 350, reqDiff 340
				// becomes -10.
				double reqDiff = nextAngle - CurrDrawAngle;
				if (nextAngle > 180)
				{
					if (reqDiff > 180.0)
					{
						reqDiff = -CurrDrawAngle;
					}
					else
					{
						reqDiff = 180 - CurrDrawAngle;
					}
				}
				sbyte modifier = 1;
				if (reqDiff < 0)
					modifier = -1;
				// Adding CurrFullAngle makes the arc follow the control's rotation.
				double startAngle = (this.CurrFullAngle + this.CurrDrawAngle - 90.0);
				Point center = this.RenderTransform.Transform(this.RotationCenter);
				center = new Point(center.X + Offset, center.Y);
				// The loop runs once per whole degree, rounding up; reqDiff 2.5 gives points at
				// startAngle, +1 and +2 in the direction of modifier. CurrDrawAngle still advances
				// by the exact reqDiff.
				for (int i = 0; i < Math.Abs(reqDiff); i++)
				{
					Point p = new Point(Math.Cos((startAngle + i * modifier) / 360.0 * Radian360) * this.Radius + center.X,
						Math.Sin((startAngle + i * modifier) / 360.0 * Radian360) * this.Radius + center.Y);
					this.CircleFigure.Segments.Add(new LineSegment(p, true));
				}
				this.CircleGeo.FillRule = FillRule.EvenOdd;
				this.CurrDrawAngle += reqDiff;
			}
		}

		private void _ParentWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (Parent == null)
			{
				return;
			}
			Point mouseAt = e.GetPosition(Parent as IInputElement);

			// Presses whose angle is above 180 start no drawing.
			this.CurrDrawAngle = CalcDrawAngle(mouseAt);
			if (this.CurrDrawAngle > 180.0)
			{
				return;
			}

			this.CircleGeo = new PathGeometry();

			this.CirclePath = new Path();
			this.CirclePath.Data = this.CircleGeo;
			this.CirclePath.Stroke = Brushes.Black;

			this.CircleFigure = new PathFigure();
			this.CircleGeo.Figures.Add(this.CircleFigure);

			// The empty path is handed out through CircleRefDropped and marked as not rendered;
			// receivers hold it while it grows.
			UIElementProperties.SetIsElementRendered(CirclePath, false);
			if (this.CircleRefDropped != null)
				this.CircleRefDropped(this, new DropLayerEventArgs(CirclePath));

			// A dot of radius 0.2 built at circleBase is moved by center minus circleBase so it
			// lands on the rotation center.
			Point circleBase = new Point(20, 20);
			Point center = this.RenderTransform.Transform(this.RotationCenter);
			center = new Point(center.X + Offset, center.Y);
			double startAngle = (this.CurrFullAngle + this.CurrDrawAngle - 90.0);
			Point p = new Point(Math.Cos(startAngle / 360.0 * Radian360) * this.Radius + center.X,
				Math.Sin(startAngle / 360.0 * Radian360) * this.Radius + center.Y);
			this.CircleFigure.StartPoint = p;
			this.CircleFigure.Segments.Add(new LineSegment(p, true));

			EllipseGeometry eg = new EllipseGeometry(circleBase, 0.2, 0.2);
			eg.Freeze();
			Path pth = new Path();
			pth.Stroke = Brushes.Black;
			pth.Data = eg;
			TransformHelper.Transform(pth, center.X - circleBase.X, center.Y - circleBase.Y);
			if (this.CircleRefDropped != null)
				this.CircleRefDropped(this, new DropLayerEventArgs(pth));

			// Marks the press handled so it is not routed further.
			e.Handled = true;
		}

		/// <summary>
		/// Calc draw angle.
		/// </summary>
		/// <remarks>
		/// Calcurate angle by original angle of this and <paramref name="mousepos"/>.
		/// </remarks>
		/// <param name="mousepos">Mouse position.(Parent coordinate)</param>
		/// <returns>Angle</returns>
		private double CalcDrawAngle(Point mousepos)
		{
			// The reference point lies 200 units right of the center. Both points go through
			// RenderTransform, so the angle is measured against the control's current rotation,
			// then offset by 180.
			Point ofsetPos = this.RenderTransform.Transform(new Point(this.RotationCenter.X + 200.0, this.RotationCenter.Y));
			Point c = this.RenderTransform.Transform(this.RotationCenter);

			return 180.0 + GeometryHelper.GetRotateAngle(c, ofsetPos, new Vector(mousepos.X - ofsetPos.X, mousepos.Y - ofsetPos.Y));
		}

		private void Init()
		{
			// E.g. Width 500 gives -230.
			this.Radius = -(Width / 2.0 - 20.0);
			this.RotationCenter = new Point(Width / 2.0, 247);

			AngleThumb.Icon = ThumbIcon.Scale;
			RotateThumb.Icon = ThumbIcon.Rotate;

			double renderScale = 1.1;

			// These parts are cached as bitmaps at 1.1 scale.
			this.L100_80_Copy16.CacheMode = new BitmapCache(renderScale);
			this.AngleLine10_Copy1.CacheMode = new BitmapCache(renderScale);
			this.AngleLine10_Copy3.CacheMode = new BitmapCache(renderScale);
			this.AngleLine10_long.CacheMode = new BitmapCache(renderScale);
			this.AngleLine10_short.CacheMode = new BitmapCache(renderScale);
			this.AngleLine10_short2.CacheMode = new BitmapCache(renderScale);
			this.AngleLine11_short.CacheMode = new BitmapCache(renderScale);
			this.AngleLine11_short2.CacheMode = new BitmapCache(renderScale);
			this.AngleLines10.CacheMode = new BitmapCache(renderScale);

			this.RotateThumb.DragStarted += RotateThumb_DragStarted;
			this.AngleThumb.DragStarted += AngleThumb_DragStarted;
			// For one configured brand value the label is made invisible.
			if (ConfigurationSettings.GetInstance().CurrentBrand == IntelliSpace_Brand.SyvoMex)
			{
				TELVARENLabel.Opacity = 0;
			}
		}

		private void AngleThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			// StartOffset keeps where in the thumb the drag began; HandleRotate uses it to rebuild
			// the start point.
			StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);
		}

		private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			StartOffset = new Point(e.HorizontalOffset, e.VerticalOffset);
		}

		/// <summary>
		/// In horizontal mode the turn is about RotationCenter, with a start point taken from
		/// RotateThumb's margins. Otherwise it is about (15, Height-30) of the target, taken from
		/// AngleThumb. With updateText the angle is clamped so CurrAngle stays within 0 to 180.
		/// E.g. CurrAngle 175 and ang 10 give 5. Returns the angle applied.
		/// </summary>
		private double HandleRotate(FrameworkElement target, Vector dragV, bool isHorizonzal, int offset, bool updateText)
		{
			Point c = RotationCenter;
			Point startPt = default(Point);
			if (isHorizonzal)
			{
				startPt = new Point(
					this.Width - (this.RotateThumb.Margin.Right + StartOffset.X),
					(this.RotateThumb.Margin.Top - this.RotateThumb.Margin.Bottom) + StartOffset.Y);
			}
			else
			{
				c = new Point(15.0, target.Height - 30.0);
				startPt = new Point(StartOffset.X, this.AngleThumb.Margin.Top + StartOffset.Y);
			}

			double ang = GeometryHelper.GetRotateAngle(c, startPt, dragV);	// calc rotation angle.
			if (updateText)
			{
				if (this.CurrAngle + ang < 0.0)		// reqest 0.0° - 180.0°
					ang = -this.CurrAngle;
				if (this.CurrAngle + ang > 180.0)
					ang = 180.0 - this.CurrAngle;
			}

			if (isHorizonzal)
			{
				// Only the whole-control turn needs its center converted by the current transform.
				c = this.RenderTransform.Transform(c);
			}

			TransformHelper.Transform(target, 0, 0, ang, 1, 1, c);

			if (updateText)
			{
				// CurrAngle is read back from the target's transform plus 90. The two texts show
				// it and its distance from 180, e.g. 120 gives "120°" and "60°".
				this.CurrAngle = GeometryHelper.GetAngleFrom(target) + 90.0;
				if (this.CurrAngle >= 360.0)
				{
					this.CurrAngle -= 360.0;
				}

				this.AngleText2.Text = Math.Round(this.CurrAngle, 0).ToString() + "°";
				this.AngleText.Text = Math.Abs(Math.Round(this.CurrAngle - 180.0, 0)).ToString() + "°";
			}

			// Only turns of the control itself update CurrFullAngle, which arc drawing uses.
			if (target == this)
			{
				this.CurrFullAngle += ang;
				if (this.CurrFullAngle >= 360.0)
					this.CurrFullAngle -= 360.0;
			}

			return ang;
		}

		private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			HandleRotate(this, new Vector(e.HorizontalChange, e.VerticalChange), true, 0, false);
		}

		private void AngleThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			HandleRotate(AngleControl, new Vector(e.HorizontalChange, e.VerticalChange), false, 0, true);
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void FlipBtn_Click(object sender, RoutedEventArgs e)
		{
			// Flips by turning 180 degrees about the on-screen center, with the same wrap of
			// CurrFullAngle.
			TransformHelper.Transform(this, 0.0, 0.0, 180.0, 1.0, 1.0, this.RenderTransform.Transform(RotationCenter));

			this.CurrFullAngle += 180.0;
			if (this.CurrFullAngle >= 360.0)
				this.CurrFullAngle -= 360.0;
		}

		/// <summary>
		/// Click and touch on the close button both close the control, as does the menu item.
		/// </summary>
		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void CloseBtn_TouchUp(object sender, TouchEventArgs e)
		{
			this.Close();
		}

	}
}
