/*
 * Undoable manipulation of an element. It stores one ManipulationDelta and applies it through
 * TransformHelper, using TransformGroup when the element is a GroupCanvas. An optional origin is
 * forwarded to TransformHelper, with the point (-1, -1) meaning no origin. Undo builds the inverse
 * delta and applies it through the same path.
 */
using System;
using System.Windows.Input;
using System.Windows;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class TransformCommand : INCommand
    {
        public CommandTypes Type
        {
            get
            {
                return CommandTypes.Transform;
            }
        }

        private UIElement _Element;
        public UIElement Element
        {
            get { return _Element; }
            set { _Element = value; }
        }

        private ManipulationDelta _DeltaManipulation;
        public ManipulationDelta DeltaManipulation
        {
            get { return _DeltaManipulation; }
            set { _DeltaManipulation = value; }
        }

        /// <summary>
        /// Execute treats the origin as set only when neither coordinate is -1, so (-1, 5) also
        /// counts as no origin.
        /// </summary>
        private Point Origin;

        public TransformCommand(UIElement element, ManipulationDelta delta) : this(element, delta, new Point(-1, -1)) {

        }

        public TransformCommand(UIElement element, ManipulationDelta delta, Point origin) {
            this.Element = element;
            this.DeltaManipulation = delta;
            this.Origin = origin;
        }

        public void Execute()
        {
            this.Execute(this.DeltaManipulation);
        }

        /// <summary>
        /// Public so that a delta other than the stored one can be applied, as UnExecute does with
        /// the inverse.
        /// </summary>
        public void Execute(ManipulationDelta delta)
        {
            if (this.Origin.X != -1 && this.Origin.Y != -1)
            {
                if (this.Element is GroupCanvas)
                {
                    TransformHelper.TransformGroup(this.Element as GroupCanvas, delta, this.Origin);
                }
                else
                {
                    TransformHelper.Transform(this.Element, delta, this.Origin);
                }
            }
            else
            {
                if (this.Element is GroupCanvas)
                {
                    TransformHelper.TransformGroup(this.Element as GroupCanvas, delta);
                }
                else
                {
                    TransformHelper.Transform(this.Element, delta);
                }
            }
        }

        public void UnExecute()
        {
            // Translation and rotation are negated, scale is inverted and expansion is passed as
            // is. For example, translation (30, -10), rotation 15 and scale (2, 0.5) become (-30,
            // 10), -15 and (0.5, 2).
            ManipulationDelta invDelta = new ManipulationDelta(new Vector(-this.DeltaManipulation.Translation.X, -this.DeltaManipulation.Translation.Y),
                                                              -this.DeltaManipulation.Rotation,
                                                               new Vector(1 / (this.DeltaManipulation).Scale.X, 1 / this.DeltaManipulation.Scale.Y),
                                                               this.DeltaManipulation.Expansion);

            this.Execute(invDelta);
        }

        public String getCommandObjCodeString()
        {
            return null;
        }

        public INCommand getINCommadFromObjCodeString(String objCode)
        {
            return null;
        }
    }
}
