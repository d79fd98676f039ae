using System;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    /// <summary>
    /// Defines a methods for executing and reverting an action.
    /// Any class that implements this interface can be stored onto the undo and redo stack.
    /// </summary>
    public interface INCommand
    {
        /// <summary>
        /// Gets the type of command.
        /// </summary>
        CommandTypes Type { get; }

        /// <summary>
        /// Executes the procedure to perform an action.
        /// </summary>
        void Execute();

        /// <summary>
        /// Executes the procedure to obtain the previous state before Execute was called.
        /// </summary>
        void UnExecute();

        /// <summary>
        /// Serialize only inorder to create a copy of the command instead of referring to the same instance.
        /// </summary>
        /// <returns></returns>
        string getCommandObjCodeString();

        /// <summary>
        /// Deserialize back into an object.
        /// </summary>
        /// <param name="objCode"></param>
        /// <returns></returns>
        INCommand getINCommadFromObjCodeString(string objCode);
    }

}
