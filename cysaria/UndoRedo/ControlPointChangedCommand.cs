/*
 * Records one control-point move on a polygon or ellipse so an undo stack can replay it. Execute
 * applies the stored offset through ShapeEditLayer.MovePoint, and UnExecute applies the negated
 * offset. The command cannot be turned into an object-code string or rebuilt from one.
 */
using System;
using System.Windows;
using System.Windows.Shapes;

using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo
{
	public class ControlPointChangedCommand : INCommand
	{
		Shape TargetShape;
		Point Delta;
		int PointIndex;
		public CommandTypes Type
		{
			get { return CommandTypes.ChangeControlPoint; }
		}

		public ControlPointChangedCommand(Shape targetShape, Point delta, int pointindex)
		{
			this.TargetShape = targetShape;
			// Delta and index are stored only for an ellipse, or for a polygon with more points
			// than pointindex; otherwise they keep their defaults, a (0,0) delta and index 0.
			if (TargetShape != null && TargetShape is Polygon && (TargetShape as Polygon).Points.Count > pointindex || TargetShape is Ellipse)
			{
				this.Delta = delta;
				this.PointIndex = pointindex;
			}
		}

		public void Execute()
		{
			if (TargetShape != null)
			{
				ShapeEditLayer.MovePoint(TargetShape, PointIndex, Delta);
			}
		}

		public void UnExecute()
		{
			if (TargetShape != null)
			{
				// Each axis is negated, so a recorded delta of (5,-3) is reversed with (-5,3).
				ShapeEditLayer.MovePoint(TargetShape, PointIndex, new Point(-Delta.X, -Delta.Y));
			}
		}

		public string getCommandObjCodeString()
		{
			throw new NotSupportedException();
		}

		public INCommand getINCommadFromObjCodeString(string objCode)
		{
			throw new NotSupportedException();
		}

	}
}
