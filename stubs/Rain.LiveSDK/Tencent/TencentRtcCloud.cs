// Stand-in for the vendor SDK wrapper: Tencent TRTC's cloud (ITRTCCloud), as Rain.Tencent.TencentRtcCloud wraps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Rain.LiveSDK;

namespace Rain.Tencent
{
    public sealed class TencentRtcCloud
    {
        // TXLiteAVCode values
        private const int ERR_FAILED = -1;
        private const int ERR_ROOM_ENTER_FAIL = -3301;
        private const int ERR_ENTER_ROOM_PARAM_NULL = -3316;
        private const int ERR_SDK_APPID_INVALID = -3317;
        private const int ERR_ROOM_ID_INVALID = -3318;
        private const int ERR_USER_ID_INVALID = -3319;
        private const int ERR_SCREEN_CAPTURE_START_FAIL = -1308;
        // TRTCScreenCaptureSourceType, TRTCVideoStreamType
        private const int SourceWindow = 0, SourceScreen = 1;
        private const int StreamBig = 0, StreamSub = 2;
        // TRTCQuality excellent: in one process nothing is lost or late
        private const int QualityExcellent = 1;
        // TRTC's default audio: 48 kHz, 50 kbps
        private const uint AudioSampleRate = 48000, AudioBitrate = 50;

        /// <summary>TRTCVideoResolution values and their landscape sizes.</summary>
        private static readonly Dictionary<int, Size> Resolutions = new Dictionary<int, Size>
        {
            { 1, new Size(120, 120) }, { 3, new Size(160, 160) }, { 5, new Size(270, 270) }, { 7, new Size(480, 480) },
            { 50, new Size(160, 120) }, { 52, new Size(240, 180) }, { 54, new Size(280, 210) }, { 56, new Size(320, 240) },
            { 58, new Size(400, 300) }, { 60, new Size(480, 360) }, { 62, new Size(640, 480) }, { 64, new Size(960, 720) },
            { 100, new Size(160, 90) }, { 102, new Size(256, 144) }, { 104, new Size(320, 180) }, { 106, new Size(480, 270) },
            { 108, new Size(640, 360) }, { 110, new Size(960, 540) }, { 112, new Size(1280, 720) }, { 114, new Size(1920, 1080) }
        };

        /// <summary>
        /// This cloud's user in the room table.
        /// </summary>
        private sealed class Member : ChannelMember
        {
            internal readonly TencentRtcCloud Cloud;

            internal Member(TencentRtcCloud cloud)
            {
                Cloud = cloud;
            }

            internal override void PeerJoined(ChannelMember peer) { Cloud.PeerJoined((Member)peer); Cloud.FirstFrames(); }
            internal override void PeerLeft(ChannelMember peer) { Cloud.Raise("OnRemoteUserLeaveRoom", peer.UserId, 0); Cloud.FirstFrames(); }
            internal override void PeerAudioChanged(ChannelMember peer) { Cloud.Raise("OnUserAudioAvailable", peer.UserId, !peer.AudioMuted); Cloud.FirstFrames(); }
            internal override void PeerVideoChanged(ChannelMember peer) { Cloud.Raise("OnUserVideoAvailable", peer.UserId, !peer.VideoMuted); Cloud.FirstFrames(); }
        }

        private readonly object _sync = new object();
        private readonly Member _member;
        private readonly Ticker _statistics = new Ticker();
        private readonly Ticker _volumes = new Ticker();
        private readonly Stopwatch _inRoom = new Stopwatch();
        private readonly CpuMeter _cpu = new CpuMeter();
        private TencentRtcCloudCallback _callback;
        // what has shown or been sent in the room so far: remote streams in views, remote users heard, local streams sent
        private readonly HashSet<Tuple<string, int>> _shownStreams = new HashSet<Tuple<string, int>>();
        private readonly HashSet<string> _heardUsers = new HashSet<string>();
        private readonly HashSet<int> _sentStreams = new HashSet<int>();
        private bool _sentAudio;

        private TencentRtcCloud()
        {
            _member = new Member(this);
        }

        /// <summary>
        /// TRTC hands every caller the one cloud of the process. The stand-in hands each caller a cloud of its own,
        /// so that two RainTencentRtcCloud objects of one process can be two users in one room; Dispose releases it.
        /// </summary>
        public static TencentRtcCloud GetTRTCShareInstance()
        {
            var cloud = new TencentRtcCloud();
            Latest = cloud;
            return cloud;
        }

        /// <summary>
        /// The cloud handed out last: a device manager made now belongs to it, as TRTC's belongs to the share instance.
        /// </summary>
        internal static TencentRtcCloud Latest { get; private set; }

        #region State
        /// <summary>The device manager made for this cloud, if any.</summary>
        public TencentXDeviceManager DeviceManager { get; internal set; }
        public bool Disposed { get; private set; }
        /// <summary>TRTCRoleType: 20 anchor, 21 audience.</summary>
        public int Role { get; private set; } = 20;
        public uint VolumeEvaluationInterval { get; private set; }
        public bool LocalAudioStarted { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        /// <summary>The window the camera is shown in while it runs (Zero: running, not shown); null when stopped.</summary>
        public IntPtr? LocalPreview { get; private set; }
        public bool CustomVideoCapture { get; private set; }
        /// <summary>I420 frames sent while custom capture is on, and the size of the last.</summary>
        public int CustomFramesSent { get; private set; }
        public uint CustomFrameWidth { get; private set; }
        public uint CustomFrameHeight { get; private set; }
        public TencentRTCVideoEncParam VideoEncParam { get; private set; } = new TencentRTCVideoEncParam();
        public TencentRTCVideoEncParam SubStreamEncParam { get; private set; } = new TencentRTCVideoEncParam();
        /// <summary>The windows remote users' streams (TRTCVideoStreamType) are shown in.</summary>
        public Dictionary<Tuple<string, int>, IntPtr> RemoteViews { get; } = new Dictionary<Tuple<string, int>, IntPtr>();
        public HashSet<string> MutedRemoteAudio { get; } = new HashSet<string>();
        public HashSet<string> MutedRemoteVideo { get; } = new HashSet<string>();
        public bool AllRemoteAudioMuted { get; private set; }
        public bool AllRemoteVideoMuted { get; private set; }
        /// <summary>What SelectScreenCaptureTarget chose.</summary>
        public TencentRTCScreenCaptureSourceInfo ScreenCaptureSource { get; private set; }
        public TencentRECT ScreenCaptureRect { get; private set; }
        public TencentRTCScreenCaptureProperty ScreenCaptureProperty { get; private set; }
        public bool ScreenCapturing { get; private set; }
        public IntPtr ScreenCaptureView { get; private set; }
        /// <summary>TRTCVideoStreamType the screen is sent on.</summary>
        public int ScreenCaptureStreamType { get; private set; }
        public bool SystemAudioLoopback { get; private set; }
        public uint SystemAudioLoopbackVolume { get; private set; } = 100;
        public uint SubStreamMixVolume { get; private set; } = 100;
        /// <summary>The mixed stream's layout as last set in a room.</summary>
        public TencentRTCTranscodingConfig MixConfig { get; private set; }
        /// <summary>Where the mixed stream is relayed to; null when it is not.</summary>
        public string PublishCDNUrl { get; private set; }
        public uint PublishCDNAppId { get; private set; }
        public uint PublishCDNBizId { get; private set; }
        /// <summary>The stream id published to Tencent's CDN, and its TRTCVideoStreamType; null when none.</summary>
        public string PublishingStreamId { get; private set; }
        public int PublishingStreamType { get; private set; }
        /// <summary>What the room was entered with; null out of a room.</summary>
        public TencentRTCParams RoomParams { get; private set; }
        /// <summary>TRTCAppScene of the room.</summary>
        public int Scene { get; private set; }

        private string Room
        {
            get { return RoomParams == null ? null : RoomParams.RoomId.ToString(); }
        }
        #endregion

        /// <summary>Whether the room gets no audio from this user.</summary>
        private bool AudioOff
        {
            get { return !LocalAudioStarted || LocalAudioMuted; }
        }

        /// <summary>Whether the room gets no camera video from this user.</summary>
        private bool VideoOff
        {
            get { return (LocalPreview == null && !CustomVideoCapture) || LocalVideoMuted; }
        }

        /// <summary>
        /// Tells the room when this user's audio or video came or went.
        /// </summary>
        private void Publish()
        {
            string room;
            bool audio, video;
            lock (_sync)
            {
                room = Room;
                audio = _member.AudioMuted != AudioOff;
                video = _member.VideoMuted != VideoOff;
                _member.AudioMuted = AudioOff;
                _member.VideoMuted = VideoOff;
            }
            if (room != null && audio)
            {
                ChannelTable.Tencent.AudioChanged(room, _member);
            }
            if (room != null && video)
            {
                ChannelTable.Tencent.VideoChanged(room, _member);
            }
            FirstFrames();
        }

        /// <summary>
        /// Whether the room gets this user's video on stream type (TRTCVideoStreamType): the camera's on the big one, the screen on the sub one.
        /// </summary>
        private bool SendsVideo(int type)
        {
            return type == StreamSub ? SubStreamOn : !VideoOff;
        }

        /// <summary>
        /// The size of this user's video on stream type (TRTCVideoStreamType).
        /// </summary>
        private Size VideoSize(int type)
        {
            TencentRTCLocalStatistics stream = Stream<TencentRTCLocalStatistics>(type, type == StreamSub ? SubStreamEncParam : VideoEncParam);
            return new Size((int)stream.Width, (int)stream.Height);
        }

        /// <summary>
        /// The first-frame callbacks of what started since the last look, in a room: each stream of a remote user that
        /// shows in a view here, each remote user first heard, and the first audio and each stream of video sent there.
        /// </summary>
        private void FirstFrames()
        {
            var shown = new HashSet<Tuple<string, int>>();
            var heard = new HashSet<string>();
            var firsts = new List<Action>();
            lock (_sync)
            {
                Member[] others = Others();
                foreach (Member other in others)
                {
                    foreach (int type in new[] { StreamBig, StreamSub })
                    {
                        var stream = Tuple.Create(other.UserId, type);
                        if (RemoteViews.ContainsKey(stream) && other.Cloud.SendsVideo(type) && shown.Add(stream) && !_shownStreams.Contains(stream))
                        {
                            Size size = other.Cloud.VideoSize(type);
                            firsts.Add(() => Raise("OnFirstVideoFrame", stream.Item1, stream.Item2, size.Width, size.Height));
                        }
                    }
                    if (!other.AudioMuted && HearsAudioOf(other.UserId) && heard.Add(other.UserId) && !_heardUsers.Contains(other.UserId))
                    {
                        firsts.Add(() => Raise("OnFirstAudioFrame", other.UserId));
                    }
                }
                _shownStreams.Clear();
                _shownStreams.UnionWith(shown);
                _heardUsers.RemoveWhere(id => !Array.Exists(others, other => other.UserId == id));
                _heardUsers.UnionWith(heard);
                if (Room != null)
                {
                    foreach (int type in new[] { StreamBig, StreamSub })
                    {
                        if (SendsVideo(type) && _sentStreams.Add(type))
                        {
                            firsts.Add(() => Raise("OnSendFirstLocalVideoFrame", type));
                        }
                    }
                    if (!AudioOff && !_sentAudio)
                    {
                        _sentAudio = true;
                        firsts.Add(() => Raise("OnSendFirstLocalAudioFrame"));
                    }
                }
            }
            firsts.ForEach(first => first());
        }

        internal void Raise(string name, params object[] args)
        {
            TencentRtcCloudCallback callback = _callback;
            if (callback != null)
            {
                callback.Raise(name, args);
            }
        }

        private void PeerJoined(Member peer)
        {
            Raise("OnRemoteUserEnterRoom", peer.UserId);
            if (!peer.AudioMuted)
            {
                Raise("OnUserAudioAvailable", peer.UserId, true);
            }
            if (!peer.VideoMuted)
            {
                Raise("OnUserVideoAvailable", peer.UserId, true);
            }
            if (peer.Cloud.SubStreamOn)
            {
                Raise("OnUserSubStreamAvailable", peer.UserId, true);
            }
        }

        /// <summary>Whether the room gets this user's screen on the sub stream.</summary>
        private bool SubStreamOn
        {
            get { return ScreenCapturing && ScreenCaptureStreamType == StreamSub; }
        }

        /// <summary>
        /// Tells the others in the room that this user's sub stream came or went.
        /// </summary>
        private void PublishSubStream()
        {
            string room = Room;
            if (room != null)
            {
                foreach (ChannelMember other in ChannelTable.Tencent.Others(room, _member))
                {
                    ((Member)other).Cloud.Raise("OnUserSubStreamAvailable", _member.UserId, SubStreamOn);
                    ((Member)other).Cloud.FirstFrames();
                }
            }
            FirstFrames();
        }

        public void Initialize(TencentRtcCloudCallback callback)
        {
            _callback = callback;
        }

        public void Dispose()
        {
            _callback = null;
            LeaveRoom();
            Disposed = true;
        }

        /// <summary>
        /// Enters the room of param.RoomId as param.UserId: OnEnterRoom with the milliseconds it took, or with
        /// the error code (and OnError) when a parameter is missing or the user id is in the room already.
        /// A cloud in a room leaves it first.
        /// </summary>
        public void EnterRoom(TencentRTCParams param, int scene)
        {
            Stopwatch watch = Stopwatch.StartNew();
            LeaveRoom();
            int error = param == null ? ERR_ENTER_ROOM_PARAM_NULL
                : param.SDKAppId == 0 ? ERR_SDK_APPID_INVALID
                : param.RoomId == 0 ? ERR_ROOM_ID_INVALID
                : string.IsNullOrEmpty(param.UserId) ? ERR_USER_ID_INVALID
                : Array.Exists(ChannelTable.Tencent.Others(param.RoomId.ToString(), _member), m => m.UserId == param.UserId) ? ERR_ROOM_ENTER_FAIL
                : 0;
            if (error != 0)
            {
                Raise("OnError", error, "enter room failed", IntPtr.Zero);
                Raise("OnEnterRoom", error);
                return;
            }
            lock (_sync)
            {
                RoomParams = param.Copy();
                Scene = scene;
                Role = param.Role;
                _member.UserId = param.UserId;
                _member.AudioMuted = AudioOff;
                _member.VideoMuted = VideoOff;
                _shownStreams.Clear();
                _heardUsers.Clear();
                _sentStreams.Clear();
                _sentAudio = false;
            }
            Raise("OnEnterRoom", Math.Max(1, (int)watch.ElapsedMilliseconds));
            ChannelTable.Tencent.Join(Room, _member);
            FirstFrames();
            _inRoom.Restart();
            _cpu.Restart();
            _statistics.Start(Ticker.DefaultInterval, ReportStatistics);
            StartVolumes();
        }

        /// <summary>
        /// Leaves the room: OnExitRoom, and the others see the user leave. Nothing out of a room.
        /// </summary>
        public void ExitRoom()
        {
            if (LeaveRoom())
            {
                Raise("OnExitRoom", 0);
            }
        }

        private bool LeaveRoom()
        {
            string room;
            _statistics.Stop();
            _volumes.Stop();
            lock (_sync)
            {
                room = Room;
                RoomParams = null;
                MixConfig = null;
                PublishCDNUrl = null;
                PublishingStreamId = null;
            }
            return room != null && ChannelTable.Tencent.Leave(room, _member);
        }

        /// <summary>
        /// Takes role; in a room, OnSwitchRole.
        /// </summary>
        public void SwitchRole(int role)
        {
            Role = role;
            if (Room != null)
            {
                Raise("OnSwitchRole", 0, "");
            }
        }

        /// <summary>
        /// OnUserVoiceVolume every interval ms while in a room; never with 0.
        /// </summary>
        public void EnableAudioVolumeEvaluation(uint interval)
        {
            VolumeEvaluationInterval = interval;
            if (Room != null)
            {
                StartVolumes();
            }
        }

        private void StartVolumes()
        {
            _volumes.Stop();
            if (VolumeEvaluationInterval > 0)
            {
                _volumes.Start((int)VolumeEvaluationInterval, ReportVolumes);
            }
        }

        /// <summary>
        /// Starts the microphone: OnMicDidReady, unless it runs already.
        /// </summary>
        public void StartLocalAudio()
        {
            if (!LocalAudioStarted)
            {
                Raise("OnMicDidReady");
            }
            LocalAudioStarted = true;
            Publish();
        }

        public void StopLocalAudio()
        {
            LocalAudioStarted = false;
            Publish();
        }

        public void MuteLocalAudio(bool mute)
        {
            LocalAudioMuted = mute;
            Publish();
        }

        public void MuteLocalVideo(bool mute)
        {
            LocalVideoMuted = mute;
            Publish();
        }

        /// <summary>
        /// Starts the camera, shown in rendHwnd (Zero: not shown): OnCameraDidReady and the local user's (id "")
        /// OnFirstVideoFrame, unless it runs already.
        /// </summary>
        public void StartLocalPreview(IntPtr rendHwnd)
        {
            if (LocalPreview == null)
            {
                Size size = VideoSize(StreamBig);
                Raise("OnCameraDidReady");
                Raise("OnFirstVideoFrame", "", StreamBig, size.Width, size.Height);
            }
            LocalPreview = rendHwnd;
            Publish();
        }

        public void StopLocalPreview()
        {
            LocalPreview = null;
            Publish();
        }

        public void EnableCustomVideoCapture(bool enable)
        {
            CustomVideoCapture = enable;
            Publish();
        }

        /// <summary>
        /// Sends one I420 frame of width x height; dropped unless custom capture is on and data is of that size.
        /// </summary>
        public void SendCustomVideoData(byte[] data, uint width, uint height)
        {
            long size = (long)width * height + 2L * ((width + 1) / 2) * ((height + 1) / 2);
            if (CustomVideoCapture && width > 0 && height > 0 && data != null && data.Length == size)
            {
                CustomFramesSent++;
                CustomFrameWidth = width;
                CustomFrameHeight = height;
            }
        }

        public void SetVideoEncoderParam(TencentRTCVideoEncParam param)
        {
            if (param != null)
            {
                VideoEncParam = param.Copy();
            }
        }

        public void SetSubStreamEncoderParam(TencentRTCVideoEncParam param)
        {
            if (param != null)
            {
                SubStreamEncParam = param.Copy();
            }
        }
    
        /// <summary>
        /// Shows userId's stream of streamType in rendHwnd.
        /// </summary>
        public void StartRemoteView(string userId, int streamType, IntPtr rendHwnd)
        {
            lock (_sync)
            {
                RemoteViews[Tuple.Create(userId, streamType)] = rendHwnd;
            }
            FirstFrames();
        }

        public void StopRemoteView(string userId, int streamType)
        {
            lock (_sync)
            {
                RemoteViews.Remove(Tuple.Create(userId, streamType));
            }
            FirstFrames();
        }

        public void MuteRemoteAudio(string userId, bool mute)
        {
            lock (_sync)
            {
                Mute(MutedRemoteAudio, userId, mute);
            }
            FirstFrames();
        }

        public void MuteRemoteVideoStream(string userId, bool mute)
        {
            lock (_sync)
            {
                Mute(MutedRemoteVideo, userId, mute);
            }
        }

        private static void Mute(HashSet<string> muted, string userId, bool mute)
        {
            if (mute)
            {
                muted.Add(userId);
            }
            else
            {
                muted.Remove(userId);
            }
        }

        public void MuteAllRemoteAudio(bool mute)
        {
            AllRemoteAudioMuted = mute;
            FirstFrames();
        }

        public void MuteAllRemoteVideoStreams(bool mute)
        {
            AllRemoteVideoMuted = mute;
        }
    
        /// <summary>
        /// The display's screens (Screen1, Screen2, ...; source ids 1, 2, ...), then the open windows (their handles
        /// and titles), with their thumbnails and icons of the sizes asked.
        /// </summary>
        public TencentRTCScreenCaptureSourceList GetScreenCaptureSources(TencentSIZE thumbSize, TencentSIZE iconSize)
        {
            Rectangle[] screens = DisplayScreens.Bounds();
            var sources = new List<TencentRTCScreenCaptureSourceInfo>();
            for (int i = 0; i < screens.Length; i++)
            {
                sources.Add(new TencentRTCScreenCaptureSourceInfo
                {
                    Type = SourceScreen,
                    SourceId = new IntPtr(i + 1),
                    SourceName = "Screen" + (i + 1),
                    ThumbBGRA = Picture(screens[i], thumbSize),
                    IconBGRA = Picture(screens[i], iconSize)
                });
            }
            foreach (Form window in DisplayWindows.Open())
            {
                sources.Add(new TencentRTCScreenCaptureSourceInfo
                {
                    Type = SourceWindow,
                    SourceId = window.Handle,
                    SourceName = window.Text,
                    ThumbBGRA = Picture(window.Bounds, thumbSize),
                    IconBGRA = Picture(window.Bounds, iconSize)
                });
            }
            return new TencentRTCScreenCaptureSourceList(sources);
        }

        private static TencentRTCImageBuffer Picture(Rectangle area, TencentSIZE size)
        {
            var picture = new TencentRTCImageBuffer();
            if (size != null && size.CX > 0 && size.CY > 0)
            {
                picture.Buffer = DisplayScreens.Thumbnail(area, size.CX, size.CY);
                picture.Length = (uint)picture.Buffer.Length;
                picture.Width = (uint)size.CX;
                picture.Height = (uint)size.CY;
            }
            return picture;
        }

        /// <summary>
        /// Chooses what StartScreenCapture shares: the source, its region (all of it when empty) and the options.
        /// </summary>
        public void SelectScreenCaptureTarget(TencentRTCScreenCaptureSourceInfo source, TencentRECT captureRect, TencentRTCScreenCaptureProperty property)
        {
            ScreenCaptureSource = new TencentRTCScreenCaptureSourceInfo { Type = source.Type, SourceId = source.SourceId, SourceName = source.SourceName };
            ScreenCaptureRect = captureRect == null ? new TencentRECT() : new TencentRECT(captureRect.Left, captureRect.Top, captureRect.Right, captureRect.Bottom);
            ScreenCaptureProperty = property == null ? new TencentRTCScreenCaptureProperty()
                : new TencentRTCScreenCaptureProperty(property.EnableCaptureMouse, property.EnableHighLight, property.EnableHighPerformance, property.HighLightColor, property.HighLightWidth);
        }

        /// <summary>
        /// Shares the chosen source on stream type (TRTCVideoStreamType), shown in rendHwnd, encoded with param
        /// (null: as set before): OnScreenCaptureStarted, and the others in the room see a sub stream come.
        /// OnError when no screen of the display or no window is chosen.
        /// </summary>
        public void StartScreenCapture(IntPtr rendHwnd, int type, TencentRTCVideoEncParam param)
        {
            TencentRTCScreenCaptureSourceInfo source = ScreenCaptureSource;
            bool known = source != null && (source.Type == SourceWindow ? source.SourceId != IntPtr.Zero
                : source.Type == SourceScreen && (long)source.SourceId >= 1 && (long)source.SourceId <= DisplayScreens.Bounds().Length);
            if (!known)
            {
                Raise("OnError", ERR_SCREEN_CAPTURE_START_FAIL, "no screen or window to share", IntPtr.Zero);
                return;
            }
            if (param != null && type == StreamSub)
            {
                SubStreamEncParam = param.Copy();
            }
            else if (param != null)
            {
                VideoEncParam = param.Copy();
            }
            ScreenCaptureView = rendHwnd;
            ScreenCaptureStreamType = type;
            ScreenCapturing = true;
            Raise("OnScreenCaptureStarted");
            PublishSubStream();
        }

        /// <summary>
        /// Stops sharing: OnScreenCaptureStoped (reason 0, stopped by the user); the others see the sub stream go.
        /// </summary>
        public void StopScreenCapture()
        {
            if (ScreenCapturing)
            {
                bool sub = SubStreamOn;
                ScreenCapturing = false;
                Raise("OnScreenCaptureStoped", 0);
                if (sub)
                {
                    PublishSubStream();
                }
            }
        }

        public void StartSystemAudioLoopback(string path)
        {
            SystemAudioLoopback = true;
        }

        public void StopSystemAudioLoopback()
        {
            SystemAudioLoopback = false;
        }

        public void SetSystemAudioLoopbackVolume(uint volume)
        {
            SystemAudioLoopbackVolume = volume;
        }

        public void SetSubStreamMixVolume(uint volume)
        {
            SubStreamMixVolume = volume;
        }
    
        /// <summary>
        /// Sets the layout of the mixed stream (null: none): OnSetMixTranscodingConfig, ERR_FAILED out of a room.
        /// </summary>
        public void SetMixTranscodingConfig(TencentRTCTranscodingConfig config)
        {
            if (Room == null)
            {
                Raise("OnSetMixTranscodingConfig", ERR_FAILED, "not in a room");
                return;
            }
            MixConfig = config == null ? null : config.Copy();
            Raise("OnSetMixTranscodingConfig", 0, "");
        }

        /// <summary>
        /// Relays the room's stream to url: OnStartPublishCDNStream, ERR_FAILED out of a room or without a url.
        /// </summary>
        public void StartPublishCDNStream(uint appId, uint bizId, string url)
        {
            if (Room == null || string.IsNullOrEmpty(url))
            {
                Raise("OnStartPublishCDNStream", ERR_FAILED, Room == null ? "not in a room" : "no url");
                return;
            }
            PublishCDNAppId = appId;
            PublishCDNBizId = bizId;
            PublishCDNUrl = url;
            Raise("OnStartPublishCDNStream", 0, "");
        }

        public void StopPublishCDNStream()
        {
            PublishCDNUrl = null;
            Raise("OnStopPublishCDNStream", 0, "");
        }

        /// <summary>
        /// Publishes this user's stream of type to Tencent's CDN as streamId: OnStartPublishing, ERR_FAILED out of
        /// a room or without a stream id.
        /// </summary>
        public void StartPublishing(string streamId, int type)
        {
            if (Room == null || string.IsNullOrEmpty(streamId))
            {
                Raise("OnStartPublishing", ERR_FAILED, Room == null ? "not in a room" : "no stream id");
                return;
            }
            PublishingStreamId = streamId;
            PublishingStreamType = type;
            Raise("OnStartPublishing", 0, "");
        }

        public void StopPublishing()
        {
            PublishingStreamId = null;
            Raise("OnStopPublishing", 0, "");
        }
    
        /// <summary>
        /// What this user speaks at: the microphone's volume while audio goes to the room, else 0.
        /// </summary>
        private uint SpeakingVolume
        {
            get { return AudioOff ? 0 : DeviceManager == null ? 100 : DeviceManager.MicVolume; }
        }

        private bool HearsAudioOf(string userId)
        {
            lock (_sync)
            {
                return !AllRemoteAudioMuted && !MutedRemoteAudio.Contains(userId);
            }
        }

        private bool SeesVideoOf(string userId)
        {
            lock (_sync)
            {
                return !AllRemoteVideoMuted && !MutedRemoteVideo.Contains(userId);
            }
        }

        private Member[] Others()
        {
            string room = Room;
            return room == null ? new Member[0] : Array.ConvertAll(ChannelTable.Tencent.Others(room, _member), m => (Member)m);
        }

        /// <summary>
        /// The streams this user sends: the camera's (or custom) video with the audio on the big stream, the screen on the sub stream.
        /// </summary>
        private List<T> Streams<T>(bool audio, bool video) where T : TencentRTCLocalStatistics, new()
        {
            var streams = new List<T>();
            if (audio || (video && !VideoOff))
            {
                T big = Stream<T>(StreamBig, video && !VideoOff ? VideoEncParam : null);
                if (audio && !AudioOff)
                {
                    big.AudioSampleRate = AudioSampleRate;
                    big.AudioBitrate = AudioBitrate;
                }
                if (big.AudioBitrate > 0 || big.VideoBitrate > 0)
                {
                    streams.Add(big);
                }
            }
            if (video && SubStreamOn)
            {
                streams.Add(Stream<T>(StreamSub, SubStreamEncParam));
            }
            return streams;
        }

        private T Stream<T>(int type, TencentRTCVideoEncParam param) where T : TencentRTCLocalStatistics, new()
        {
            var stream = new T { StreamType = type };
            if (param != null)
            {
                Size size;
                Resolutions.TryGetValue(param.VideoResolution, out size);
                if (type == StreamBig && CustomVideoCapture && CustomFramesSent > 0)
                {
                    size = new Size((int)CustomFrameWidth, (int)CustomFrameHeight);
                }
                else if (param.ResMode == 1)
                {
                    size = new Size(size.Height, size.Width);
                }
                stream.Width = (uint)size.Width;
                stream.Height = (uint)size.Height;
                stream.FrameRate = param.VideoFps;
                stream.VideoBitrate = param.VideoBitrate;
            }
            return stream;
        }

        private static uint Bytes(IEnumerable<TencentRTCLocalStatistics> streams, double seconds)
        {
            double kbps = 0;
            foreach (TencentRTCLocalStatistics stream in streams)
            {
                kbps += stream.VideoBitrate + stream.AudioBitrate;
            }
            return (uint)(kbps * 1000 / 8 * seconds);
        }

        /// <summary>
        /// OnStatistics and OnNetworkQuality: what this user sends and receives since it entered the room,
        /// at the bitrates set; the process's share of the CPU since the last report or entering the room (CpuMeter, as Agora and Kwai).
        /// </summary>
        private void ReportStatistics()
        {
            Member[] others = Others();
            double seconds = _inRoom.Elapsed.TotalSeconds;
            var local = Streams<TencentRTCLocalStatistics>(true, true);
            var remote = new List<TencentRTCRemoteStatistics>();
            var qualities = new List<TencentRTCQualityInfo>();
            foreach (Member other in others)
            {
                foreach (TencentRTCRemoteStatistics stream in other.Cloud.Streams<TencentRTCRemoteStatistics>(HearsAudioOf(other.UserId), SeesVideoOf(other.UserId)))
                {
                    stream.UserId = other.UserId;
                    remote.Add(stream);
                }
                qualities.Add(new TencentRTCQualityInfo { UserId = other.UserId, Quality = QualityExcellent });
            }
            uint usage = _cpu.Read();
            if (Room == null)
            {
                return;
            }
            Raise("OnStatistics", new TencentRTCStatistics
            {
                AppCpu = usage,
                SystemCpu = usage,
                SentBytes = Bytes(local, seconds),
                ReceivedBytes = Bytes(remote, seconds),
                Local = new TencentRTCArray<TencentRTCLocalStatistics>(local),
                Remote = new TencentRTCArray<TencentRTCRemoteStatistics>(remote)
            });
            Raise("OnNetworkQuality", new TencentRTCQualityInfo { Quality = QualityExcellent }, qualities.ToArray(), (uint)qualities.Count);
        }

        /// <summary>
        /// OnUserVoiceVolume: this user (id null) and the others in the room as heard here, the loudest as the total.
        /// </summary>
        private void ReportVolumes()
        {
            var volumes = new List<TencentRTCVolumeInfo> { new TencentRTCVolumeInfo { Volume = SpeakingVolume } };
            foreach (Member other in Others())
            {
                volumes.Add(new TencentRTCVolumeInfo { UserId = other.UserId, Volume = HearsAudioOf(other.UserId) ? other.Cloud.SpeakingVolume : 0 });
            }
            uint total = 0;
            volumes.ForEach(v => total = Math.Max(total, v.Volume));
            if (Room != null)
            {
                Raise("OnUserVoiceVolume", volumes.ToArray(), (uint)volumes.Count, total);
            }
        }
    }
}
