/*
 * Checks that the live broadcast view model turns IsConfirmEnabled on only when both the stream
 * URL and the stream key hold text, and that changing the key raises PropertyChanged for the key
 * and for the derived flag.
 */
using System.Collections.Generic;
using TELVAREN.WPF.Controls.Composition;
using Xunit;

namespace Controls.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void LiveBroadcast_ConfirmNeedsUrlAndKey()
        {
            var vm = new KLiveBroadcastViewModel();
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.StreamURL = "rtmp://127.0.0.1/live";
            vm.StreamKey = "";
            Assert.False(vm.IsConfirmEnabled);

            vm.StreamKey = "key-1";
            Assert.True(vm.IsConfirmEnabled);

            // A null URL disables confirmation just as the empty key did above.
            vm.StreamURL = null;
            Assert.False(vm.IsConfirmEnabled);
            Assert.Contains("StreamKey", changed);
            Assert.Contains("IsConfirmEnabled", changed);
        }
    }
}
