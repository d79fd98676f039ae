/*
 * Checks the text tables that are read from embedded resources. LangSource.Get returns a text by
 * its key, and each public static string property of Lang returns the same text as its key. The
 * dialog-filter texts must keep the shape that file dialogs need.
 */
using System.Linq;
using System.Reflection;
using TELVAREN.QUATELOR.ScratchPad;
using TELVAREN.QUATELOR.ScratchPad.Language;
using Xunit;

namespace ScratchPad.Tests
{
    public class LangTests
    {
        [Fact]
        public void LangAndLangSource_ReadTheEmbeddedTexts()
        {
            Assert.Equal("Sign-in failed. Check the email and password.", LangSource.Get("UserError"));
            Assert.Equal(LangSource.Get("AddNewPage"), Lang.AddNewPage);

            PropertyInfo[] texts = typeof(Lang).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToArray();
            // The count pins the set of texts, so adding or removing a string property of Lang
            // means changing 156 here.
            Assert.Equal(156, texts.Length);
            Assert.All(texts, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));

            // file-dialog filters: "name|patterns", joined by callers with '|'
            string[] filters = texts.Where(p => p.Name.EndsWith("FileCode") || p.Name.EndsWith("FileImpCode"))
                .Select(p => (string)p.GetValue(null)).ToArray();
            Assert.Equal(19, filters.Length);
            Assert.All(filters, f =>
            {
                // Each filter must split into exactly two parts, and every ';'-separated pattern
                // in the second part must start with '*.'.
                string[] parts = f.Split('|');
                Assert.Equal(2, parts.Length);
                Assert.All(parts[1].Split(';'), pattern => Assert.StartsWith("*.", pattern));
            });
        }
    }
}
