/*
 * Composite command that makes several commands one undo step. Execute runs the children front to
 * back, and UnExecute runs them back to front, so later changes are reverted before the ones they
 * build on.
 */
using System.Collections;
using System.Collections.Generic;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class CommandList : INCommand, IEnumerable
    {
        private IList<INCommand> CList;

        public CommandList()
        {
            this.CList = new List<INCommand>();
        }

        public int Count { get { return this.CList.Count; } }

        public void Add(INCommand command)
        {
            this.CList.Add(command);
        }

        public void Remove(INCommand command)
        {
            this.CList.Remove(command);
        }

        public void Clear()
        {
            this.CList.Clear();
        }
        public CommandTypes Type { get { return CommandTypes.List; } }

        public void Execute()
        {
            foreach (INCommand c in this.CList)
            {
                c.Execute();
            }
        }

        public void UnExecute()
        {
            // Example with A, B and C: Execute runs A, B, C, and UnExecute runs C, B, A.
            for (int i = this.CList.Count - 1; i >= 0; i--)
            {
                this.CList[i].UnExecute();
            }
        }

        /// <summary>
        /// HistoryLogger uses this enumerator to unwrap the children. Calling Add, Remove or Clear
        /// during enumeration makes the List enumerator throw.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.CList.GetEnumerator();
        }
        public string getCommandObjCodeString()
        {
            return null;
        }
        public INCommand getINCommadFromObjCodeString(string objCode)
        {
            return null;
        }
    }
}
