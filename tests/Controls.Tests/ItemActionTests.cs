/*
 * Checks that ItemAction.Clone gives a new object with the same sound, file and web values, and
 * that ApplyValuesTo overwrites all three on its target, nulls included.
 */
using TELVAREN.WPF.Controls.Helpers;
using Xunit;

namespace Controls.Tests
{
    public class ItemActionTests
    {
        [Fact]
        public void Clone_And_ApplyValuesTo_CopyAllThree()
        {
            var action = new ItemAction { SoundPath = "beep.wav", FilePath = "lesson.enb", WebUri = "http://127.0.0.1/x" };

            ItemAction clone = action.Clone();
            Assert.NotSame(action, clone);
            Assert.Equal(("beep.wav", "lesson.enb", "http://127.0.0.1/x"), (clone.SoundPath, clone.FilePath, clone.WebUri));

            var target = new ItemAction { SoundPath = "old", FilePath = "old", WebUri = "old" };
            // A fresh ItemAction carries nulls, so this shows that nulls are copied rather than
            // skipped.
            new ItemAction().ApplyValuesTo(target);
            Assert.Null(target.SoundPath);
            Assert.Null(target.FilePath);
            Assert.Null(target.WebUri);
        }
    }
}
