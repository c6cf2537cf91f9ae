/*
 * Exercises the RainTencentRtcCloud wrapper end to end: each test builds engines through
 * NewEngine, drives them through the Rain-level API, and checks both the wrapper's own events and
 * the vendor-style events on engine.Callback. CloudOf reaches the TencentRtcCloud underneath, so a
 * test can also assert on the state that reached it. Tests that need a room draw a fresh numeric
 * id from NewRoom, and two engines joining that id see each other's arrivals, streams, volumes and
 * departures. Reports that arrive from another thread are caught with First<T>, which keeps the
 * first acceptable value and lets the test block until it comes. Engines are disposed when a test
 * ends, through using blocks or an explicit Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
    [Collection("Windows")]
    public class TencentTests
    {
        /// <summary>
        /// Fails the test at once if Initialize refuses the numeric app id; the same id comes back
        /// as SDKAppId in the room parameters checked in JoinAndLeaveARoom.
        /// </summary>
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
            // The hash is cast to uint, reduced modulo 4000000000 and shifted by one, so the id is
            // a decimal string in 1..4000000000 that uint.Parse accepts; for example a hash of -1
            // becomes 4294967295, then 294967295, then 294967296.
            return ((uint)Guid.NewGuid().GetHashCode() % 4000000000u + 1).ToString();
        }

        private static TencentRtcCloud CloudOf(RainTencentRtcCloud engine)
        {
            // The cast throws InvalidCastException if Instance holds any other type, which fails
            // the test rather than letting it assert on the wrong object.
            return (TencentRtcCloud)engine.Instance;
        }

        [Fact]
        public void InitializeSetsUpTheCloudAndDisposeReleasesIt()
        {
            // Built outside a using block so Dispose can be called explicitly and the cloud's
            // Disposed flag read afterwards.
            RainTencentRtcCloud engine = NewEngine();
            TencentRtcCloud cloud = CloudOf(engine);
            Assert.NotNull(engine.Callback);
            // After Initialize the engine acts as an anchor, reports volumes every 2000 ms, runs
            // local audio unmuted, and keeps local video muted with no preview window until one is
            // given.
            Assert.Equal((int)TRTCRoleType.TRTCRoleAnchor, cloud.Role);
            Assert.Equal(2000u, cloud.VolumeEvaluationInterval);
            Assert.True(cloud.LocalAudioStarted);
            Assert.Null(cloud.LocalPreview);
            Assert.False(cloud.LocalAudioMuted);
            Assert.True(cloud.LocalVideoMuted);
            // Default main stream is 640x360 at 550 and the sub stream 1280x720 at 1600 and 15
            // fps; the 640x360 size shows up again in first-frame events and in the sent
            // statistics.
            Assert.Equal((int)TRTCVideoResolution.TRTCVideoResolution_640_360, cloud.VideoEncParam.VideoResolution);
            Assert.Equal(550u, cloud.VideoEncParam.VideoBitrate);
            Assert.Equal((int)TRTCVideoResolution.TRTCVideoResolution_1280_720, cloud.SubStreamEncParam.VideoResolution);
            Assert.Equal(1600u, cloud.SubStreamEncParam.VideoBitrate);
            Assert.Equal(15u, cloud.SubStreamEncParam.VideoFps);
            engine.Dispose();
            Assert.True(cloud.Disposed);
        }

        [Fact]
        public void AppIdThatIsNotANumberIsRefused()
        {
            var engine = new RainTencentRtcCloud();
            // Dispose runs in finally even though Initialize returned false, so Dispose has to
            // cope with an engine that was never set up.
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
        public void JoinAndLeaveARoom()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                // exited and switched start at -1 so an asserted 0 proves the callback ran;
                // entered starts at 0 so a positive value proves a successful enter.
                int entered = 0, exited = -1, switched = -1;
                bool joined = false, left = false;
                engine.Callback.OnEnterRoom += result => entered = result;
                engine.Callback.OnExitRoom += reason => exited = reason;
                engine.Callback.OnSwitchRole += (code, msg) => switched = (int)code;
                engine.OnJoinChannelSuccess += () => joined = true;
                engine.OnLeaveChannel += () => left = true;
                string room = NewRoom();

                // Arguments are user sig, room id, user id and private map key, as the RoomParams
                // assertions below show; the join callbacks have already run when JoinChannel
                // returns.
                Assert.True(engine.JoinChannel("sig", room, "teacher", "key"));
                Assert.True(engine.IsJoined());
                Assert.True(entered > 0);
                Assert.True(joined);
                Assert.Equal(uint.Parse(room), cloud.RoomParams.RoomId);
                Assert.Equal(1400000001u, cloud.RoomParams.SDKAppId);
                Assert.Equal("teacher", cloud.RoomParams.UserId);
                Assert.Equal("sig", cloud.RoomParams.UserSig);
                Assert.Equal("key", cloud.RoomParams.PrivateMapKey);
                // Switching to the role already held still raises OnSwitchRole, with code 0.
                engine.SwitchRole(TRTCRoleType.TRTCRoleAnchor);
                Assert.Equal(0, switched);
                using (RainTencentRtcCloud second = NewEngine())
                {
                    bool secondJoined = false;
                    second.OnJoinChannelSuccess += () => secondJoined = true;
                    // A second engine entering the same room under the same user id gets true back
                    // from JoinChannel, yet raises no join success and is not joined, so the
                    // return value alone does not prove a join.
                    Assert.True(second.JoinChannel("sig", room, "teacher", null));
                    Assert.False(secondJoined);
                    Assert.False(second.IsJoined());
                }

                // Leaving raises OnExitRoom with reason 0 and OnLeaveChannel, and clears the room
                // parameters on the cloud.
                Assert.True(engine.LeaveChannel());
                Assert.False(engine.IsJoined());
                Assert.Equal(0, exited);
                Assert.True(left);
                Assert.Null(cloud.RoomParams);
            }
        }

        [Fact]
        public void RoomIdThatIsNotANumberIsRefusedAndLeavingThenDoesNothing()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                bool called = false;
                engine.OnJoinChannelSuccess += () => called = true;
                engine.OnLeaveChannel += () => called = true;
                // A room id that is not a decimal number is refused before any room is entered.
                Assert.False(engine.JoinChannel("sig", "room-1", "teacher", null));
                Assert.False(engine.IsJoined());
                // Leaving without having joined still returns true but raises no leave event,
                // which the shared called flag checks together with the refused join.
                Assert.True(engine.LeaveChannel());
                Assert.False(called);
                Assert.Null(CloudOf(engine).RoomParams);
            }
        }

        [Fact]
        public void EnterRoomWithParamsAndItsErrors()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                int entered = 0, error = 0;
                engine.Callback.OnEnterRoom += result => entered = result;
                engine.Callback.OnError += (code, msg, arg) => error = (int)code;
                // UserId is left unset on purpose: the first EnterRoom below must fail because of
                // it.
                var param = new RainTencentRTCParams { SDKAppId = 1400000001, RoomId = uint.Parse(NewRoom()), UserSig = "sig", PrivateMapKey = "key" };
                Assert.Equal("sig", param.UserSig);
                Assert.Equal("key", param.PrivateMapKey);

                // Without a user id the enter is reported through both OnEnterRoom and OnError
                // with the same negative code, and RoomParams stays null.
                engine.EnterRoom(ref param, TRTCAppScene.TRTCAppSceneVideoCall);
                Assert.Equal(-3319, entered);
                Assert.Equal(-3319, error);
                Assert.Null(CloudOf(engine).RoomParams);

                param.UserId = "teacher";
                Assert.Equal("teacher", param.UserId);
                // Once UserId is filled in, the same param enters the room and its user id is what
                // the cloud records.
                engine.EnterRoom(ref param, TRTCAppScene.TRTCAppSceneVideoCall);
                Assert.True(entered > 0);
                Assert.Equal("teacher", CloudOf(engine).RoomParams.UserId);
                engine.ExitRoom();
                Assert.Null(CloudOf(engine).RoomParams);
            }
        }
    
        [Fact]
        public void LocalAudioVideoPreviewAndEncoders()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                // Nullable flags let each assertion tell a false from an event that never fired.
                bool? audioMuted = null, videoMuted = null;
                engine.OnMuteLocalAudio += muted => audioMuted = muted;
                engine.OnMuteLocalVideo += muted => videoMuted = muted;
                var frames = new List<string>();
                engine.OnFirstVideoFrame += (id, type, width, height) => frames.Add("'" + id + "' " + type + " " + width + "x" + height);

                // EnableLocalAudio turns the cloud's audio capture off and on, separately from the
                // mute flag set by MuteLocalAudio.
                Assert.True(engine.EnableLocalAudio(false));
                Assert.False(cloud.LocalAudioStarted);
                Assert.True(engine.EnableLocalAudio(true));
                Assert.True(cloud.LocalAudioStarted);
                Assert.True(engine.MuteLocalAudio(true));
                Assert.True(cloud.LocalAudioMuted);
                Assert.True(audioMuted);
                Assert.True(engine.MuteLocalVideo(false));
                Assert.False(cloud.LocalVideoMuted);
                Assert.False(videoMuted);

                // A second SetupLocalVideo replaces the preview window rather than failing.
                Assert.True(engine.SetupLocalVideo(new IntPtr(101)));
                Assert.Equal(new IntPtr(101), cloud.LocalPreview);
                Assert.True(engine.SetupLocalVideo(new IntPtr(102)));
                Assert.Equal(new IntPtr(102), cloud.LocalPreview);
                // Outside a room StopPreview clears the preview to null, and StartPreview brings
                // back the last window, 102.
                Assert.True(engine.StopPreview());
                Assert.Null(cloud.LocalPreview);
                Assert.True(engine.StartPreview());
                Assert.Equal(new IntPtr(102), cloud.LocalPreview);
                // Disabling local video drops the preview, and SetupLocalVideo with IntPtr.Zero
                // succeeds without starting one.
                Assert.True(engine.EnableLocalVideo(false));
                Assert.Null(cloud.LocalPreview);
                Assert.True(engine.SetupLocalVideo(IntPtr.Zero));
                Assert.Null(cloud.LocalPreview);
                // Three identical first-frame entries are expected over these calls: an empty user
                // id for the local user, stream type 0 and the default 640x360 encoder size.
                Assert.Equal(new[] { "'' 0 640x360", "'' 0 640x360", "'' 0 640x360" }, frames);

                var main = new RainTencentRTCVideoEncParam { VideoResolution = TRTCVideoResolution.TRTCVideoResolution_1280_720, VideoFps = 20, VideoBitrate = 1200, EnableAdjustRes = true };
                // The encoder settings go to the cloud as integers, so 1280x720 is stored as 112
                // and 640x360 as 108.
                engine.SetVideoEncoderParam(ref main);
                var sub = new RainTencentRTCVideoEncParam { VideoResolution = TRTCVideoResolution.TRTCVideoResolution_640_360, VideoFps = 10, VideoBitrate = 400 };
                engine.SetSubStreamEncoderParam(ref sub);
                Assert.Equal(112, cloud.VideoEncParam.VideoResolution);
                Assert.Equal(20u, cloud.VideoEncParam.VideoFps);
                Assert.Equal(1200u, cloud.VideoEncParam.VideoBitrate);
                Assert.True(cloud.VideoEncParam.EnableAdjustRes);
                Assert.Equal(108, cloud.SubStreamEncParam.VideoResolution);
                Assert.Equal(400u, cloud.SubStreamEncParam.VideoBitrate);
            }
        }

        [Fact]
        public void PreviewInARoomKeepsTheCameraAndComesBackOnRejoin()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                string room = NewRoom();
                // Unlike the outside-room case, StopPreview while in a room leaves the preview at
                // IntPtr.Zero rather than null.
                Assert.True(engine.JoinChannel("sig", room, "teacher", null));
                Assert.True(engine.SetupLocalVideo(new IntPtr(101)));
                Assert.True(engine.StopPreview());
                Assert.Equal(IntPtr.Zero, cloud.LocalPreview);
                Assert.True(engine.LeaveChannel());
                // Rejoining the same room restores the window given before the stop, 101.
                Assert.True(engine.JoinChannel("sig", room, "teacher", null));
                Assert.Equal(new IntPtr(101), cloud.LocalPreview);
            }
        }

        [Fact]
        public void CustomVideoCaptureTakesI420FramesWhileOn()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                // Sent before custom capture is on, so this frame is not counted.
                engine.SendCustomVideoData(new byte[320 * 240 * 3 / 2], 320, 240);
                engine.EnableCustomVideoCapture(true);
                // An I420 frame of 320x240 is 320*240*3/2 = 115200 bytes and is taken; the next
                // frame, 320*240*4 = 307200 bytes, does not match that size and is not counted,
                // leaving one frame.
                engine.SendCustomVideoData(new byte[320 * 240 * 3 / 2], 320, 240);
                engine.SendCustomVideoData(new byte[320 * 240 * 4], 320, 240);
                Assert.Equal(1, cloud.CustomFramesSent);
                Assert.Equal(320u, cloud.CustomFrameWidth);
                Assert.Equal(240u, cloud.CustomFrameHeight);
            }
        }
    
        [Fact]
        public void ASecondCloudInTheRoomIsSeenArrivingChangingAndLeaving()
        {
            using (RainTencentRtcCloud teacher = NewEngine())
            using (RainTencentRtcCloud student = NewEngine())
            {
                // seen records vendor callbacks and wrapper events in the order they fire, so the
                // final list checks ordering as well as content.
                var seen = new List<string>();
                RainTencentRtcCloudCallback callback = teacher.Callback;
                callback.OnRemoteUserEnterRoom += id => seen.Add("enter " + id);
                callback.OnRemoteUserLeaveRoom += (id, reason) => seen.Add("leave " + id);
                callback.OnUserAudioAvailable += (id, available) => seen.Add("audio " + id + " " + available);
                callback.OnUserVideoAvailable += (id, available) => seen.Add("video " + id + " " + available);
                teacher.OnUserJoined += id => seen.Add("joined " + id);
                teacher.OnUserOffline += (id, reason) => seen.Add("offline " + id);
                teacher.OnRemoteAudioStateChanged += (id, available) => seen.Add("remote audio " + id + " " + available);
                teacher.OnRemoteVideoStateChanged += (id, available) => seen.Add("remote video " + id + " " + available);
                teacher.OnUserMuteVideo += (id, muted) => seen.Add("mute video " + id + " " + muted);
                callback.OnFirstAudioFrame += id => seen.Add("first audio " + id);
                teacher.OnFirstVideoFrame += (id, type, width, height) => seen.Add("first frame " + id + " " + type + " " + width + "x" + height);
                var studentSaw = new List<string>();
                student.OnUserJoined += id => studentSaw.Add(id);
                student.OnSendFirstLocalAudioFrame += () => studentSaw.Add("sent audio");
                student.OnSendFirstLocalVideoFrame += type => studentSaw.Add("sent video " + type);
                string room = NewRoom();

                Assert.True(teacher.JoinChannel("sig", room, "teacher", null));
                // The remote view for the student is set before the student is in the room.
                Assert.True(teacher.SetupRemoteVideo("student", new IntPtr(301)));
                Assert.True(student.JoinChannel("sig", room, "student", null));
                Assert.True(student.SetupLocalVideo(new IntPtr(201)));
                // Unmuting local video with a preview window set is what produces the first sent
                // video frame and the teacher's video-available events.
                Assert.True(student.MuteLocalVideo(false));
                // Muting the student's audio reaches the teacher as audio unavailable, not as a
                // leave.
                Assert.True(student.MuteLocalAudio(true));
                Assert.True(student.LeaveChannel());

                // The student first sees the teacher already in the room, then its own first audio
                // frame, since local audio runs by default, then its first video frame on stream
                // type 0.
                Assert.Equal(new[] { "teacher", "sent audio", "sent video 0" }, studentSaw);
                // Each vendor callback is immediately followed by its wrapper event, and the
                // student's first frame arrives at the default 640x360 size.
                Assert.Equal(new[]
                {
                    "enter student", "joined student", "audio student True", "remote audio student True", "first audio student",
                    "video student True", "remote video student True", "mute video student False", "first frame student 0 640x360",
                    "audio student False", "remote audio student False", "leave student", "offline student"
                }, seen);
            }
        }

        [Fact]
        public void RemoteViewsAndMutes()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                // Remote views are keyed by user id together with the stream type's integer value.
                var key = Tuple.Create("student", (int)TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                Assert.True(engine.SetupRemoteVideo("student", new IntPtr(301)));
                Assert.Equal(new IntPtr(301), cloud.RemoteViews[key]);
                // Setting IntPtr.Zero removes the entry rather than storing a zero window.
                Assert.True(engine.SetupRemoteVideo("student", IntPtr.Zero));
                Assert.False(cloud.RemoteViews.ContainsKey(key));

                // Per-user mutes are kept as sets of user ids and lifted one user at a time, while
                // the all-users mutes are separate flags.
                Assert.True(engine.MuteRemoteAudio("student", true));
                Assert.True(engine.MuteRemoteVideo("student", true));
                Assert.Contains("student", cloud.MutedRemoteAudio);
                Assert.Contains("student", cloud.MutedRemoteVideo);
                Assert.True(engine.MuteRemoteAudio("student", false));
                Assert.DoesNotContain("student", cloud.MutedRemoteAudio);
                Assert.True(engine.MuteAllRemoteAudio(true));
                Assert.True(engine.MuteAllRemoteVideo(true));
                Assert.True(cloud.AllRemoteAudioMuted);
                Assert.True(cloud.AllRemoteVideoMuted);
            }
        }

        [Fact]
        public void MicrophonesAndSpeakersListChooseVolumeAndTest()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                RainAudioDeviceManager audio = engine.AudioDeviceManager;
                // The property and the getter return the same manager object.
                Assert.Same(audio, engine.GetAudioDeviceManager());
                // Microphones are compared by Id and speakers by Name, while SetSpeakerDevice
                // below takes the id speaker-2.
                Assert.Equal(new[] { "microphone-1", "microphone-2" }, audio.GetMicDevices().Select(d => d.Id));
                Assert.Equal(new[] { "Virtual Speaker 1", "Virtual Speaker 2" }, audio.GetSpeakerDevices().Select(d => d.Name));
                var changes = new List<string>();
                // Each entry is device id, device type and state as integers: the microphone
                // change reports type 0 and the speaker change type 1.
                engine.Callback.OnDeviceChange += (id, type, state) => changes.Add(id + " " + (int)type + " " + (int)state);
                Assert.True(audio.SetMicDevice("microphone-2"));
                Assert.True(audio.SetSpeakerDevice("speaker-2"));
                Assert.Equal("microphone-2", audio.GetMicDevice());
                Assert.Equal("speaker-2", audio.GetSpeakerDevice());
                Assert.Equal(new[] { "microphone-2 0 2", "speaker-2 1 2" }, changes);

                uint capture = 0, playout = 0;
                engine.OnAudioDeviceCaptureVolumeChanged += (volume, muted) => capture = volume;
                engine.Callback.OnAudioDevicePlayoutVolumeChanged += (volume, muted) => playout = volume;
                // Setting a volume raises the matching volume-changed event with the same value,
                // seen through the wrapper for capture and through the vendor callback for
                // playout.
                Assert.True(audio.SetMicDeviceVolume(40));
                Assert.True(audio.SetSpeakerDeviceVolume(60));
                Assert.Equal(40, audio.GetMicDeviceVolume());
                Assert.Equal(60, audio.GetSpeakerDeviceVolume());
                Assert.Equal(40u, capture);
                Assert.Equal(60u, playout);

                int mic = 0, speaker = 0;
                uint vendorMic = 0, vendorSpeaker = 0;
                // The semaphore is released on every tick, so two successful waits of up to 3 s
                // each prove the mic test reports repeatedly at the 50 ms interval given.
                var micTicks = new SemaphoreSlim(0);
                engine.OnTestMicVolume += volume => { mic = volume; micTicks.Release(); };
                engine.Callback.OnTestMicVolume += volume => vendorMic = volume;
                engine.OnTestSpeakerVolume += volume => speaker = volume;
                engine.Callback.OnTestSpeakerVolume += volume => vendorSpeaker = volume;
                Assert.True(audio.StartMicDeviceTest(50));
                Assert.True(micTicks.Wait(3000) && micTicks.Wait(3000));
                Assert.True(audio.StopMicDeviceTest());
                // The mic test reports the volume set earlier, 40, through both the wrapper and
                // the vendor event.
                Assert.Equal(40, mic);
                Assert.Equal(40u, vendorMic);
                // GetTempFileName creates an empty file, which the speaker test needs to exist;
                // the finally deletes it whatever the asserts do.
                string file = Path.GetTempFileName();
                try
                {
                    Assert.True(audio.StartSpeakerDeviceTest(file));
                    Assert.True(audio.StopSpeakerDeviceTest());
                }
                finally
                {
                    File.Delete(file);
                }
                // The speaker test reports the playout volume set earlier, 60.
                Assert.Equal(60, speaker);
                Assert.Equal(60u, vendorSpeaker);
            }
        }

        [Fact]
        public void UnknownDevicesVolumesPastAHundredAndMissingTestFilesAreRefused()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                RainAudioDeviceManager audio = engine.AudioDeviceManager;
                // An unknown or null device id is refused and the current microphone stays at
                // microphone-1.
                Assert.False(audio.SetMicDevice("microphone-9"));
                Assert.False(audio.SetSpeakerDevice(null));
                Assert.Equal("microphone-1", audio.GetMicDevice());
                // Volumes are accepted only in 0..100, so 101 and -1 fail and the speaker volume
                // stays at its default of 100.
                Assert.False(audio.SetMicDeviceVolume(101));
                Assert.False(audio.SetSpeakerDeviceVolume(-1));
                Assert.Equal(100, audio.GetSpeakerDeviceVolume());
                // A fresh Guid name in the temp folder points at a file that does not exist, so
                // the speaker test is refused.
                Assert.False(audio.StartSpeakerDeviceTest(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            }
        }
    
        [Fact]
        public void CamerasListChooseAndTestOnAWindowStoppingThePreview()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                RainVideoDeviceManager video = engine.VideoDeviceManager;
                Assert.Same(video, engine.GetCameraDeviceManager());
                Assert.Equal(new[] { "camera-1", "camera-2" }, video.GetVideoDevices().Select(d => d.Id));
                // After a refused camera-9 the selection stays on camera-2.
                Assert.True(video.SetVideoDevice("camera-2"));
                Assert.Equal("camera-2", video.GetVideoDevice());
                Assert.False(video.SetVideoDevice("camera-9"));
                Assert.Equal("camera-2", video.GetVideoDevice());

                Assert.True(engine.SetupLocalVideo(new IntPtr(101)));
                // Testing the camera on a different window than the preview stops the preview and
                // shows the test on the new window.
                Assert.True(video.StartVideoDeviceTest(new IntPtr(102)));
                Assert.Null(cloud.LocalPreview);
                Assert.Equal(new IntPtr(102), cloud.DeviceManager.CameraTestView);
                // Stopping the test clears the test window.
                Assert.True(video.StopVideoDeviceTest());
                Assert.Null(cloud.DeviceManager.CameraTestView);
            }
        }

        [Fact]
        public void CameraTestOnThePreviewWindowKeepsThePreviewAndNeedsAWindow()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                RainVideoDeviceManager video = engine.VideoDeviceManager;
                // The camera test needs a window, and stopping when no test runs still returns
                // true.
                Assert.False(video.StartVideoDeviceTest(IntPtr.Zero));
                Assert.True(video.StopVideoDeviceTest());
                Assert.True(engine.SetupLocalVideo(new IntPtr(101)));
                // Testing on the preview window itself leaves the preview running, and both point
                // at 101.
                Assert.True(video.StartVideoDeviceTest(new IntPtr(101)));
                Assert.Equal(new IntPtr(101), cloud.LocalPreview);
                Assert.Equal(new IntPtr(101), cloud.DeviceManager.CameraTestView);
            }
        }
    
        [Fact]
        public void ScreensAreListedWithPicturesOfTheAskedSizes()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                var thumb = new RainSize(160, 90);
                var icon = new RainSize(32, 32);
                // A null exclude list lists every source; screens are numbered from 1 in their
                // titles, in the order listed, and come first.
                List<RainRtcScreenCaptureSourceInfo> sources = engine.GetScreenCaptureSources(null, ref thumb, ref icon);
                List<RainRtcScreenCaptureSourceInfo> screens = sources.FindAll(source => source.Type == RainRtcScreenCaptureSourceInfo._TypeSource.Screen);
                Assert.NotEmpty(screens);
                Assert.Equal(Enumerable.Range(1, screens.Count).Select(i => "显示器-" + i), screens.Select(source => source.Title));
                RainRtcScreenCaptureSourceInfo first = sources[0];
                Assert.Equal(RainRtcScreenCaptureSourceInfo._TypeSource.Screen, first.Type);
                // Thumbnail and icon bitmaps are produced at the requested sizes.
                Assert.Equal(new System.Drawing.Size(160, 90), first.ThumbPic.Size);
                Assert.Equal(new System.Drawing.Size(32, 32), first.IconPic.Size);

                var tthumb = new RainTencentSIZE(80, 45);
                var ticon = new RainTencentSIZE(16, 16);
                // The vendor-level listing names the first screen Screen1 and gives it the same
                // source id as the Rain-level list.
                RainTencentRTCScreenCaptureSourceList list = engine.GetScreenCaptureSources(ref tthumb, ref ticon);
                RainTencentRTCScreenCaptureSourceInfo info = list.GetSourceInfo(0);
                Assert.Equal("Screen1", info.SourceName);
                Assert.Equal(first.SourceId, info.SourceId);
                // Thumbnails are raw BGRA at 4 bytes per pixel, so 80x45 gives 80*45*4 = 14400
                // bytes.
                Assert.Equal(80u * 45u * 4u, info.ThumbBGRA.Length);
                Assert.Equal(16u, info.IconBGRA.Width);
                // The source list is disposable and released here once the asserts are done.
                list.Dispose();
            }
        }

        [Fact]
        public void AWindowIsListedAndExcludedAScreenIsNotAndUnsetSizesTakeTheDefaults()
        {
            // A Guid in the title makes the window created by KwaiTests.ShowWindow the only source
            // with that title, which Single relies on.
            string title = "Tencent " + Guid.NewGuid();
            using (RainTencentRtcCloud engine = NewEngine())
            using (KwaiTests.ShowWindow(title))
            {
                // Both sizes start unset; the listing fills in defaults through the ref
                // parameters.
                var thumb = new RainSize();
                var icon = new RainSize();
                List<RainRtcScreenCaptureSourceInfo> all = engine.GetScreenCaptureSources(null, ref thumb, ref icon);
                IntPtr screen = all[0].SourceId;
                RainRtcScreenCaptureSourceInfo window = all.Single(source => source.Title == title);
                Assert.Equal(RainRtcScreenCaptureSourceInfo._TypeSource.Window, window.Type);
                // Both the screen and the window are passed for exclusion, but only the window
                // drops out: the screen stays first.
                List<RainRtcScreenCaptureSourceInfo> sources = engine.GetScreenCaptureSources(new List<IntPtr> { screen, window.SourceId }, ref thumb, ref icon);
                Assert.Equal(screen, sources[0].SourceId);
                Assert.DoesNotContain(sources, source => source.SourceId == window.SourceId);
                // The defaults written back are 120x70 for thumbnails and 20x20 for icons, and the
                // thumbnails are drawn at that size.
                Assert.Equal(new RainSize(120, 70), thumb);
                Assert.Equal(new RainSize(20, 20), icon);
                Assert.Equal(new System.Drawing.Size(120, 70), sources[0].ThumbPic.Size);
            }
        }

        [Fact]
        public void ShareARegionOfAScreenWithAndWithoutSystemSound()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                var thumb = new RainSize(160, 90);
                var icon = new RainSize(32, 32);
                RainRtcScreenCaptureSourceInfo screen = engine.GetScreenCaptureSources(null, ref thumb, ref icon)[0];
                bool started = false, vendorStarted = false;
                int stopped = -1, vendorStopped = -1;
                engine.OnScreenCaptureStarted += () => started = true;
                engine.Callback.OnScreenCaptureStarted += () => vendorStarted = true;
                engine.OnScreenCaptureStoped += reason => stopped = reason;
                engine.Callback.OnScreenCaptureStoped += reason => vendorStopped = reason;
                // The preview is on 101 so the capture below can be started on the same window.
                Assert.True(engine.SetupLocalVideo(new IntPtr(101)));

                // Capturing onto the preview window stops the preview and records 101 as the
                // capture view; the region 10,20 of size 300x200 is stored as edges 10, 20, 310
                // and 220.
                Assert.True(engine.StartScreenCapture(new IntPtr(101), screen, new RainRectangle(10, 20, 300, 200), true));
                Assert.True(started && vendorStarted);
                Assert.True(cloud.ScreenCapturing);
                Assert.Null(cloud.LocalPreview);
                Assert.Equal(new IntPtr(101), cloud.ScreenCaptureView);
                // Screen capture goes out on the sub stream, and a screen source is passed to the
                // cloud with type 1.
                Assert.Equal((int)TRTCVideoStreamType.TRTCVideoStreamTypeSub, cloud.ScreenCaptureStreamType);
                Assert.Equal(screen.SourceId, cloud.ScreenCaptureSource.SourceId);
                Assert.Equal(1, cloud.ScreenCaptureSource.Type);
                Assert.Equal(new[] { 10, 20, 310, 220 }, new[] { cloud.ScreenCaptureRect.Left, cloud.ScreenCaptureRect.Top, cloud.ScreenCaptureRect.Right, cloud.ScreenCaptureRect.Bottom });
                Assert.Equal(0xF34848, cloud.ScreenCaptureProperty.HighLightColor);
                // The last argument true turns on system audio loopback together with the capture.
                Assert.True(cloud.SystemAudioLoopback);
                engine.SetSystemAudioLoopbackVolume(70);
                // The sub stream mix volume is capped at 100, so 150 is stored as 100, while the
                // loopback volume 70 is kept as given.
                engine.SetSubStreamMixVolume(150);
                Assert.Equal(70u, cloud.SystemAudioLoopbackVolume);
                Assert.Equal(100u, cloud.SubStreamMixVolume);

                // Stopping reports reason 0 through both events and also turns loopback off.
                Assert.True(engine.StopScreenCapture());
                Assert.Equal(0, stopped);
                Assert.Equal(0, vendorStopped);
                Assert.False(cloud.ScreenCapturing);
                Assert.False(cloud.SystemAudioLoopback);
                // A capture can be restarted without a window and with an empty rectangle; passing
                // false leaves loopback off.
                Assert.True(engine.StartScreenCapture(IntPtr.Zero, screen, new RainRectangle(), false));
                Assert.True(cloud.ScreenCapturing);
                Assert.False(cloud.SystemAudioLoopback);
            }
        }

        [Fact]
        public void TheRoomSeesTheSubStreamAndAnUnknownScreenIsAnError()
        {
            using (RainTencentRtcCloud teacher = NewEngine())
            using (RainTencentRtcCloud student = NewEngine())
            {
                var seen = new List<string>();
                student.Callback.OnUserSubStreamAvailable += (id, available) => seen.Add(id + " " + available);
                int error = 0;
                teacher.Callback.OnError += (code, msg, arg) => error = (int)code;
                string room = NewRoom();
                Assert.True(teacher.JoinChannel("sig", room, "teacher", null));
                Assert.True(student.JoinChannel("sig", room, "student", null));
                // Source id 99 is not among the listed screens, so starting on it raises OnError
                // with -1308 and no capture begins.
                var unknown = new RainRtcScreenCaptureSourceInfo { Type = RainRtcScreenCaptureSourceInfo._TypeSource.Screen, SourceId = new IntPtr(99) };
                teacher.StartScreenCapture(IntPtr.Zero, unknown, new RainRectangle(), false);
                Assert.Equal(-1308, error);
                Assert.False(CloudOf(teacher).ScreenCapturing);

                var thumb = new RainSize(16, 9);
                var icon = new RainSize(16, 16);
                // Only the real capture and its stop reach the student, as the teacher's sub
                // stream turning available and then unavailable; the failed start above sends
                // nothing.
                teacher.StartScreenCapture(IntPtr.Zero, teacher.GetScreenCaptureSources(null, ref thumb, ref icon)[0], new RainRectangle(), false);
                teacher.StopScreenCapture();
                Assert.Equal(new[] { "teacher True", "teacher False" }, seen);
            }
        }
    
        private static RainTencentRTCTranscodingConfig NewLayout()
        {
            // The mix is 1280x720 at 1500 and 15 fps with a blue background colour value of
            // 0x0000FF.
            var config = new RainTencentRTCTranscodingConfig { AppId = 1300000001, BizId = 12345, VideoWidth = 1280, VideoHeight = 720, VideoBitrate = 1500, VideoFrameRate = 15, VideoGop = 2, BackgroundColor = 0x0000FF };
            config.SetBackgroundImage("background.png");
            // The teacher fills the canvas on its main stream, its sub stream sits on top in a
            // 320x180 box whose far corner is 960+320 = 1280 by 540+180 = 720, and the student
            // joins as audio only.
            config.SetUsers(new List<RainRtcTranscodingUser>
            {
                new RainTencentRTCMixUser { UserId = "teacher", Rectangle = new RainRectangle(0, 0, 1280, 720), ZOrder = 1 },
                new RainTencentRTCMixUser { UserId = "teacher", Rectangle = new RainRectangle(960, 540, 320, 180), ZOrder = 2, IsMainStream = false },
                new RainTencentRTCMixUser { UserId = "student", PureAudio = true, ZOrder = 3 }
            });
            return config;
        }

        [Fact]
        public void MixLayoutAndPublishing()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                RainTencentRTCTranscodingConfig config = NewLayout();
                // The config keeps the values it was built with, and users not given IsMainStream
                // default to true.
                Assert.Equal(new[] { 1280, 720, 1500, 15, 2 }, new[] { config.VideoWidth, config.VideoHeight, config.VideoBitrate, config.VideoFrameRate, config.VideoGop });
                Assert.Equal(0x0000FFu, config.BackgroundColor);
                Assert.Equal("background.png", config.GetBackgroundImage());
                List<RainRtcTranscodingUser> users = config.GetUsers();
                Assert.Equal(new[] { "teacher", "teacher", "student" }, users.Select(user => user.UserId));
                Assert.Equal(new RainRectangle(960, 540, 320, 180), users[1].Rectangle);
                Assert.Equal(new[] { true, false, true }, users.Select(user => user.IsMainStream));
                Assert.Equal(new[] { false, false, true }, users.Select(user => user.PureAudio));
                Assert.Equal(new[] { 1, 2, 3 }, users.Select(user => user.ZOrder));

                var results = new List<string>();
                RainTencentRtcCloudCallback callback = engine.Callback;
                callback.OnSetMixTranscodingConfig += (code, msg) => results.Add("mix " + code);
                callback.OnStartPublishCDNStream += (code, msg) => results.Add("start " + code);
                callback.OnStopPublishCDNStream += (code, msg) => results.Add("stop " + code);
                callback.OnStartPublishing += (code, msg) => results.Add("publish " + code);
                callback.OnStopPublishing += (code, msg) => results.Add("unpublish " + code);
                // The layout and publishing below are done while in a room, where each call
                // reports code 0.
                Assert.True(engine.JoinChannel("sig", NewRoom(), "teacher", null));
                Assert.True(engine.SetLiveTranscodingConfig(config));
                Assert.Equal(1280u, cloud.MixConfig.VideoWidth);
                Assert.Equal(3, cloud.MixConfig.GetMixUsersArray().Count);
                Assert.True(engine.StartPublishing("rtmp://live.example.com/live/a"));
                Assert.Equal("rtmp://live.example.com/live/a", cloud.PublishCDNUrl);
                Assert.Equal(1300000001u, cloud.PublishCDNAppId);
                Assert.Equal(12345u, cloud.PublishCDNBizId);
                // Publishing to a new url while already publishing stops the old push first, which
                // is why the results hold start, stop, start before the final stop.
                Assert.True(engine.StartPublishing("rtmp://live.example.com/live/b"));
                Assert.Equal("rtmp://live.example.com/live/b", cloud.PublishCDNUrl);
                Assert.True(engine.StopPublishing());
                Assert.Null(cloud.PublishCDNUrl);
                // The stream-id form of publishing is tracked separately from the CDN url, and the
                // sub stream type is stored as 2.
                engine.StartPublishing("stream-1", TRTCVideoStreamType.TRTCVideoStreamTypeSub);
                Assert.Equal("stream-1", cloud.PublishingStreamId);
                Assert.Equal(2, cloud.PublishingStreamType);
                // vStopPublishing ends the stream-id publish and clears PublishingStreamId,
                // raising OnStopPublishing.
                engine.vStopPublishing();
                Assert.Null(cloud.PublishingStreamId);
                Assert.Equal(new[] { "mix 0", "start 0", "stop 0", "start 0", "stop 0", "publish 0", "unpublish 0" }, results);
            }
        }

        [Fact]
        public void PublishingNeedsALayoutARoomAndAUrl()
        {
            using (RainTencentRtcCloud engine = NewEngine())
            {
                TencentRtcCloud cloud = CloudOf(engine);
                var results = new List<string>();
                engine.Callback.OnSetMixTranscodingConfig += (code, msg) => results.Add("mix " + code);
                engine.Callback.OnStartPublishCDNStream += (code, msg) => results.Add("start " + code);
                engine.Callback.OnStartPublishing += (code, msg) => results.Add("publish " + code);
                // A null layout is refused and reported as mix -1; publishing with no layout fails
                // as start -1.
                Assert.False(engine.SetLiveTranscodingConfig(null));
                Assert.False(engine.StartPublishing("rtmp://live.example.com/live/a"));
                // Outside a room the layout and the url publish both return true yet raise no
                // callback, and neither leaves MixConfig or PublishCDNUrl set at the end.
                Assert.True(engine.SetLiveTranscodingConfig(NewLayout()));
                Assert.True(engine.StartPublishing("rtmp://live.example.com/live/a"));
                // Stream-id publishing outside a room reports publish -1.
                engine.StartPublishing("stream-1", TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                Assert.True(engine.JoinChannel("sig", NewRoom(), "teacher", null));
                // In the room, an empty CDN url and an empty stream id are both refused with -1.
                engine.StartPublishCDNStream(1300000001, 12345, "");
                engine.StartPublishing("", TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                Assert.Equal(new[] { "mix -1", "start -1", "publish -1", "start -1", "publish -1" }, results);
                Assert.Null(cloud.MixConfig);
                Assert.Null(cloud.PublishCDNUrl);
                Assert.Null(cloud.PublishingStreamId);
            }
        }
    
        /// <summary>
        /// Keeps the first value that passes a check, from whatever thread, and says when it came.
        /// </summary>
        private sealed class First<T> where T : class
        {
            /// <summary>
            /// Set once a value has been kept; Wait blocks on it so the test thread can wait for
            /// callbacks raised elsewhere.
            /// </summary>
            private readonly ManualResetEventSlim _came = new ManualResetEventSlim();
            private T _value;

            /// <summary>
            /// Offers with ok false are dropped, so a caller can skip early reports and keep the
            /// first one that passes its check.
            /// </summary>
            public void Offer(T value, bool ok = true)
            {
                // CompareExchange stores the value only while the slot is still null, so when
                // several threads offer at once exactly one wins and later offers are ignored.
                if (ok && Interlocked.CompareExchange(ref _value, value, null) == null)
                {
                    _came.Set();
                }
            }

            public T Wait()
            {
                // Waits at most 5 s and fails the test if nothing acceptable came; repeated calls
                // return the same stored value.
                Assert.True(_came.Wait(5000));
                return _value;
            }
        }

        [Fact]
        public void StatisticsNetworkQualityAndVolumesWhileInARoom()
        {
            using (RainTencentRtcCloud teacher = NewEngine())
            using (RainTencentRtcCloud student = NewEngine())
            {
                var statistics = new First<RainTencentRTCStatistics>();
                var quality = new First<Tuple<RainTencentRTCQualityInfo, RainTencentRTCQualityInfo[]>>();
                var volumes = new First<RainTencentRTCVolumeInfo[]>();
                var speakers = new First<RainRtcVolumeInfo[]>();
                // Statistics are kept only once they carry a remote array, and quality only once
                // it lists one remote user, so reports from before the student joined are skipped.
                teacher.Callback.OnStatistics += report => statistics.Offer(report, report.GetRemoteStatisticsArray() != null);
                teacher.Callback.OnNetworkQuality += (local, remote, count) => quality.Offer(Tuple.Create(local, remote), count == 1);
                // Volumes are kept only when two users are listed and the total is 100.
                teacher.Callback.OnUserVoiceVolume += (users, count, total) => volumes.Offer(users, count == 2 && total == 100);
                teacher.OnAudioVolumeIndication += (users, count, total) => speakers.Offer(users, count == 2);
                // Evaluation at 100 ms is set before joining so reports start as soon as both are
                // in the room.
                teacher.EnableAudioVolumeEvaluation(100);
                Assert.True(teacher.SetupLocalVideo(new IntPtr(101)));
                Assert.True(teacher.MuteLocalVideo(false));
                string room = NewRoom();
                Assert.True(teacher.JoinChannel("sig", room, "teacher", null));
                Assert.True(student.JoinChannel("sig", room, "student", null));

                // The local user appears first with a null user id, then the student, both at
                // volume 100.
                Assert.Equal(new[] { null, "student" }, volumes.Wait().Select(volume => volume.UserId));
                Assert.Equal(new uint[] { 100, 100 }, volumes.Wait().Select(volume => volume.Volume));
                Assert.Equal(new[] { null, "student" }, speakers.Wait().Select(speaker => speaker.UserId));
                RainTencentRTCStatistics report = statistics.Wait();
                RainTencentRTCLocalStatistics sent = Assert.Single(report.GetLocalStatisticsArray());
                // Sent figures match the defaults: 640x360 at 15 fps and 550 video bitrate, plus
                // 50 for audio.
                Assert.Equal(new uint[] { 640, 360, 15, 550, 50 }, new[] { sent.Width, sent.Height, sent.FrameRate, sent.VideoBitrate, sent.AudioBitrate });
                RainTencentRTCRemoteStatistics received = Assert.Single(report.GetRemoteStatisticsArray());
                Assert.Equal("student", received.UserId);
                // The student sends no video, so only its audio bitrate of 50 is received, and the
                // teacher sends more bytes than it receives.
                Assert.Equal(new uint[] { 0, 50 }, new[] { received.VideoBitrate, received.AudioBitrate });
                Assert.True(report.SentBytes > report.ReceivedBytes && report.ReceivedBytes > 0);
                // Local quality is reported as 1, and the remote list holds just the student.
                Assert.Equal(1, (int)quality.Wait().Item1.Quality);
                Assert.Equal("student", Assert.Single(quality.Wait().Item2).UserId);
            }
        }

        [Fact]
        public void AMutedUserIsHeardSilentAndReportsStopOutOfTheRoom()
        {
            using (RainTencentRtcCloud teacher = NewEngine())
            using (RainTencentRtcCloud student = NewEngine())
            {
                var volumes = new First<RainTencentRTCVolumeInfo[]>();
                var speakers = new First<RainRtcVolumeInfo[]>();
                int reports = 0;
                // Every volume report bumps the counter, which is how the end of the test proves
                // reports stop after leaving.
                teacher.Callback.OnUserVoiceVolume += (users, count, total) => { volumes.Offer(users, count == 2); Interlocked.Increment(ref reports); };
                teacher.OnAudioVolumeIndication += (users, count, total) => speakers.Offer(users);
                string room = NewRoom();
                Assert.True(teacher.JoinChannel("sig", room, "teacher", null));
                Assert.True(student.JoinChannel("sig", room, "student", null));
                // Muting the student's audio on the teacher's side makes the student's entry in
                // the volume report read 0.
                Assert.True(teacher.MuteRemoteAudio("student", true));
                teacher.EnableAudioVolumeEvaluation(50);

                Assert.Equal(0u, volumes.Wait()[1].Volume);
                // The first indication kept holds only the local entry, with a null user id.
                Assert.Equal(new string[] { null }, speakers.Wait().Select(speaker => speaker.UserId));
                Assert.True(teacher.LeaveChannel());
                // The first sleep lets any report already under way arrive before the counter is
                // reset; the next 300 ms spans six 50 ms intervals, so any further report would
                // make reports non-zero.
                Thread.Sleep(100);
                Interlocked.Exchange(ref reports, 0);
                Thread.Sleep(300);
                Assert.Equal(0, reports);
            }
        }
    }
}
