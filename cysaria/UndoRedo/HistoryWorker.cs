/*
 * Bounded linear undo/redo history: one list holds the commands, and an index marks the last
 * applied one. Entries up to the index can be undone and entries after it can be redone. Recording
 * a new command cuts off the redo tail, and the oldest entry drops once the cap is exceeded.
 */
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo
{
    /// <summary>
    /// The history worker can store an arbitrary number of INCommands and execute them undo and redo like.
    /// </summary>
    public class HistoryWorker : AbstractHistoryWorker, IDisposable
    {
        private List<INCommand> DoneList;
        /// <summary>
        /// When the list reaches 151 entries, index 0 is evicted.
        /// </summary>
        private int storedHistorySteps = 150;
        /// <summary>
        /// Ranges from -1 (nothing applied) to DoneList.Count - 1.
        /// </summary>
        private int CurrCmdIndex = -1;

        private INCommand _lastCommand;
        /// <summary>
        /// Gets the last executed command
        /// </summary>
        public override INCommand LastCommand
        {
            // Within this class only Redo and Undo set this; Do and AddDone leave it unchanged.
            get { return _lastCommand; }
            protected set { _lastCommand = value; }
        }

        public HistoryWorker() : base()
        {
            this.DoneList = new List<INCommand>();
        }

        public override void Do(INCommand command)
        {
            // The command executes before it is recorded, so a command whose Execute throws is
            // never added.
            base.Do(command);
            this.AddDone(command);
        }

        public override void Redo(int steps)
        {
            // Example: with index 1 and five entries, Redo(2) runs entries 2 and 3 and leaves
            // index 3. The Count bound stops the loop early at the end of the list.
            int redosteps = this.CurrCmdIndex + steps;
            for (int i = this.CurrCmdIndex + 1; i <= redosteps && i < this.DoneList.Count; i++)
            {
                this.DoneList[i].Execute();
                _lastCommand = this.DoneList[i];
                this.CurrCmdIndex++;
            }
        }

        public override void Undo(int steps)
        {
            // Example: with index 3, Undo(2) reverts entry 3 and then entry 2 and leaves index 1;
            // the loop stops at entry 0.
            int undosteps = this.CurrCmdIndex - steps;
            for (int i = this.CurrCmdIndex; i > undosteps && i >= 0; i--)
            {
                this.DoneList[i].UnExecute();
                _lastCommand = this.DoneList[i];
                this.CurrCmdIndex--;
            }
        }

        public override int GetUndoSteps()
        {
            return this.CurrCmdIndex + 1;
        }

        public override int GetRedoSteps()
        {
            return this.DoneList.Count - this.CurrCmdIndex - 1;
        }

        public override void AddDone(INCommand command)
        {
            // Example: with five entries and index 2, entries 3 and 4 are discarded, and the new
            // command becomes entry 3 at index 3.
            if (this.DoneList.Count > this.CurrCmdIndex + 1) { DoneList.RemoveRange(CurrCmdIndex + 1, DoneList.Count - (CurrCmdIndex + 1)); }
            this.CurrCmdIndex++;
            this.DoneList.Add(command);
            if (this.DoneList.Count > this.storedHistorySteps) { DoneList.RemoveAt(0); CurrCmdIndex--; }
            // Done fires only for newly recorded commands, not for Undo or Redo.
            this.OnDone(command);
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
