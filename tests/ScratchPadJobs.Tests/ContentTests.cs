/*
 * Tests the content lists: own files loaded from the service through KMyFilesViewModel, lessons
 * found in the documents folder through KContentViewModel, and the age labels of notifications.
 * The own-files tests use their own LoopbackServer that answers with MyFiles. They point the login
 * address and probe host at it before building the view model.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.Utils.IO;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ViewModels;
using TestSupport;
using Xunit;

namespace ScratchPadJobs.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// The three files have created and updated dates in different orders, so each sort gives a
        /// different list.
        /// </summary>
        private const string MyFiles = "{\"myFiles\":[" +
            "{\"name\":\"beta.pdf\",\"createdAt\":\"2024-01-02\",\"updatedAt\":\"2024-03-01\"}," +
            "{\"name\":\"alpha.png\",\"createdAt\":\"2024-01-03\",\"updatedAt\":\"2024-02-01\"}," +
            "{\"name\":\"gamma.pdf\",\"createdAt\":\"2024-01-01\",\"updatedAt\":\"2024-04-01\"}]}";

        private static string[] Names(KMyFilesViewModel vm)
        {
            return vm.ContentCollection.Select(f => f.Name).ToArray();
        }

        [Fact]
        public void OwnContent_IsListedFromTheService_ThenFilteredAndSorted()
        {
            using (var server = new LoopbackServer { Body = MyFiles })
            {
                UrlUtils.welvitorLogin_URL = server.Url;
                WelvitorLoginViewModel.changeHttpClient(false);
                NetworkHelper.ProbeHost = "127.0.0.1:" + server.Port;
                WelvitorAcademyViewModel.UserWelvitorID[0] = "teacher";

                var vm = new KMyFilesViewModel();
                string[] byName = { "alpha.png", "beta.pdf", "gamma.pdf" };
                // The list loads in the background, so this polls for up to 10 seconds, and the
                // default order is by name.
                SpinWait.SpinUntil(() => Names(vm).SequenceEqual(byName), 10000);
                Assert.Equal(byName, Names(vm));

                // Sorting by created date puts the newest first: alpha, then beta, then gamma.
                vm.OnSortTypeChanged = eSortType.BY_CREATED_DATE;
                Assert.Equal(new[] { "alpha.png", "beta.pdf", "gamma.pdf" }, Names(vm));
                // Sorting by modified date also puts the newest first, which reverses the name
                // order here.
                vm.OnSortTypeChanged = eSortType.BY_MODIFIED_DATE;
                Assert.Equal(new[] { "gamma.pdf", "beta.pdf", "alpha.png" }, Names(vm));

                vm.Filter = "pdf";
                Assert.Equal(new[] { "beta.pdf", "gamma.pdf" }, Names(vm));
                vm.OnSortTypeChanged = eSortType.BY_NAME;
                Assert.Equal(new[] { "beta.pdf", "gamma.pdf" }, Names(vm));
                // The filter is case-sensitive, so upper-case PDF matches no name.
                vm.Filter = "PDF";
                Assert.Empty(vm.ContentCollection);
            }
        }

        [Fact]
        public void OwnContent_WithoutLogin_ShowsNoContents()
        {
            using (var server = new LoopbackServer { Body = MyFiles })
            {
                NetworkHelper.ProbeHost = "127.0.0.1:" + server.Port;
                // An empty user id means no sign-in, and selecting own files then shows the
                // no-contents state.
                WelvitorAcademyViewModel.UserWelvitorID[0] = "";

                var vm = new KMyFilesViewModel();
                vm.MyFilesSelected = true;
                Assert.True(vm.NoContents);
                Assert.Empty(vm.ContentCollection);
            }
        }

        [Fact]
        public void OnDeviceLessons_AreTheEnbAndKwbFilesOfTheDocumentsFolder()
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Directory.CreateDirectory(docs);
            // Empty files are enough. Only the .enb and .kwb files become boards, each named
            // without its extension.
            foreach (string name in new[] { "Fractions.enb", "Atoms.kwb", "notes.txt" })
                File.WriteAllText(Path.Combine(docs, name), "");

            var vm = new KContentViewModel();

            string[] boards = vm.ContentCollection.Select(b => b.BoardName).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Atoms", "Fractions" }, boards);
            Assert.All(vm.ContentCollection, b => Assert.True(b.IsLocal));
        }

        [Fact]
        public void OpeningNoLesson_ShowsNoSpinner()
        {
            var vm = new KContentViewModel();
            int shown = 0;
            vm.ShowOrHideLoadingEvent += (s, e) => shown++;

            // A null lesson opens nothing, so no loading event is raised.
            vm.GetClassContents(null);

            Assert.Equal(0, shown);
        }

        [Fact]
        public void Notification_TimeAgo_TakesTheLargestUnit()
        {
            var vm = new KNotificationItemViewModel();
            // Builds an ISO-8601 UTC stamp that lies t before now.
            Func<TimeSpan, string> ago = t => vm.GetTimeFromNow(DateTime.UtcNow.Subtract(t).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

            // The label uses the largest whole unit, truncated: 50 hours gives 2D, 200 minutes
            // gives 3h and 330 seconds gives 5m. A stamp in the future gives 1s.
            Assert.Equal("2D", ago(TimeSpan.FromHours(50)));
            Assert.Equal("3h", ago(TimeSpan.FromMinutes(200)));
            Assert.Equal("5m", ago(TimeSpan.FromSeconds(330)));
            Assert.Equal("1s", ago(TimeSpan.FromSeconds(-60)));
            Assert.Equal("", vm.GetTimeFromNow(""));
            Assert.Throws<FormatException>(() => vm.GetTimeFromNow("15 June 2020"));
        }
    }
}
