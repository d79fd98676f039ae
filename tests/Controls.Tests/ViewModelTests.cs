using System.Collections.Generic;
using TELVAREN.Web.Flow.ApiModels;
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

            vm.StreamURL = null;
            Assert.False(vm.IsConfirmEnabled);
            Assert.Contains("StreamKey", changed);
            Assert.Contains("IsConfirmEnabled", changed);
        }

        [Fact]
        public void Collab_PopulateClassUsers_MapsAttendeesAndCount()
        {
            var vm = new KGoPanelCollabViewModel();
            vm.PopulateClassUsers(new List<LiveRoomAttendeeResp>
            {
                new LiveRoomAttendeeResp { firstName = "Ada", lastName = "L", welvitorID = "u1", isMuted = "true", hasDrawingAccess = "false", isOnline = "true" },
                new LiveRoomAttendeeResp { firstName = "Bo", lastName = "K", welvitorID = "u2", isMuted = "false", hasDrawingAccess = "true", isOnline = "false" },
            });

            Assert.Equal("Users List (2)", vm.UsersCountText);
            Assert.Equal("Ada L", vm.ClassUsersCollection[0].UserName);
            Assert.True(vm.ClassUsersCollection[0].IsMicMuted);
            Assert.True(vm.ClassUsersCollection[1].HasDrawAccess);
            Assert.False(vm.ClassUsersCollection[1].IsOnline);

            vm.PopulateClassUsers(null);
            Assert.Empty(vm.ClassUsersCollection);
        }
    }
}
