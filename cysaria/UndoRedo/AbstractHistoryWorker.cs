/*
 * Base contract for undo/redo histories. The parameterless Undo and Redo step once. Subclasses
 * record commands through AddDone and raise Done through OnDone.
 */
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using System;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo
{
    public abstract class AbstractHistoryWorker
    {
        public event EventHandler Done;
        public virtual INCommand LastCommand { get; protected set; }
        /// <summary>
        /// The base version only executes the command and does not record it.
        /// </summary>
        public virtual void Do(INCommand command) { command.Execute(); }
        public abstract void Redo(int steps);
        public virtual void Redo() { Redo(1); }
        public abstract void Undo(int steps);
        public virtual void Undo() { Undo(1); }
        public abstract int GetUndoSteps();
        public abstract int GetRedoSteps();

        public abstract void AddDone(INCommand command);

        protected void OnDone(INCommand cmd)
        {
            // The command is passed as the event sender with null args, which is how
            // HistoryLogger.History_Done gets it back.
            if (Done != null) { Done(cmd, null); }
        }
    }
}
