/*
 * Checks the KGoLive lookup tables that turn live-session enums into the strings sent to the
 * server. Enum aliases are expected to reach the same strings as their main names. The default
 * room status is expected to be Unknown with no string of its own, and every room-status string is
 * expected to be distinct.
 */
using System;
using System.Linq;
using TELVAREN.WPF.Controls.Dialogs;
using Xunit;

namespace Controls.Tests
{
    public class KGoLiveTests
    {
        [Fact]
        public void Tables_GiveWireStrings()
        {
            Assert.Equal("VIRTUAL_TUTORING", KGoLive.LiveTypeDict[KGoLiveType.GO_LIVE_VIRTUAL_TUTORING]);
            Assert.Equal("SCREEN_SHARE_ENABLED", KGoLive.LiveRoomStatusDict[KGoLiveRoomStatus.SCREENSHARE_ENABLED]);
            Assert.Equal("ENABLE_SCREEN_SHARE", KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.ENABLE_SCREENSHARE]);
            Assert.Equal("TOGGLE_DRAWING_ACCESS", KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.USER_DRAWING_ACCESS]);
        }

        [Fact]
        public void Aliases_HitTheSameTableEntries()
        {
            Assert.Equal("VIRTUAL_TUTORING", KGoLive.LiveTypeDict[KGoLiveType.Welvitor]);
            Assert.Equal("AUDIO_TUTORING", KGoLive.LiveTypeDict[KGoLiveType.Radio_Conference]);
            Assert.Equal("WEBCAM_ENABLED", KGoLive.LiveRoomStatusDict[KGoLiveRoomStatus.CameraEnabled]);
            Assert.Equal("DISABLE_WEBCAM", KGoLive.LiveRoomEmitArgDict[LiveRoomEmitArg.TurnOffCamera]);
            Assert.Equal("TOGGLE_USER_MICROPHONE_TO", KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.ToggleMute]);
            Assert.Equal("TOGGLE_WEBCAM_TO", KGoLive.LiveRoomEvtDict[LiveRoomDeviceType.Camera]);
            Assert.Equal(KTakeLiveType.WELVITOR_CONFERENCE, KTakeLiveType.Local);
            Assert.Equal(KTakeLiveType.OTHERVC_CONFERENCE, KTakeLiveType.ExternalVC);
        }

        [Fact]
        public void UnknownRoomStatus_IsDefault_AndHasNoWireString()
        {
            // default(KGoLiveRoomStatus) is the value 0, so Unknown must be the member at 0 and
            // must be missing from the table. An unset status therefore has no wire string.
            Assert.Equal(KGoLiveRoomStatus.Unknown, default(KGoLiveRoomStatus));
            Assert.False(KGoLive.LiveRoomStatusDict.ContainsKey(default(KGoLiveRoomStatus)));
            // Distinct strings let a string read back map to exactly one status.
            var wire = KGoLive.LiveRoomStatusDict.Values.ToList();
            Assert.Equal(wire.Count, wire.Distinct().Count());
        }
    }
}
