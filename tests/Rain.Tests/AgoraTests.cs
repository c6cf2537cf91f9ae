/*
 * Runs xUnit facts that drive RainAgoraRtcEngine, its device managers, transcoding and capture
 * types, then check the wrapper's return values and events as well as the state left on the
 * underlying AgoraRtcEngine, which Sdk reaches by casting the wrapper's Instance. Most facts build
 * an engine with Initialized and dispose it with using, so the SDK object is released after each
 * fact. Facts that need two participants open two engines on one channel name from NewChannel;
 * engines in one process see each other in a channel, so each fact needs a name of its own. Events
 * that arrive later are awaited through First<T>, a semaphore or a countdown, each with a
 * five-second limit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Rain.Live;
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
        /// <summary>
        /// The first value a callback gives that passes a test, waited for a few seconds.
        /// </summary>
        private sealed class First<T> where T : class
        {
            /// <summary>
            /// Set once, by the first Offer that stores a passing value, and waited on by Wait.
            /// </summary>
            private readonly ManualResetEventSlim _got = new ManualResetEventSlim();
            private readonly Func<T, bool> _test;
            private T _value;

            public First(Func<T, bool> test)
            {
                _test = test;
            }

            public void Offer(T value)
            {
                // The compare-exchange stores value only while _value is still null, so among
                // several passing values from callbacks only the first is kept and the event is
                // set once. The class constraint on T is what lets null serve as the empty mark.
                if (_test(value) && Interlocked.CompareExchange(ref _value, value, null) == null) _got.Set();
            }

            public T Wait()
            {
                // Fails the fact with a message naming T if no passing value arrives within 5000
                // ms, and otherwise returns the stored first value.
                Assert.True(_got.Wait(5000), "no " + typeof(T).Name);
                return _value;
            }
        }

        private static AgoraRtcEngine Sdk(RainAgoraRtcEngine engine)
        {
            // Instance is the SDK engine the wrapper drives; the facts read its properties to see
            // what a wrapper call changed.
            return (AgoraRtcEngine)engine.Instance;
        }

        private static RainAgoraRtcEngine Initialized()
        {
            var engine = new RainAgoraRtcEngine();
            // The result of Initialize is not checked here;
            // InitializeSetsUpTheSdkAndDisposeReleasesIt covers it.
            engine.Initialize("agora-app");
            return engine;
        }

        private static string NewChannel()
        {
            // The N format gives 32 hex digits without hyphens, so each call yields a channel name
            // that no other fact uses.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The bounds of the display's primary screen (WinForms, which the tests don't reference).
        /// </summary>
        private static RainRectangle PrimaryScreen()
        {
            // The assembly-qualified name lets Type.GetType load System.Windows.Forms by
            // reflection at run time.
            Type screen = Type.GetType("System.Windows.Forms.Screen, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            // PrimaryScreen is a static property, hence GetValue(null), and Bounds comes back
            // boxed as a System.Drawing.Rectangle.
            var bounds = (Rectangle)screen.GetProperty("Bounds").GetValue(screen.GetProperty("PrimaryScreen").GetValue(null));
            return new RainRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        [Fact]
        public void InitializeSetsUpTheSdkAndDisposeReleasesIt()
        {
            var engine = new RainAgoraRtcEngine();
            Assert.True(engine.Initialize("agora-app"));
            AgoraRtcEngine sdk = Sdk(engine);
            Assert.Equal("agora-app", engine.EngineContext.AppId);
            Assert.Equal(AreaCode.Global, engine.EngineContext.AreaCode);
            // SDK defaults after Initialize, in order: channel profile 0, client role 1, a 2000 ms
            // volume indication interval, audio and video enabled, local audio enabled, local
            // video disabled, local audio unmuted and local video muted.
            Assert.Equal(new object[] { 0, 1, 2000, true, true, true, false, false, true },
                new object[] { sdk.ChannelProfile, sdk.ClientRole, sdk.VolumeIndicationInterval, sdk.AudioEnabled, sdk.VideoEnabled,
                    sdk.LocalAudioEnabled, sdk.LocalVideoEnabled, sdk.LocalAudioMuted, sdk.LocalVideoMuted });
            engine.Dispose();
            // Disposing the wrapper disposes the SDK engine it created.
            Assert.True(sdk.Disposed);

            // An empty app id makes Initialize return false.
            Assert.False(new RainAgoraRtcEngine().Initialize(""));
        }
    
        [Fact]
        public void JoinAndLeaveAChannelWithTheirEvents()
        {
            string channel = NewChannel(), other = NewChannel();
            using (RainAgoraRtcEngine engine = Initialized())
            {
                var events = new List<string>();
                engine.OnJoinChannelSuccess += () => events.Add("joined");
                engine.OnLeaveChannel += () => events.Add("left");
                // The SDK-level event carries the channel and the numeric uid, and the expected
                // list shows it before the wrapper's parameterless OnJoinChannelSuccess.
                engine.EngineContext.OnJoinChannelSuccess += (ch, uid, elapsed) => events.Add(ch + "/" + uid);
                // This overload takes the user id as a string and returns bool, and the string
                // "1001" becomes uid 1001.
                Assert.True(engine.JoinChannel(null, channel, "1001", null));
                Assert.True(engine.IsJoined());
                Assert.True(engine.LeaveChannel());
                Assert.False(engine.IsJoined());
                Assert.Equal(new[] { channel + "/1001", "joined", "left" }, events);

                events.Clear();
                engine.EngineContext.OnLeaveChannel += stats => events.Add("stats of " + stats.UserCount);
                // The int-returning overload takes a token, the channel, an info string and a
                // numeric uid, and returns 0 on success.
                Assert.Equal(0, engine.JoinChannel("token-1", channel, "info", 1002));
                // Switching leaves the current channel and joins other with the same uid, raising
                // a leave with stats and then a join, as the second half of the expected list
                // shows.
                Assert.Equal(0, engine.SwitchChannel("token-2", other));
                // RenewToken replaces the token the SDK holds, and the next line reads it back.
                Assert.Equal(0, engine.RenewToken("token-3"));
                Assert.Equal("token-3", Sdk(engine).Token);
                Assert.Equal(0, engine.iLeaveChannel());
                // Each "stats of 1" means the channel held only this engine when it was left.
                Assert.Equal(new[] { channel + "/1002", "joined", "stats of 1", "left", other + "/1002", "joined", "stats of 1", "left" }, events);
            }
        }

        [Fact]
        public void JoinAndLeaveAreRefusedWhereTheyCannotBe()
        {
            string channel = NewChannel();
            using (RainAgoraRtcEngine first = Initialized(), second = Initialized())
            {
                var errors = new List<int>();
                second.OnError += (code, msg) => errors.Add(code);
                // A user id that is not a number is refused.
                Assert.False(first.JoinChannel(null, channel, "teacher", null));
                // Leaving while not in a channel still returns true from the bool form, while the
                // int forms of leave and switch return a negative code.
                Assert.True(first.LeaveChannel());
                Assert.True(first.iLeaveChannel() < 0);
                Assert.True(first.SwitchChannel(null, channel) < 0);
                Assert.True(first.JoinChannel(null, channel, "7", null));
                // The second engine asks for the same uid 7 in the channel the first engine is in,
                // so the join fails and OnError receives code 17 exactly once.
                Assert.False(second.JoinChannel(null, channel, "7", null));
                Assert.Equal(new[] { 17 }, errors);
                Assert.False(second.IsJoined());
            }
        }
    
        [Fact]
        public void LocalAudioAndVideoAreEnabledMutedAndPreviewedOnAWindow()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                var events = new List<string>();
                engine.OnMuteLocalAudio += muted => events.Add("audio muted " + muted);
                engine.OnMuteLocalVideo += muted => events.Add("video muted " + muted);
                // The local user's first frame comes with a null uid, which is printed here as
                // "me".
                engine.OnFirstVideoFrame += (uid, type, width, height) => events.Add("first frame of " + (uid ?? "me") + " " + width + "x" + height);
                Assert.True(engine.EnableLocalVideo(true));
                Assert.True(engine.EnableLocalAudio(false));
                Assert.True(engine.MuteLocalAudio(true));
                Assert.True(engine.MuteLocalVideo(false));
                // The handle values are only passed through and then read back from the SDK's
                // canvas.
                Assert.True(engine.SetupLocalVideo(new IntPtr(0x5a1)));
                Assert.True(engine.StartPreview());
                AgoraRtcEngine sdk = Sdk(engine);
                Assert.Equal(new object[] { true, false, true, false, new IntPtr(0x5a1), true },
                    new object[] { sdk.LocalVideoEnabled, sdk.LocalAudioEnabled, sdk.LocalAudioMuted, sdk.LocalVideoMuted, sdk.LocalCanvas.View, sdk.Previewing });
                Assert.True(engine.StopPreview());
                Assert.False(sdk.Previewing);
                // Neither Enable call adds an event here; only the two mutes and the preview's
                // first local frame, at 640x360, appear, with the video mute listed first.
                Assert.Equal(new[] { "video muted False", "audio muted True", "first frame of me 640x360" }, events);
            }
        }
    
        [Fact]
        public void RemoteUsersArriveChangeAreMutedAndLeave()
        {
            string channel = NewChannel();
            using (RainAgoraRtcEngine teacher = Initialized(), student = Initialized())
            {
                var seen = new List<string>();
                var reasons = new List<int>();
                teacher.OnUserJoined += uid => seen.Add("joined " + uid);
                teacher.OnRemoteAudioStateChanged += (uid, on) => seen.Add("audio " + uid + " " + on);
                teacher.OnRemoteVideoStateChanged += (uid, on) => seen.Add("video " + uid + " " + on);
                teacher.OnUserOffline += (uid, reason) => seen.Add("offline " + uid);
                // Records the raw reason values of the SDK's remote audio state changes, which the
                // wrapper's bool event does not carry.
                teacher.EngineContext.OnRemoteAudioStateChanged += (uid, state, reason, elapsed) => reasons.Add((int)reason);
                teacher.OnFirstVideoFrame += (uid, type, width, height) => seen.Add("first frame of " + uid + " " + width + "x" + height);
                student.OnSendFirstLocalAudioFrame += () => seen.Add("2 sent audio");
                student.OnSendFirstLocalVideoFrame += type => seen.Add("2 sent video");
                Assert.True(teacher.JoinChannel(null, channel, "1", null));
                Assert.True(student.JoinChannel(null, channel, "2", null));
                Assert.True(student.EnableLocalVideo(true));
                Assert.True(student.MuteLocalVideo(false));
                Assert.True(teacher.MuteRemoteAudio("2", true));
                Assert.True(teacher.MuteAllRemoteVideo(true));
                Assert.True(teacher.SetupRemoteVideo("2", new IntPtr(0x5a2)));
                // The string uid "2" is parsed, and the canvas is stored under numeric uid 2.
                Assert.Equal(new IntPtr(0x5a2), Sdk(teacher).RemoteCanvas(2).View);
                Assert.True(teacher.MuteAllRemoteVideo(false));
                Assert.True(student.LeaveChannel());
                // In call order: the student joins with audio on and video off, sends its first
                // frames, then turns video on. The teacher's mute turns audio off,
                // MuteAllRemoteVideo turns video off and back on, and the first remote frame
                // follows. Audio and video then go off before the student leaves.
                Assert.Equal(new[] { "joined 2", "audio 2 True", "video 2 False", "2 sent audio", "2 sent video", "video 2 True", "audio 2 False", "video 2 False",
                    "video 2 True", "first frame of 2 640x360", "audio 2 False", "video 2 False", "offline 2" }, seen);
                // One reason per wrapper audio event above, three in all.
                Assert.Equal(new[] { 0, 3, 7 }, reasons);
            }
        }

        [Fact]
        public void RemoteCallsRefuseANonNumericUserId()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                // Each remote call parses the user id as a number and returns false when it
                // cannot.
                Assert.False(engine.SetupRemoteVideo("student", new IntPtr(0x5a3)));
                Assert.False(engine.MuteRemoteAudio("student", true));
                Assert.False(engine.MuteRemoteVideo("student", true));
            }
        }
    
        [Fact]
        public void MicrophonesAndSpeakersAreListedChosenSetAndTested()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                RainAudioDeviceManager devices = engine.AudioDeviceManager;
                Assert.Equal(new[] { "microphone-1", "microphone-2" }, devices.GetMicDevices().ConvertAll(d => d.Id));
                Assert.Equal(new[] { "Virtual Speaker 1", "Virtual Speaker 2" }, devices.GetSpeakerDevices().ConvertAll(d => d.Name));
                Assert.True(devices.SetMicDevice("microphone-2"));
                Assert.True(devices.SetSpeakerDevice("speaker-2"));
                Assert.Equal("microphone-2", devices.GetMicDevice());
                Assert.Equal("speaker-2", devices.GetSpeakerDevice());

                var volumes = new List<string>();
                engine.OnAudioDeviceCaptureVolumeChanged += (volume, muted) => volumes.Add("mic " + volume);
                engine.OnAudioDevicePlayoutVolumeChanged += (volume, muted) => volumes.Add("speaker " + volume);
                Assert.True(devices.SetMicDeviceVolume(20));
                Assert.True(devices.SetSpeakerDeviceVolume(60));
                Assert.Equal(20, devices.GetMicDeviceVolume());
                Assert.Equal(60, devices.GetSpeakerDeviceVolume());
                // Each volume setter raises the matching device volume event with the new value.
                Assert.Equal(new[] { "mic 20", "speaker 60" }, volumes);

                // the speaker test reports the speaker as uid 1 through Agora's own event
                var played = new SemaphoreSlim(0);
                engine.EngineContext.OnAudioVolumeIndication += (speakers, count, total) =>
                {
                    // The semaphore is released only when the first entry is uid 1 at volume 153,
                    // so ordinary volume reports do not satisfy the wait.
                    if (speakers[0].UId == 1 && speakers[0].Volume == 153) played.Release();
                };
                Assert.True(devices.StartSpeakerDeviceTest("ring.wav"));
                Assert.True(played.Wait(5000));
                Assert.True(devices.StopSpeakerDeviceTest());

                // the microphone test reports the microphone to the test volume events
                int mic = -1, speaker = -1;
                var heard = new CountdownEvent(2);
                // Interlocked.Exchange returns the previous value, which is -1 only on the first
                // report, so each event signals the two-count countdown once however often it
                // fires.
                engine.OnTestMicVolume += volume => { if (Interlocked.Exchange(ref mic, volume) < 0) heard.Signal(); };
                engine.OnTestSpeakerVolume += volume => { if (Interlocked.Exchange(ref speaker, volume) < 0) heard.Signal(); };
                Assert.True(devices.StartMicDeviceTest(50));
                Assert.True(heard.Wait(5000));
                Assert.True(devices.StopMicDeviceTest());
                // Both test events report 20, the microphone volume set above, and not the
                // argument 50.
                Assert.Equal(new[] { 20, 20 }, new[] { mic, speaker });
            }
        }

        [Fact]
        public void UnknownDevicesAreRefusedAndVolumesKeptInRange()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                Assert.False(engine.AudioDeviceManager.SetMicDevice("microphone-9"));
                Assert.False(engine.AudioDeviceManager.SetSpeakerDevice("speaker-9"));
                // Unknown ids are refused, and the current choices, microphone-1 and camera-1,
                // stay in place.
                Assert.Equal("microphone-1", engine.AudioDeviceManager.GetMicDevice());
                Assert.False(engine.VideoDeviceManager.SetVideoDevice("camera-9"));
                Assert.Equal("camera-1", engine.VideoDeviceManager.GetVideoDevice());
                // Out-of-range volumes are accepted but clamped to 0..100, so -5 becomes 0 and 150
                // becomes 100.
                Assert.True(engine.AudioDeviceManager.SetMicDeviceVolume(-5));
                Assert.True(engine.AudioDeviceManager.SetSpeakerDeviceVolume(150));
                Assert.Equal(0, engine.AudioDeviceManager.GetMicDeviceVolume());
                Assert.Equal(100, engine.AudioDeviceManager.GetSpeakerDeviceVolume());
            }
        }
    
        [Fact]
        public void CamerasAreListedChosenAndTestedOnAWindow()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                RainVideoDeviceManager cameras = engine.VideoDeviceManager;
                Assert.Equal(new[] { "camera-1", "camera-2" }, cameras.GetVideoDevices().ConvertAll(d => d.Id));
                Assert.True(cameras.SetVideoDevice("camera-2"));
                Assert.Equal("camera-2", cameras.GetVideoDevice());

                AgoraRtcEngine sdk = Sdk(engine);
                Assert.True(engine.SetupLocalVideo(new IntPtr(0x6a0)));
                // The device test enables local video, starts preview and moves the local canvas
                // onto the test window.
                Assert.True(cameras.StartVideoDeviceTest(new IntPtr(0x6a1)));
                Assert.Equal(new object[] { true, true, new IntPtr(0x6a1) }, new object[] { sdk.LocalVideoEnabled, sdk.Previewing, sdk.LocalCanvas.View });
                Assert.True(cameras.StopVideoDeviceTest());
                // Stopping the test ends preview and puts back the canvas that SetupLocalVideo set
                // up.
                Assert.Equal(new object[] { false, new IntPtr(0x6a0) }, new object[] { sdk.Previewing, sdk.LocalCanvas.View });

                var agoraCameras = (RainAgoraVideoDeviceManager)cameras;
                // The Agora-level device test only sets the TestView of the SDK's device manager,
                // and stopping it sets TestView back to null.
                Assert.Equal(0, agoraCameras.StartDeviceTest(new IntPtr(0x6a2)));
                Assert.Equal(new IntPtr(0x6a2), sdk.VideoDeviceManager.TestView);
                Assert.Equal(0, agoraCameras.StopDeviceTest());
                Assert.Null(sdk.VideoDeviceManager.TestView);
            }
        }
    
        [Fact]
        public void AScreenRegionOrAWindowIsSharedUpdatedAndStopped()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                var states = new List<int>();
                engine.EngineContext.OnLocalVideoStateChanged += (state, error) => states.Add((int)state);
                AgoraRtcEngine sdk = Sdk(engine);
                RainRectangle bounds = PrimaryScreen();
                var screen = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Screen, Bounds = bounds };
                // A region wider than the screen is cut at the screen's right edge. On a 1280-wide
                // screen, x 100 with width 100000 becomes width 1180, which the next assert
                // computes as bounds.Width - 100.
                Assert.True(engine.StartScreenCapture(new IntPtr(0x7a0), screen, new RainRectangle(100, 50, 100000, 300), true));
                // Along with the screen bounds and the clipped region, capture parameters of width
                // 1920 and 15 fps are set, and the local canvas moves to the given view.
                Assert.Equal(new object[] { new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height), new Rectangle(100, 50, bounds.Width - 100, 300), 1920, 15, new IntPtr(0x7a0) },
                    new object[] { sdk.CaptureScreen, sdk.CaptureRegion, sdk.CaptureParameters.Dimensions.Width, sdk.CaptureParameters.FrameRate, sdk.LocalCanvas.View });
                Assert.Equal(0, engine.UpdateScreenCaptureRegion(new RainAgoraRectangle(0, 0, 200, 100)));
                // Of these constructor arguments, the width 1280, the bitrate 800 and the excluded
                // window list are read back below.
                Assert.Equal(0, engine.UpdateScreenCaptureParameters(new RainAgoraScreenCaptureParameters(1280, 720, 5, 800, false, false, new[] { new IntPtr(0x7a1) })));
                Assert.Equal(new object[] { new Rectangle(0, 0, 200, 100), 1280, 800, new IntPtr(0x7a1) },
                    new object[] { sdk.CaptureRegion, sdk.CaptureParameters.Dimensions.Width, sdk.CaptureParameters.Bitrate, sdk.CaptureParameters.GetExcludeWindowList()[0] });

                var window = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Window, SourceId = new IntPtr(0x7b0) };
                Assert.True(engine.StartScreenCapture(IntPtr.Zero, window, new RainRectangle(10, 20, 300, 200), false));
                // A window source clears CaptureScreen, records the window handle, and takes the
                // region as given.
                Assert.Equal(new object[] { null, new IntPtr(0x7b0), new Rectangle(10, 20, 300, 200) }, new object[] { sdk.CaptureScreen, sdk.CaptureWindow, sdk.CaptureRegion });
                Assert.True(engine.StopScreenCapture());
                Assert.False(sdk.ScreenCapturing);
                // Starting the window capture while the screen capture runs stops the screen
                // capture first, which gives 1, 0, 1 and then 0 from StopScreenCapture. The two
                // updates raise no state change.
                Assert.Equal(new[] { 1, 0, 1, 0 }, states);
            }
        }
    
        [Fact]
        public void AMixedLayoutIsSetAndPublishedToAUrl()
        {
            string channel = NewChannel();
            using (RainAgoraRtcEngine engine = Initialized())
            using (var transcoding = new RainAgoraLiveTranscoding { VideoWidth = 1280, VideoHeight = 720, VideoBitrate = 1500, BackgroundColor = 0x102030 })
            {
                // Alpha exists only on the Agora user type, so reading it back needs a cast.
                var teacher = new RainAgoraTranscodingUser { UserId = "1", Rectangle = new RainRectangle(0, 0, 960, 720), ZOrder = 1, Alpha = 0.5 };
                var student = new RainAgoraTranscodingUser { UserId = "2", Rectangle = new RainRectangle(960, 0, 320, 180), ZOrder = 2 };
                student.PureAudio = true;
                transcoding.SetUsers(new List<RainRtcTranscodingUser> { teacher, student });
                transcoding.SetBackgroundImage(new RainAgoraRtcImage("http://cdn/bg.png", 0, 0, 1280, 720));
                transcoding.SetWatermark(new RainAgoraRtcImage("http://cdn/logo.png", 10, 10, 64, 64));
                List<RainRtcTranscodingUser> users = transcoding.GetUsers();
                Assert.Equal(new object[] { "1", 960, 0.5, "2", true, 2, "http://cdn/bg.png", 64 },
                    new object[] { users[0].UserId, users[0].Rectangle.Width, ((RainAgoraTranscodingUser)users[0]).Alpha, users[1].UserId, users[1].PureAudio,
                        users[1].ZOrder, ((RainAgoraRtcImage)transcoding.GetBackgroundImage()).Url, transcoding.GetWatermark().Width });
                // Setting PureAudio back to false leaves the Rectangle unchanged.
                student.PureAudio = false;
                Assert.Equal(new RainRectangle(960, 0, 320, 180), student.Rectangle);

                var streaming = new List<string>();
                int updated = 0;
                engine.EngineContext.OnRtmpStreamingStateChanged += (url, state, error) => streaming.Add(url + " " + (int)state);
                engine.EngineContext.OnTranscodingUpdated += () => updated++;
                Assert.True(engine.JoinChannel(null, channel, "1", null));
                Assert.True(engine.SetLiveTranscodingConfig(transcoding));
                transcoding.VideoBitrate = 2000;
                // The config is set twice, and only the second set raises OnTranscodingUpdated, so
                // updated counts 1 and the SDK holds the new bitrate of 2000.
                Assert.True(engine.SetLiveTranscodingConfig(transcoding));
                Assert.Equal(2000, Sdk(engine).LiveTranscoding.VideoBitrate);
                Assert.Equal(1, updated);
                Assert.True(engine.StartPublishing("rtmp://cdn/live/a"));
                // Publishing to a second URL first stops the first, so only b remains.
                Assert.True(engine.StartPublishing("rtmp://cdn/live/b"));
                Assert.Equal(new[] { "rtmp://cdn/live/b" }, Sdk(engine).PublishUrls);
                Assert.True(engine.StopPublishing());
                Assert.Empty(Sdk(engine).PublishUrls);
                // Each URL goes through states 1 and 2 when started and 0 when stopped, and a is
                // stopped before b starts.
                Assert.Equal(new[] { "rtmp://cdn/live/a 1", "rtmp://cdn/live/a 2", "rtmp://cdn/live/a 0",
                    "rtmp://cdn/live/b 1", "rtmp://cdn/live/b 2", "rtmp://cdn/live/b 0" }, streaming);
            }
        }

        [Fact]
        public void PublishingNeedsAUrlAndAChannelAndStoppingWithoutOneDoesNothing()
        {
            using (RainAgoraRtcEngine engine = Initialized())
            {
                // Stopping with nothing published returns true.
                Assert.True(engine.StopPublishing());
                // Publishing outside a channel is refused.
                Assert.False(engine.StartPublishing("rtmp://cdn/live/c"));
                Assert.True(engine.JoinChannel(null, NewChannel(), "3", null));
                // An empty URL is refused even inside a channel.
                Assert.False(engine.StartPublishing(""));
                Assert.True(engine.StopPublishing());
                Assert.Empty(Sdk(engine).PublishUrls);
            }
        }
    
        [Fact]
        public void StatisticsQualityAndVolumesComeWhileInAChannel()
        {
            string channel = NewChannel();
            using (RainAgoraRtcEngine teacher = Initialized(), student = Initialized())
            {
                // Turns on the teacher's volume reports before anyone joins, and returns 0.
                Assert.Equal(0, teacher.EnableAudioVolumeIndication(100, 3, true));
                Assert.True(student.AudioDeviceManager.SetMicDeviceVolume(60));
                Assert.True(student.EnableLocalVideo(true));
                Assert.True(student.MuteLocalVideo(false));
                // Each First keeps the first matching event: call stats once both users are
                // counted, stats and qualities for uid 2, SDK volumes that start with uid 2, and
                // wrapper volumes that include the student or the local user, whose UserId is
                // null.
                var stats = new First<RainAgoraRtcStats>(s => s.UserCount == 2);
                var localVideo = new First<RainAgoraLocalVideoStats>(s => true);
                var remoteVideo = new First<RainAgoraRemoteVideoStats>(s => s.UId == 2);
                var quality = new First<string>(uid => uid == "2");
                var audioQuality = new First<string>(uid => uid == "2");
                var agoraVolumes = new First<RainAgoraAudioVolumeInfos>(v => v.Count > 0 && v[0].UId == 2);
                var remoteVolumes = new First<RainRtcVolumeInfo[]>(v => Array.Exists(v, i => i.UserId == "2"));
                var localVolumes = new First<RainRtcVolumeInfo[]>(v => Array.Exists(v, i => i.UserId == null));
                // The method groups hand each SDK event straight to Offer.
                teacher.EngineContext.OnRtcStats += stats.Offer;
                teacher.EngineContext.OnLocalVideoStats += localVideo.Offer;
                teacher.EngineContext.OnRemoteVideoStats += remoteVideo.Offer;
                // The uid is turned into a string so that the string-typed First instances can
                // match "2".
                teacher.EngineContext.OnNetworkQuality += (uid, tx, rx) => quality.Offer(uid.ToString());
                teacher.EngineContext.OnAudioQuality += (uid, q, delay, lost) => audioQuality.Offer(uid.ToString());
                teacher.EngineContext.OnAudioVolumeIndication += (speakers, count, total) => agoraVolumes.Offer(speakers);
                // One wrapper handler feeds both checks, since a single volume report may hold the
                // remote user, the local user or both.
                teacher.OnAudioVolumeIndication += (speakers, count, total) => { remoteVolumes.Offer(speakers); localVolumes.Offer(speakers); };
                Assert.True(teacher.JoinChannel(null, channel, "1", null));
                Assert.True(student.JoinChannel(null, channel, "2", null));

                // At the SDK level uid 2 reports 153, while the wrapper's list gives the student's
                // microphone volume 60 and the teacher's own 100.
                Assert.Equal(153u, agoraVolumes.Wait()[0].Volume);
                Assert.Equal(60u, Array.Find(remoteVolumes.Wait(), i => i.UserId == "2").Volume);
                Assert.Equal(100u, Array.Find(localVolumes.Wait(), i => i.UserId == null).Volume);
                RainAgoraRtcStats call = stats.Wait();
                // The teacher sends 48 kbps of audio and no video, since its local video was never
                // enabled, and receives 48 of audio and 400 of video from the student.
                Assert.Equal(new object[] { (ushort)48, (ushort)0, (ushort)48, (ushort)400 },
                    new object[] { call.TxAudioKBitRate, call.TxVideoKBitRate, call.RxAudioKBitRate, call.RxVideoKBitRate });
                Assert.Equal(0, localVideo.Wait().SentBitrate);
                RainAgoraRemoteVideoStats video = remoteVideo.Wait();
                // The student's video arrives at 640x360 with a received bitrate of 400, matching
                // the receive video rate above.
                Assert.Equal(new[] { 640, 360, 400 }, new[] { video.Width, video.Height, video.ReceivedBitrate });
                // Only arrival matters for the quality events; Wait fails the fact if none for uid
                // 2 comes.
                quality.Wait();
                audioQuality.Wait();
            }
        }
    }
}
