using System;
using Rain.Live;
using Rain.Live.Tencent;
using Rain.Tencent;
using Xunit;

namespace Rain.Tests
{
    /// <summary>
    /// Tencent TRTC through RainTencentRtcCloud and the other RainTencent classes, over the Rain.LiveSDK stand-in.
    /// One class: its tests run one after another (the device manager belongs to the cloud made last).
    /// </summary>
    public class TencentTests
    {
        private static RainTencentRtcCloud NewEngine()
        {
            var engine = new RainTencentRtcCloud();
            Assert.True(engine.Initialize("1400000001"));
            return engine;
        }

        /// <summary>
        /// A room id of its own for each test.
        /// </summary>
        private static string NewRoom()
        {
            return ((uint)Guid.NewGuid().GetHashCode() % 4000000000u + 1).ToString();
        }

        private static TencentRtcCloud CloudOf(RainTencentRtcCloud engine)
        {
            return (TencentRtcCloud)engine.Instance;
        }

        [Fact]
        public void L1_InitializeSetsUpTheCloudAndDisposeReleasesIt()
        {
            RainTencentRtcCloud engine = NewEngine();
            TencentRtcCloud cloud = CloudOf(engine);
            Assert.NotNull(engine.Callback);
            Assert.Equal((int)TRTCRoleType.TRTCRoleAnchor, cloud.Role);
            Assert.Equal(2000u, cloud.VolumeEvaluationInterval);
            Assert.True(cloud.LocalAudioStarted);
            Assert.Null(cloud.LocalPreview);
            Assert.False(cloud.LocalAudioMuted);
            Assert.True(cloud.LocalVideoMuted);
            Assert.Equal((int)TRTCVideoResolution.TRTCVideoResolution_640_360, cloud.VideoEncParam.VideoResolution);
            Assert.Equal(550u, cloud.VideoEncParam.VideoBitrate);
            Assert.Equal((int)TRTCVideoResolution.TRTCVideoResolution_1280_720, cloud.SubStreamEncParam.VideoResolution);
            Assert.Equal(1600u, cloud.SubStreamEncParam.VideoBitrate);
            Assert.Equal(15u, cloud.SubStreamEncParam.VideoFps);
            engine.Dispose();
            Assert.True(cloud.Disposed);
        }

        [Fact]
        public void L1_AppIdThatIsNotANumberIsRefused()
        {
            var engine = new RainTencentRtcCloud();
            try
            {
                Assert.False(engine.Initialize("app-id"));
            }
            finally
            {
                engine.Dispose();
            }
        }
    
        [Fact]
        public void L2_JoinAndLeaveARoom()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                int entered = 0, exited = -1, switched = -1;
                bool joined = false, left = false;
                engine.Callback.OnEnterRoom += result => entered = result;
                engine.Callback.OnExitRoom += reason => exited = reason;
                engine.Callback.OnSwitchRole += (code, msg) => switched = (int)code;
                engine.OnJoinChannelSuccess += () => joined = true;
                engine.OnLeaveChannel += () => left = true;
                string room = NewRoom();

                Assert.True(engine.JoinChannel("sig", room, "teacher", "key"));
                Assert.True(engine.IsJoined());
                Assert.True(entered > 0);
                Assert.True(joined);
                Assert.Equal(uint.Parse(room), cloud.RoomParams.RoomId);
                Assert.Equal(1400000001u, cloud.RoomParams.SDKAppId);
                Assert.Equal("teacher", cloud.RoomParams.UserId);
                Assert.Equal("sig", cloud.RoomParams.UserSig);
                Assert.Equal("key", cloud.RoomParams.PrivateMapKey);
                engine.SwitchRole(TRTCRoleType.TRTCRoleAnchor);
                Assert.Equal(0, switched);

                Assert.True(engine.LeaveChannel());
                Assert.False(engine.IsJoined());
                Assert.Equal(0, exited);
                Assert.True(left);
                Assert.Null(cloud.RoomParams);
            }
        }

        [Fact]
        public void L2_RoomIdThatIsNotANumberIsRefusedAndLeavingThenDoesNothing()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                bool called = false;
                engine.OnJoinChannelSuccess += () => called = true;
                engine.OnLeaveChannel += () => called = true;
                Assert.False(engine.JoinChannel("sig", "room-1", "teacher", null));
                Assert.False(engine.IsJoined());
                Assert.True(engine.LeaveChannel());
                Assert.False(called);
                Assert.Null(CloudOf(engine).RoomParams);
            }
        }

        [Fact]
        public void L2_EnterRoomWithParamsAndItsErrors()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                int entered = 0, error = 0;
                engine.Callback.OnEnterRoom += result => entered = result;
                engine.Callback.OnError += (code, msg, arg) => error = (int)code;
                var param = new RainTencentRTCParams { SDKAppId = 1400000001, RoomId = uint.Parse(NewRoom()), UserSig = "sig", PrivateMapKey = "key" };
                Assert.Equal("sig", param.UserSig);
                Assert.Equal("key", param.PrivateMapKey);

                engine.EnterRoom(ref param, TRTCAppScene.TRTCAppSceneVideoCall);
                Assert.Equal(-3319, entered);
                Assert.Equal(-3319, error);
                Assert.Null(CloudOf(engine).RoomParams);

                param.UserId = "teacher";
                Assert.Equal("teacher", param.UserId);
                engine.EnterRoom(ref param, TRTCAppScene.TRTCAppSceneVideoCall);
                Assert.True(entered > 0);
                Assert.Equal("teacher", CloudOf(engine).RoomParams.UserId);
                engine.ExitRoom();
                Assert.Null(CloudOf(engine).RoomParams);
            }
        }
    }
}
