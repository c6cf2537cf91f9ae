using System;
using Rain.Agora;
using Rain.Live.Agora;
using Xunit;

namespace Rain.Tests
{
    /// <summary>
    /// Agora's jobs through RainAgoraRtcEngine and the other RainAgora classes, against the Rain.LiveSDK stand-in.
    /// </summary>
    public class AgoraTests
    {
        private static AgoraRtcEngine Sdk(RainAgoraRtcEngine engine)
        {
            return (AgoraRtcEngine)engine.Instance;
        }

        [Fact]
        public void L1_InitializeSetsUpTheSdkAndDisposeReleasesIt()
        {
            var engine = new RainAgoraRtcEngine();
            Assert.True(engine.Initialize("agora-app"));
            AgoraRtcEngine sdk = Sdk(engine);
            Assert.Equal("agora-app", engine.EngineContext.AppId);
            Assert.Equal(AreaCode.Global, engine.EngineContext.AreaCode);
            Assert.Equal(new object[] { 0, 1, 2000, true, true, true, false, false, true },
                new object[] { sdk.ChannelProfile, sdk.ClientRole, sdk.VolumeIndicationInterval, sdk.AudioEnabled, sdk.VideoEnabled,
                    sdk.LocalAudioEnabled, sdk.LocalVideoEnabled, sdk.LocalAudioMuted, sdk.LocalVideoMuted });
            engine.Dispose();
            Assert.True(sdk.Disposed);

            Assert.False(new RainAgoraRtcEngine().Initialize(""));
        }
    }
}
