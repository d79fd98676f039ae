using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    /// <summary>
    /// The Brushcommand is a Commad which changes the Color of a frameworkelement
    /// If the IsFill property is set it changes the Background or Shape.Fill property
    /// If the IsFill property is 0 the Shape.Stroke or Textblock.Forgeround is changed
    /// </summary>
    public class BrushCommand : INCommand
    {
        /// <summary>
        /// is true if its a fill not a Line or Text brush
        /// </summary>
        public Boolean IsFill { get; set; }

        public CommandTypes Type { get { return CommandTypes.Brush; } }

        private FrameworkElement _Receiver;
        private Brush _Brush;
        private Brush _PrevBrush;

        /// <summary>
        /// The Element where the new Brush should apply
        /// </summary>
        public FrameworkElement Receiver
        {
            get { return this._Receiver; }
            set { this._Receiver = value; }
        }
        /// <summary>
        /// The new Brush
        /// </summary>
        public Brush Brush
        {
            get { return this._Brush; }
            set { this._Brush = value; }
        }
        /// <summary>
        /// The old Brush. This property is only for the Undo operation.
        /// </summary>
        public Brush PrevBrush
        {
            get { return this._PrevBrush; }
            set { this._PrevBrush = value; }
        }

        /// <summary>
        /// The caller must read PrevBrush from the receiver before Execute runs, because the
        /// command never reads the current brush itself.
        /// </summary>
        public BrushCommand(FrameworkElement rec, Brush newBrush, Brush prevBrush, Boolean isFill)
        {
            this.IsFill = isFill;
            this.Receiver = rec;
            this.Brush = newBrush;
            this.PrevBrush = prevBrush;
        }

        /// <summary>
        /// Defaults IsFill to false, so shapes get their Stroke changed rather than their Fill.
        /// </summary>
        public BrushCommand(FrameworkElement rec, Brush newBrush, Brush prevBrush) : this(rec, newBrush, prevBrush, false) { }
        /// <summary>
        /// Changes the Brush of the Receiver
        /// </summary>
        public void Execute()
        {
            // Path derives from Shape, so its check must stay above the Shape branch. InkCanvas is
            // not a Panel and needs its own branch. A receiver of any other type is left unchanged
            // without error.
            if (this.Receiver is Panel)
            {
                (this.Receiver as Panel).Background = Brush;
                return;
            }
            if (this.Receiver is Path)
            {
                // IsFill only matters for Path and Shape; Panel, TextBlock and InkCanvas always
                // get the brush on their single colour property.
                if (this.IsFill) { (this.Receiver as Path).Fill = Brush; return; }
                (this.Receiver as Path).Stroke = Brush;
                return;
            }
            if (this.Receiver is TextBlock)
            {
                (this.Receiver as TextBlock).Foreground = Brush;
                return;
            }
            if (this.Receiver is Shape)
            {
                if (this.IsFill) { (this.Receiver as Shape).Fill = Brush; return; }
                (this.Receiver as Shape).Stroke = Brush;
                return;
            }
            if (this.Receiver is InkCanvas)
            {
                (this.Receiver as InkCanvas).Background = Brush;
                return;
            }
        }

        /// <summary>
        /// Sets the PrevBrush at the Receiver
        /// </summary>
        public void UnExecute()
        {
            // This chain must keep the same type order and IsFill handling as Execute, or undo
            // would restore a different property than the one changed. A null PrevBrush clears the
            // property.
            if (this.Receiver is Panel)
            {
                (this.Receiver as Panel).Background = PrevBrush;
                return;
            }
            if (this.Receiver is Path)
            {
                if (this.IsFill) { (this.Receiver as Path).Fill = PrevBrush; return; }
                (this.Receiver as Path).Stroke = PrevBrush;
                return;
            }
            if (this.Receiver is TextBlock)
            {
                (this.Receiver as TextBlock).Foreground = PrevBrush;
                return;
            }
            if (this.Receiver is Shape)
            {
                if (this.IsFill) { (this.Receiver as Shape).Fill = PrevBrush; return; }
                (this.Receiver as Shape).Stroke = PrevBrush;
                return;
            }
            if (this.Receiver is InkCanvas)
            {
                (this.Receiver as InkCanvas).Background = PrevBrush;
                return;
            }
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
