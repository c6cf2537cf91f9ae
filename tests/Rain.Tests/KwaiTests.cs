/*
 * Drives RainKwaiRtcEngine, its audio and video device managers, canvases, screen sharing and
 * transcoding through xUnit facts, and checks wrapper results and events as well as the underlying
 * KwaiRtcEngine reached by Sdk. Initialized sets an app name, a version and a numeric user id
 * before Initialize, and that id then keys canvases and channel membership. Facts that need
 * participants open several engines in one fresh channel from NewChannel, and the screen-sharing
 * fact shows a real form with ShowWindow so that it appears in the SDK's window list. Events that
 * arrive later are collected with BlockingCollection or CountdownEvent under timeouts, and one
 * fact raises an SDK callback directly through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Rain.Live;
using Rain.Live.Kwai;
using Xunit;
using Sdk = Rain.Kwai;

namespace Rain.Tests
{
    /// <summary>
    /// Kwai's jobs through RainKwaiRtcEngine and the other RainKwai classes, against the Rain.LiveSDK stand-in.
    /// Not beside TencentTests: both list the process's windows and show their own.
    /// </summary>
    [Collection("Windows")]
    public class KwaiTests
    {
        /// <summary>
        /// Where a type is expected, Sdk is the alias of the Rain.Kwai namespace; as a call it is
        /// this method, which returns the SDK engine behind the wrapper's Instance.
        /// </summary>
        private static Sdk.KwaiRtcEngine Sdk(RainKwaiRtcEngine engine)
        {
            return (Sdk.KwaiRtcEngine)engine.Instance;
        }

        private static RainKwaiRtcEngine Initialized(string userId)
        {
            var engine = new RainKwaiRtcEngine();
            // Must come before Initialize. The user id must be numeric and is kept as a ulong.
            engine.SetParamsBeforeInit("RainClassroom", "5.0", userId);
            engine.Initialize("kwai-app");
            return engine;
        }

        /// <summary>
        /// Shows a window of that title (a WinForms form, which this project does not reference).
        /// </summary>
        internal static IDisposable ShowWindow(string title)
        {
            // Loading the type by its assembly-qualified name means the project needs no reference
            // to WinForms.
            Type form = Type.GetType("System.Windows.Forms.Form, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            var window = (IDisposable)Activator.CreateInstance(form);
            form.GetProperty("Text").SetValue(window, title);
            // The parameterless Show is picked explicitly because Form also has an overload that
            // takes an owner.
            form.GetMethod("Show", Type.EmptyTypes).Invoke(window, null);
            // The form is returned as IDisposable so that a using block closes it.
            return window;
        }

        private static string NewChannel()
        {
            // A name of its own for each fact, so engines from different facts never meet in a
            // channel.
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void InitializeSetsUpTheSdkAndDisposeReleasesIt()
        {
            var engine = new RainKwaiRtcEngine();
            Assert.True(engine.SetParamsBeforeInit("RainClassroom", "5.0", "1001"));
            Assert.True(engine.Initialize("kwai-app"));
            Sdk.KwaiRtcEngine sdk = Sdk(engine);
            // The wrapper's context wraps the same context object the SDK engine holds.
            Assert.Same(engine.EngineContext.Instance, sdk.Context);
            // The user id string "1001" is stored as 1001UL.
            Assert.Equal(new object[] { "RainClassroom", "5.0", 1001UL },
                new object[] { engine.EngineContext.AppName, engine.EngineContext.AppVersion, engine.EngineContext.UserId });
            // Defaults after Initialize: audio and video enabled, local video disabled and local
            // audio unmuted.
            Assert.Equal(new[] { true, true, false, false },
                new[] { sdk.AudioEnabled, sdk.VideoEnabled, sdk.LocalVideoEnabled, sdk.LocalAudioMuted });
            engine.Dispose();
            Assert.True(sdk.Disposed);

            // A non-numeric user id makes SetParamsBeforeInit return false.
            Assert.False(new RainKwaiRtcEngine().SetParamsBeforeInit("RainClassroom", "5.0", "teacher"));
        }

        [Fact]
        public void JoinAndLeaveAChannelWithTheirEvents()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine engine = Initialized("2001"))
            {
                var events = new List<string>();
                engine.OnJoinChannelSuccess += () => events.Add("joined");
                engine.OnRejoinChannelSuccess += () => events.Add("rejoined");
                engine.OnLeaveChannel += () => events.Add("left");
                // The SDK-level join and leave events carry the channel and a success flag, and
                // each comes before the matching wrapper event.
                engine.EngineContext.OnJoinChannel += (ch, ok, err) => events.Add("join " + ch + " " + ok);
                engine.EngineContext.OnLeaveChannel += (ch, ok, err) => events.Add("leave " + ch + " " + ok);
                Assert.True(engine.JoinChannel(null, channel, "2001", null));
                Assert.True(engine.IsJoined());
                // Joining passes the channel, the numeric user id and the app id from Initialize
                // to the SDK.
                Assert.Equal(new object[] { channel, 2001UL, "kwai-app" }, new object[] { Sdk(engine).ChannelId, Sdk(engine).UserId, Sdk(engine).AppId });
                Assert.True(engine.LeaveChannel());
                Assert.False(engine.IsJoined());
                // Leaving clears the SDK's channel id.
                Assert.Null(Sdk(engine).ChannelId);
                Assert.Equal(new[] { "join " + channel + " True", "joined", "leave " + channel + " True", "left" }, events);
            }
        }

        [Fact]
        public void JoinAndLeaveAreRefusedWhereWrong()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine first = Initialized("2101"), second = Initialized("2101"))
            {
                // The string user id must be numeric.
                Assert.False(first.JoinChannel(null, channel, "teacher", null));
                // Leaving while not joined returns true from the bool form but a negative code
                // from kLeaveChannel.
                Assert.True(first.LeaveChannel());
                Assert.True(first.kLeaveChannel() < 0);
                Assert.True(first.JoinChannel(null, channel, "2101", null));
                // A second join from an engine already in a channel fails.
                Assert.True(first.kJoinChannel(null, "kwai-app", 2101, channel) < 0);
                var errors = new List<int>();
                second.OnError += (code, msg) => errors.Add(code);
                // Another engine with the same user id is refused in that channel, with a single
                // error event.
                Assert.False(second.JoinChannel(null, channel, "2101", null));
                Assert.False(second.IsJoined());
                Assert.Single(errors);
            }
            using (RainKwaiRtcEngine engine = Initialized("2301"))
            {
                bool joined = false;
                engine.OnJoinChannelSuccess += () => joined = true;
                Assert.True(engine.JoinChannel(null, NewChannel(), "2301", null));
                // Reset so that only the failed callback raised below could set it.
                joined = false;
                // the SDK's join callback with a failure and its error code
                typeof(Sdk.KwaiRtcEngineContext).GetMethod("Raise", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Sdk(engine).Context, new object[] { "OnJoinChannel", new object[] { Sdk(engine).ChannelId, false, 17 } });
                // After a failed join callback, the wrapper raises no join success and reports
                // that it is not joined, even though the earlier JoinChannel returned true.
                Assert.False(joined);
                Assert.False(engine.IsJoined());
            }
            using (var engine = new RainKwaiRtcEngine())
            {
                // Without SetParamsBeforeInit and Initialize, kJoinChannel returns a negative
                // code.
                Assert.True(engine.kJoinChannel(null, "kwai-app", 2201, NewChannel()) < 0);
            }
        }

        [Fact]
        public void LocalAudioAndVideoOnALocalCanvas()
        {
            using (RainKwaiRtcEngine engine = Initialized("3001"))
            {
                Sdk.KwaiRtcEngine sdk = Sdk(engine);
                Assert.True(engine.EnableLocalAudio(false));
                Assert.True(engine.EnableLocalVideo(true));
                Assert.True(engine.MuteLocalVideo(true));
                Assert.True(engine.MuteLocalAudio(true));
                // Each call reaches the SDK: local video is enabled, and video and audio are
                // muted.
                Assert.Equal(new[] { true, true, true }, new[] { sdk.LocalVideoEnabled, sdk.LocalVideoMuted, sdk.LocalAudioMuted });
                Assert.True(engine.MuteLocalVideo(false));
                Assert.False(sdk.LocalVideoMuted);

                Assert.True(engine.SetupLocalVideo(new IntPtr(0x3001)));
                Assert.True(engine.StartPreview());
                // SetupLocalVideo builds the canvas with the engine's own user id, 3001.
                Assert.Equal(new object[] { new IntPtr(0x3001), 3001UL }, new object[] { sdk.LocalCanvas.View, sdk.LocalCanvas.UserId });
                using (var canvas = new RainKwaiVideoCanvas(new IntPtr(0x3002), RenderScaleMode.FitWithLetterBoxing, true, null, 3001))
                {
                    // kSetupLocalVideo hands over the canvas's SDK object itself, so the SDK's
                    // local canvas is that same instance.
                    Assert.Equal(0, engine.kSetupLocalVideo(canvas));
                    Assert.Same(canvas.Instance, sdk.LocalCanvas);
                    Assert.Equal(new object[] { new IntPtr(0x3002), true }, new object[] { canvas.View, canvas.Mirror });
                }
                Assert.True(engine.StopPreview());
            }
        }

        [Fact]
        public void RemoteUsersArriveChangeTheirMediaAndLeaveAndAreMuted()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine teacher = Initialized("4001"))
            {
                var seen = new List<string>();
                teacher.OnUserJoined += id => seen.Add("joined " + id);
                teacher.OnUserOffline += (id, reason) => seen.Add("offline " + id);
                teacher.OnRemoteAudioStateChanged += (id, on) => seen.Add("audio " + id + " " + on);
                teacher.OnRemoteVideoStateChanged += (id, on) => seen.Add("video " + id + " " + on);
                teacher.EngineContext.OnRemoteMicMute += (ch, id) => seen.Add("mic muted " + id);
                teacher.EngineContext.OnRemoteVideoUnmute += (ch, id) => seen.Add("camera on " + id);
                Assert.True(teacher.JoinChannel(null, channel, "4001", null));
                // Not in a using block: it is disposed below without leaving, and disposal alone
                // takes it offline for the teacher.
                RainKwaiRtcEngine student = Initialized("4002");
                var studentSaw = new List<string>();
                student.OnUserJoined += id => studentSaw.Add(id);
                Assert.True(student.JoinChannel(null, channel, "4002", null));
                Assert.True(student.MuteLocalAudio(true));
                Assert.True(student.EnableLocalVideo(true));
                Assert.True(student.MuteLocalAudio(false));
                student.Dispose();
                // The student sees only the teacher, who was already in the channel.
                Assert.Equal(new[] { "4001" }, studentSaw);
                // Step by step: the student joins with video off. MuteLocalAudio(true) gives the
                // SDK's mic-muted event and then audio off. EnableLocalVideo gives camera on and
                // then video on, unmuting gives audio on, and Dispose gives offline.
                Assert.Equal(new[] { "joined 4002", "video 4002 False", "mic muted 4002", "audio 4002 False",
                    "camera on 4002", "video 4002 True", "audio 4002 True", "offline 4002" }, seen);

                Sdk.KwaiRtcEngine sdk = Sdk(teacher);
                // Remote setup and mutes succeed for user 4003 although no such user joined, and
                // the SDK keeps them per uid.
                Assert.True(teacher.SetupRemoteVideo("4003", new IntPtr(0x4003)));
                Assert.Equal(new IntPtr(0x4003), sdk.RemoteCanvas(4003).View);
                Assert.True(teacher.MuteRemoteAudio("4003", true));
                Assert.True(teacher.MuteRemoteVideo("4003", true));
                // The k form takes the channel and an array of numeric ids.
                Assert.Equal(0, teacher.kMuteRemoteVideoStreams(channel, new ulong[] { 4004, 4005 }, true));
                Assert.True(teacher.MuteAllRemoteAudio(true));
                Assert.True(teacher.MuteAllRemoteVideo(true));
                // A single unmute overrides the mute-all for 4004 only, while AllRemoteVideoMuted
                // stays true.
                Assert.True(teacher.MuteRemoteVideo("4004", false));
                Assert.Equal(new[] { true, true, false, true, true, true },
                    new[] { sdk.RemoteAudioMuted(4003), sdk.RemoteVideoMuted(4003), sdk.RemoteVideoMuted(4004), sdk.RemoteVideoMuted(4005),
                        sdk.AllRemoteAudioMuted, sdk.AllRemoteVideoMuted });
            }
        }

        [Fact]
        public void RemoteCallsRefuseWhatIsNoUserIdOrOutsideAChannel()
        {
            using (RainKwaiRtcEngine engine = Initialized("4101"))
            {
                // Remote calls fail outside a channel, even with a numeric id.
                Assert.False(engine.MuteRemoteAudio("4102", true));
                Assert.False(engine.MuteAllRemoteVideo(true));
                Assert.True(engine.JoinChannel(null, NewChannel(), "4101", null));
                // Inside a channel, a non-numeric id is still refused.
                Assert.False(engine.MuteRemoteVideo("student", true));
                Assert.False(engine.SetupRemoteVideo("student", new IntPtr(0x4102)));
            }
        }

        [Fact]
        public void MicrophonesAndSpeakersAreListedChosenSetAndTested()
        {
            using (RainKwaiRtcEngine engine = Initialized("5001"))
            {
                var devices = (RainKwaiAudioDeviceManager)engine.AudioDeviceManager;
                Sdk.KwaiAudioDeviceManager sdk = Sdk(engine).AudioDeviceManager;
                // Device ids are taken from these lists rather than written out, unlike the names
                // checked below.
                List<DeviceInfo> mics = devices.GetMicDevices(), speakers = devices.GetSpeakerDevices();
                Assert.Equal(new[] { "Virtual Microphone 1", "Virtual Microphone 2" }, mics.ConvertAll(d => d.Name));
                Assert.Equal(new[] { "Virtual Speaker 1", "Virtual Speaker 2" }, speakers.ConvertAll(d => d.Name));
                Assert.True(devices.SetMicDevice(mics[1].Id));
                Assert.True(devices.SetSpeakerDevice(speakers[1].Id));
                Assert.Equal(new[] { mics[1].Id, speakers[1].Id }, new[] { devices.GetMicDevice(), devices.GetSpeakerDevice() });
                // kSetPlaybackDevice sets the SDK's playback device directly, replacing the
                // speaker chosen above.
                Assert.Equal(0, devices.kSetPlaybackDevice(speakers[0].Id));
                Assert.Equal(speakers[0].Id, sdk.PlaybackDevice);
                // 150 is clamped to 100.
                Assert.True(devices.SetMicDeviceVolume(150));
                Assert.True(devices.SetSpeakerDeviceVolume(30));
                Assert.Equal(new[] { 100, 30 }, new[] { devices.GetMicDeviceVolume(), devices.GetSpeakerDeviceVolume() });

                var volumes = new BlockingCollection<int>();
                var testVolumes = new BlockingCollection<int>();
                // These volumes arrive through events after the calls, so they are queued and
                // taken with a 3000 ms timeout.
                engine.EngineContext.OnMicrophoneInfo += (ch, info) => volumes.Add(info.CurrentVolume);
                engine.OnTestMicVolume += testVolumes.Add;
                Assert.True(devices.SetMicDeviceVolume(60));
                // The microphone test turns on loopback testing. Both the SDK's microphone info
                // and OnTestMicVolume report 60, the volume set just before, not the 100 passed
                // here.
                Assert.True(devices.StartMicDeviceTest(100));
                Assert.True(sdk.LoopbackTesting);
                Assert.True(volumes.TryTake(out int volume, 3000));
                Assert.Equal(60, volume);
                Assert.True(testVolumes.TryTake(out volume, 3000));
                Assert.Equal(60, volume);
                Assert.True(devices.StopMicDeviceTest());
                // The k form of the recording test returns 0 and is stopped the same way.
                Assert.Equal(0, devices.StartRecordingDeviceTest(100));
                Assert.Equal(0, devices.StopRecordingDeviceTest());
                Assert.True(devices.StartSpeakerDeviceTest("ding.wav"));
                // The speaker test hands the file to the SDK, and stopping it sets the file back
                // to null.
                Assert.Equal("ding.wav", sdk.PlaybackTestFile);
                Assert.True(devices.StopSpeakerDeviceTest());
                Assert.Null(sdk.PlaybackTestFile);
            }
        }

        [Fact]
        public void DevicesRefuseUnknownIdsAndChooseWithoutTheResultEventBeforeInitialize()
        {
            using (var engine = new RainKwaiRtcEngine())
            {
                RainAudioDeviceManager devices = engine.AudioDeviceManager;
                // Before Initialize, listing returns null, but choosing a known speaker still
                // reaches the SDK.
                Assert.Null(devices.GetMicDevices());
                Assert.True(devices.SetSpeakerDevice("speaker-2"));
                Assert.Equal("speaker-2", Sdk(engine).AudioDeviceManager.PlaybackDevice);
                Assert.False(devices.SetSpeakerDevice("speaker-9"));
                // An empty file name is refused.
                Assert.False(devices.StartSpeakerDeviceTest(""));
            }
            using (RainKwaiRtcEngine engine = Initialized("5101"))
            {
                Assert.False(engine.AudioDeviceManager.SetMicDevice("microphone-9"));
                // Once initialized, unknown microphone and camera ids are refused.
                Assert.False(engine.VideoDeviceManager.SetVideoDevice("camera-9"));
            }
        }

        [Fact]
        public void CamerasAreListedChosenAndTestedOnAWindow()
        {
            using (RainKwaiRtcEngine engine = Initialized("6001"))
            {
                var cameras = (RainKwaiVideoDeviceManager)engine.VideoDeviceManager;
                Sdk.KwaiRtcEngine sdk = Sdk(engine);
                List<DeviceInfo> list = cameras.GetVideoDevices();
                Assert.Equal(new[] { "Virtual Camera 1", "Virtual Camera 2" }, list.ConvertAll(d => d.Name));
                Assert.True(cameras.SetVideoDevice(list[1].Id));
                Assert.Equal(list[1].Id, cameras.GetVideoDevice());
                // kSetDevice sets the SDK's camera directly, replacing the choice made by
                // SetVideoDevice.
                Assert.Equal(0, cameras.kSetDevice(list[0].Id));
                Assert.Equal(list[0].Id, sdk.VideoDeviceManager.Device);

                Assert.True(engine.SetupLocalVideo(new IntPtr(0x6001)));
                // The device test enables local video and moves the local canvas to the test
                // window, and stopping it restores the canvas from SetupLocalVideo.
                Assert.True(cameras.StartVideoDeviceTest(new IntPtr(0x6002)));
                Assert.Equal(new object[] { true, new IntPtr(0x6002) }, new object[] { sdk.LocalVideoEnabled, sdk.LocalCanvas.View });
                Assert.True(cameras.StopVideoDeviceTest());
                Assert.Equal(new IntPtr(0x6001), sdk.LocalCanvas.View);
                // The k device test sets only the TestView of the SDK's device manager.
                Assert.Equal(0, cameras.StartDeviceTest(new IntPtr(0x6003)));
                Assert.Equal(new IntPtr(0x6003), sdk.VideoDeviceManager.TestView);
                Assert.Equal(0, cameras.StopDeviceTest());
            }
        }

        [Fact]
        public void ScreensAndWindowsAreListedSharedAndStopped()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine teacher = Initialized("7001"), student = Initialized("7002"))
            using (ShowWindow("Kwai " + channel))
            {
                var lists = new BlockingCollection<RainKwaiScreenCaptureInfo[]>();
                // Both listing calls answer through this one event, so each TryTake takes the next
                // list.
                teacher.EngineContext.OnGetScreenCaptureInfo += (ok, infos) => lists.Add(infos);
                Assert.Equal(0, teacher.kGetScreenDisplaysInfo());
                Assert.True(lists.TryTake(out RainKwaiScreenCaptureInfo[] screens, 5000));
                // The first display has capture id 1 and a non-empty thumbnail.
                Assert.Equal(1, screens[0].CaptureId);
                Assert.NotEmpty(screens[0].ThumbnailData);
                Assert.Equal(0, teacher.kGetScreenWindowsInfo());
                Assert.True(lists.TryTake(out RainKwaiScreenCaptureInfo[] windows, 5000));
                // The window shown by ShowWindow is found by its title, which is unique to this
                // channel.
                RainKwaiScreenCaptureInfo window = Array.Find(windows, w => w.WindowName == "Kwai " + channel);

                var seen = new List<string>();
                teacher.EngineContext.OnLocalScreenCaptureStopped += ch => seen.Add("stopped");
                student.EngineContext.OnRemoteScreenCaptureStarted += (ch, uid) => seen.Add("started " + uid);
                student.EngineContext.OnRemoteScreenCaptureStopped += (ch, uid) => seen.Add("stopped " + uid);
                Assert.True(teacher.JoinChannel(null, channel, "7001", null));
                Assert.True(student.JoinChannel(null, channel, "7002", null));
                // The capture id travels in SourceId as an IntPtr.
                var source = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Screen, SourceId = new IntPtr(screens[0].CaptureId) };
                Assert.True(teacher.StartScreenCapture(IntPtr.Zero, source, default(RainRectangle), false));
                Assert.Equal(1L, Sdk(teacher).SharedDisplay);
                source = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Window, SourceId = new IntPtr(window.CaptureId) };
                // Starting a window share while the display is shared replaces the display share,
                // and the given view becomes the local canvas.
                Assert.True(teacher.StartScreenCapture(new IntPtr(0x7003), source, default(RainRectangle), false));
                // The SDK keeps the window's capture id as a uint.
                Assert.Equal(new object[] { (uint)window.CaptureId, new IntPtr(0x7003) }, new object[] { Sdk(teacher).SharedWindow, Sdk(teacher).LocalCanvas.View });
                using (var canvas = new RainKwaiVideoCanvas(new IntPtr(0x7004), channel, 7001))
                {
                    Assert.Equal(0, student.kSetupRemoteScreenCapture(canvas));
                    // The remote screen canvas is stored for user 7001 under RemoteCanvas's true
                    // flag, as the same SDK object.
                    Assert.Same(canvas.Instance, Sdk(student).RemoteCanvas(7001, true));
                }
                Assert.True(teacher.StopScreenCapture());
                Assert.False(Sdk(teacher).Sharing);
                // Switching from the display to the window stops the first share: the teacher's
                // "stopped" and the student's "stopped 7001" come before the second "started
                // 7001". StopScreenCapture then gives the last pair.
                Assert.Equal(new[] { "started 7001", "stopped", "stopped 7001", "started 7001", "stopped", "stopped 7001" }, seen);
            }
        }

        [Fact]
        public void ScreenCaptureRefusesUnknownSourcesAndStoppingWhatIsNotShared()
        {
            using (RainKwaiRtcEngine engine = Initialized("7101"))
            {
                var display = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Screen, SourceId = new IntPtr(1) };
                // Capture is refused outside a channel.
                Assert.False(engine.StartScreenCapture(IntPtr.Zero, display, default(RainRectangle), false));
                Assert.True(engine.JoinChannel(null, NewChannel(), "7101", null));
                // Stopping when nothing is shared returns false.
                Assert.False(engine.StopScreenCapture());
                display.SourceId = new IntPtr(99);
                // Display 99 and a window handle that is not in the window list are both refused.
                Assert.False(engine.StartScreenCapture(IntPtr.Zero, display, default(RainRectangle), false));
                var window = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Window, SourceId = new IntPtr(0x7102) };
                Assert.False(engine.StartScreenCapture(IntPtr.Zero, window, default(RainRectangle), false));
            }
        }

        [Fact]
        public void TranscodingWithLayoutsAndPublishingWithItsStreamingStates()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine engine = Initialized("8001"))
            using (var transcoding = new RainKwaiLiveTranscoding())
            {
                transcoding.VideoWidth = 1280;
                transcoding.VideoHeight = 720;
                transcoding.VideoBitrate = 1500;
                transcoding.VideoFrameRate = 20;
                transcoding.VideoGop = 40;
                // The enum values are set from raw numbers and read back as the same numbers.
                transcoding.VideoCodecProfile = (VideoCodecProfile)100;
                transcoding.AudioSampleRate = (AudioSampleRateType)44100;
                transcoding.AudioBitrate = 64;
                transcoding.AudioChannels = (AudioChannels)2;
                transcoding.AudioCodecProfile = (AudioCodecProfile)1;
                Assert.Equal(new[] { 1280, 720, 1500, 20, 40, 100, 44100, 64, 2, 1 },
                    new[] { transcoding.VideoWidth, transcoding.VideoHeight, transcoding.VideoBitrate, transcoding.VideoFrameRate, transcoding.VideoGop,
                        (int)transcoding.VideoCodecProfile, (int)transcoding.AudioSampleRate, transcoding.AudioBitrate, (int)transcoding.AudioChannels,
                        (int)transcoding.AudioCodecProfile });
                // User 8001 appears twice, once for the camera and once for screen sharing, told
                // apart by IsScreenSharing.
                transcoding.SetUsers(new List<RainRtcTranscodingUser>
                {
                    new RainKwaiVideoLayout { UserId = "8001", Rectangle = new RainRectangle(0, 0, 960, 720) },
                    new RainKwaiVideoLayout { UserId = "8001", Rectangle = new RainRectangle(960, 0, 320, 180), IsScreenSharing = true },
                    new RainKwaiVideoLayout { UserId = "8002", Rectangle = new RainRectangle(960, 180, 320, 180), PureAudio = true }
                });
                // Each layout comes back with its position, size and both flags.
                Assert.Equal(new[] { "8001 0 0 960 720 False False", "8001 960 0 320 180 True False", "8002 960 180 320 180 False True" },
                    transcoding.GetUsers().ConvertAll(u => string.Join(" ", u.UserId, u.Rectangle.X, u.Rectangle.Y, u.Rectangle.Width, u.Rectangle.Height,
                        ((RainKwaiVideoLayout)u).IsScreenSharing, u.PureAudio)));

                var states = new List<string>();
                engine.EngineContext.OnRtmpStreamingStateChanged += (ch, url, state, error) => states.Add(url + " " + (int)state);
                Assert.True(engine.JoinChannel(null, channel, "8001", null));
                Assert.True(engine.SetLiveTranscodingConfig(transcoding));
                // The config reaches the SDK with width 1280.
                Assert.Equal(1280, Sdk(engine).Transcoding.Width);
                Assert.True(engine.StartPublishing("rtmp://cdn/a"));
                // A second URL replaces the first, so only b is published.
                Assert.True(engine.StartPublishing("rtmp://cdn/b"));
                Assert.Equal(new[] { "rtmp://cdn/b" }, Sdk(engine).PublishUrls);
                Assert.True(engine.StopPublishing());
                Assert.Empty(Sdk(engine).PublishUrls);
                // Each URL passes through states 1 and 2 on start and 0 on stop, and a is stopped
                // before b starts.
                Assert.Equal(new[] { "rtmp://cdn/a 1", "rtmp://cdn/a 2", "rtmp://cdn/a 0", "rtmp://cdn/b 1", "rtmp://cdn/b 2", "rtmp://cdn/b 0" }, states);
                // Stopping transcoding for the channel clears the SDK's config.
                Assert.Equal(0, engine.kStopLiveTranscoding(channel));
                Assert.Null(Sdk(engine).Transcoding);
            }
        }

        [Fact]
        public void PublishingRefusesNoUrlNoTranscodingAndOutsideAChannel()
        {
            using (RainKwaiRtcEngine engine = Initialized("8101"))
            using (var transcoding = new RainKwaiLiveTranscoding())
            {
                // Outside a channel, both publishing and setting a config are refused.
                Assert.False(engine.StartPublishing("rtmp://cdn/c"));
                Assert.False(engine.SetLiveTranscodingConfig(transcoding));
                string channel = NewChannel();
                Assert.True(engine.JoinChannel(null, channel, "8101", null));
                // Inside a channel, an empty URL and a null config are refused, and stopping
                // transcoding that was never set returns a negative code.
                Assert.False(engine.StartPublishing(""));
                Assert.False(engine.SetLiveTranscodingConfig(null));
                Assert.True(engine.kStopLiveTranscoding(channel) < 0);
            }
        }

        [Fact]
        public void StatisticsQualityMicrophoneAndSpeakersWhileInAChannel()
        {
            string channel = NewChannel();
            using (RainKwaiRtcEngine teacher = Initialized("9001"), student = Initialized("9002"))
            using (var all = new CountdownEvent(9))
            {
                var got = new ConcurrentDictionary<string, string>();
                // TryAdd keeps the first value for each key and signals only for a new key, so the
                // nine-count countdown completes once all nine kinds have reported.
                Action<string, string> add = (key, value) => { if (got.TryAdd(key, value)) all.Signal(); };
                RainKwaiRtcEngineContext context = teacher.EngineContext;
                context.OnRtcStats += (ch, s) => add("rtc", s.TxKBitrate + " " + s.RxKBitrate + " " + (s.MemoryAppUsageKBytes > 0));
                context.OnNetworkQuality += (ch, s) => add("network", s.HasConnected + " " + s.UplinkBandWidth + " " + s.DownlinkBandWidth);
                context.OnLocalAudioStats += (ch, s) => add("local audio", s.SentBitrate + " " + s.SentSampleRate);
                context.OnLocalVideoStats += (ch, s) => add("local video", s.SentBitrate + " " + s.EncodedFrameWidth);
                context.OnRemoteAudioStats += (ch, s) => add("remote audio", s.UserId + " " + s.ReceivedBitrate);
                context.OnRemoteVideoStats += (ch, s) => add("remote video", s.UserId + " " + s.Width + "x" + s.Height + " " + s.RendererOutputFrameRate);
                context.OnMicrophoneInfo += (ch, info) => add("microphone", info.Mute + " " + info.CurrentVolume);
                context.OnActiveSpeakersChanged += (ch, ids) => add("speakers", string.Join(",", ids));
                teacher.OnAudioVolumeIndication += (speakers, n, total) => add("volumes", n + " " + (speakers[0].UserId ?? "me") + " " + total);
                // The student enables video and mutes audio, and the teacher sets up the student's
                // view, before either joins; the student joins first.
                Assert.True(student.EnableLocalVideo(true));
                Assert.True(student.MuteLocalAudio(true));
                Assert.True(teacher.SetupRemoteVideo("9002", new IntPtr(0x9002)));
                Assert.True(student.JoinChannel(null, channel, "9002", null));
                Assert.True(teacher.JoinChannel(null, channel, "9001", null));
                Assert.True(all.Wait(6000));
                // The student's muted audio gives a remote audio bitrate of 0. The teacher never
                // enabled local video, so its sent video is 0 at width 0. The student's video
                // arrives at 640x360 and 15 fps, and the teacher's single volume entry is its own,
                // with a null id, at 100.
                Assert.Equal(new Dictionary<string, string>
                {
                    { "rtc", "48 600 True" }, { "network", "True 48 600" }, { "local audio", "48 48000" }, { "local video", "0 0" },
                    { "remote audio", "9002 0" }, { "remote video", "9002 640x360 15" }, { "microphone", "False 100" }, { "speakers", "0" },
                    { "volumes", "1 me 100" }
                }, got);
            }
        }
    }
}
