using System;
using System.Collections.Generic;
using Rain.Live.Kwai;
using Xunit;
using Sdk = Rain.Kwai;

namespace Rain.Tests
{
    /// <summary>
    /// Kwai's jobs through RainKwaiRtcEngine and the other RainKwai classes, against the Rain.LiveSDK stand-in.
    /// </summary>
    public class KwaiTests
    {
        private static Sdk.KwaiRtcEngine Sdk(RainKwaiRtcEngine engine)
        {
            return (Sdk.KwaiRtcEngine)engine.Instance;
        }

        private static RainKwaiRtcEngine Initialized(string userId)
        {
            var engine = new RainKwaiRtcEngine();
            engine.SetParamsBeforeInit("RainClassroom", "5.0", userId);
            engine.Initialize("kwai-app");
            return engine;
        }

        private static string NewChannel()
        {
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void L1_InitializeSetsUpTheSdkAndDisposeReleasesIt()
        {
            var engine = new RainKwaiRtcEngine();
            Assert.True(engine.SetParamsBeforeInit("RainClassroom", "5.0", "1001"));
            Assert.True(engine.Initialize("kwai-app"));
            Sdk.KwaiRtcEngine sdk = Sdk(engine);
            Assert.Same(engine.EngineContext.Instance, sdk.Context);
            Assert.Equal(new object[] { "RainClassroom", "5.0", 1001UL },
                new object[] { engine.EngineContext.AppName, engine.EngineContext.AppVersion, engine.EngineContext.UserId });
            Assert.Equal(new[] { true, true, false, false },
                new[] { sdk.AudioEnabled, sdk.VideoEnabled, sdk.LocalVideoEnabled, sdk.LocalAudioMuted });
            engine.Dispose();
            Assert.True(sdk.Disposed);

            Assert.False(new RainKwaiRtcEngine().SetParamsBeforeInit("RainClassroom", "5.0", "teacher"));
        }
    }
}
