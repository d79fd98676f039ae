/*
 * Checks the undo history and command lists with commands that only log their do and undo steps
 * into a shared list, so the order of calls can be compared. HistoryWorker keeps the undo and redo
 * steps, and CommandList groups commands. UnlockCommand changes an ILockable.
 */
using System;
using System.Collections.Generic;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.WPF.Controls.Interfaces;
using Xunit;

namespace ScratchPadJobs.Tests
{
    // A board action that writes what it does into a shared log.
    internal sealed class LoggedCommand : INCommand
    {
        private readonly List<string> log;
        private readonly string name;
        public LoggedCommand(List<string> log, string name) { this.log = log; this.name = name; }
        /// <summary>
        /// The type is fixed and none of these tests' assertions depend on it.
        /// </summary>
        public CommandTypes Type { get { return CommandTypes.Lock; } }
        public void Execute() { log.Add("do " + name); }
        public void UnExecute() { log.Add("undo " + name); }
        public string getCommandObjCodeString() { return "<" + name + "/>"; }
        public INCommand getINCommadFromObjCodeString(string objCode) { return null; }
    }

    internal sealed class Lockable : ILockable
    {
        public bool IsLocked { get; set; }
    }

    public class UndoRedoTests
    {
        [Fact]
        public void PerPageUndoRedo_RevertsAndReappliesInOrder()
        {
            var log = new List<string>();
            var history = new HistoryWorker();
            object done = null;
            history.Done += (s, e) => done = s;

            history.Do(new LoggedCommand(log, "a"));
            history.Do(new LoggedCommand(log, "b"));
            // Undo(2) reverts both steps, newest first, and Redo then reapplies only the oldest
            // one, leaving one step on each side.
            history.Undo(2);
            history.Redo();

            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "do a" }, log);
            Assert.Equal(1, history.GetUndoSteps());
            Assert.Equal(1, history.GetRedoSteps());
            // Done is raised with the command as its sender.
            Assert.IsType<LoggedCommand>(done);
        }

        [Fact]
        public void NewActionAfterUndo_DropsTheRedoBranch_AndUndoStopsAtTheStart()
        {
            var log = new List<string>();
            var history = new HistoryWorker();
            history.Do(new LoggedCommand(log, "a"));
            history.Do(new LoggedCommand(log, "b"));
            history.Undo();
            // A new step after an undo drops the undone b, so the next Redo finds nothing and logs
            // nothing.
            history.Do(new LoggedCommand(log, "c"));
            history.Redo();
            // Asking for five undos reverts only the two steps there are: c, then a.
            history.Undo(5);

            Assert.Equal(new[] { "do a", "do b", "undo b", "do c", "undo c", "undo a" }, log);
            Assert.Equal(0, history.GetUndoSteps());
            Assert.Equal(2, history.GetRedoSteps());
        }

        [Fact]
        public void History_KeepsOnlyTheLast150Steps()
        {
            var log = new List<string>();
            var history = new HistoryWorker();
            for (int i = 0; i < 151; i++)
                history.Do(new LoggedCommand(log, i.ToString()));

            // 151 steps were done but only 150 are kept. The oldest step, '0', is dropped, so
            // undoing everything ends at 'undo 1'.
            Assert.Equal(150, history.GetUndoSteps());
            history.Undo(200);
            Assert.Equal("undo 1", log[log.Count - 1]);
        }

        [Fact]
        public void CommandList_RunsForwardAndRevertsBackward()
        {
            var log = new List<string>();
            var list = new CommandList();
            list.Add(new LoggedCommand(log, "a"));
            list.Add(new LoggedCommand(log, "b"));

            list.Execute();
            // Execute runs the commands in the order they were added, and UnExecute runs them in
            // reverse.
            list.UnExecute();

            Assert.Equal(CommandTypes.List, list.Type);
            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a" }, log);
        }

        [Fact]
        public void Unlock_IsAnUnlockStep_UndoneByLocking()
        {
            var item = new Lockable { IsLocked = true };
            var history = new HistoryWorker();

            var unlock = new UnlockCommand(item);
            // Do executes the command, so the item is unlocked at once, and undo locks it again.
            history.Do(unlock);
            Assert.False(item.IsLocked);
            Assert.Equal(CommandTypes.Unlock, unlock.Type);
            history.Undo();
            Assert.True(item.IsLocked);
        }
    }
}
