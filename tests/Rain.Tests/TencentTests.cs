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
    }
}
