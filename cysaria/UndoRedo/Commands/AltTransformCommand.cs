/*
 * Undoable swap of an element's RenderTransform between the two snapshots in a
 * TransformBeforeAfter. Execute applies the after transform and UnExecute restores the before
 * transform.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using System;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class AltTransformCommand : INCommand
    {
        public TransformBeforeAfter TBA { get; set; }

        public AltTransformCommand(TransformBeforeAfter tba)
        {
            this.TBA = tba;
        }

        public CommandTypes Type { get { return CommandTypes.AltTransform; } }
        
        public void Execute()
        {
            this.TBA.Owner.RenderTransform = this.TBA.TransformAfter;
        }

        public void UnExecute()
        {
            this.TBA.Owner.RenderTransform = this.TBA.TransformBefore;
        }
        /// <summary>
        /// No serialized form is produced, so this command cannot be rebuilt from a string.
        /// </summary>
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
