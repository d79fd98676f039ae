using System.Collections.ObjectModel;
using System.Linq;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using Xunit;

namespace ScratchPadJobs.Tests
{
    public class GroupTests
    {
        [Fact]
        public void Shuffle_KeepsEveryStudentOnce()
        {
            var names = new ObservableCollection<string>(Enumerable.Range(1, 30).Select(i => "s" + i));

            KGroupWindow.Randomizer.Randomize(names);

            Assert.Equal(30, names.Count);
            Assert.Equal(Enumerable.Range(1, 30).Select(i => "s" + i).OrderBy(n => n), names.OrderBy(n => n));
        }
    }
}
