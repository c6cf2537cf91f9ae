// Stand-in for the vendor SDK wrapper: Agora's engine class (Rain.Agora.AgoraRtcEngine). It keeps the
// state the calls set and fires the callbacks through the context it was initialised with.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Rain.LiveSDK;

namespace Rain.Agora
{
    public class AgoraRtcEngine : IDisposable
    {
        // Agora's error codes; the calls return them negated.
        internal const int ERR_INVALID_ARGUMENT = 2;
        internal const int ERR_NOT_READY = 3;
        internal const int ERR_NOT_INITIALIZED = 7;
        internal const int ERR_JOIN_CHANNEL_REJECTED = 17;
        internal const int ERR_LEAVE_CHANNEL_REJECTED = 18;
        internal const int ERR_INVALID_APP_ID = 101;
        internal const int ERR_INVALID_CHANNEL_NAME = 102;

        private readonly object _lock = new object();
        private Member _me;
        private string _callId;
        private readonly Stopwatch _inChannel = new Stopwatch();
        private readonly Dictionary<uint, Remote> _remotes = new Dictionary<uint, Remote>();
        private readonly Dictionary<uint, AgoraVideoCanvas> _remoteCanvases = new Dictionary<uint, AgoraVideoCanvas>();
        private readonly HashSet<uint> _mutedAudio = new HashSet<uint>();
        private readonly HashSet<uint> _mutedVideo = new HashSet<uint>();
        private AgoraAudioDeviceManager _audioDevices;
        private AgoraVideoDeviceManager _videoDevices;
        private readonly List<string> _publishUrls = new List<string>();
        private readonly Ticker _statsTicker = new Ticker();
        private readonly Ticker _volumeTicker = new Ticker();
        // what has shown or been sent so far: the local video, remote users' videos; in the channel, video and audio
        private bool _localShown, _videoSent, _audioSent;
        private readonly HashSet<uint> _remotesShown = new HashSet<uint>();

        public static AgoraRtcEngine CreateAgoraRtcEngine()
        {
            return new AgoraRtcEngine();
        }

        private AgoraRtcEngine()
        {
            // Agora's defaults: the audio module and local capture on, the video module off.
            ClientRole = 2;
            AudioEnabled = true;
            LocalAudioEnabled = true;
            LocalVideoEnabled = true;
        }

        #region State
        public AgoraRtcEngineContext Context { get; private set; }
        public bool Disposed { get; private set; }
        public int ChannelProfile { get; private set; }
        public int ClientRole { get; private set; }
        public int VolumeIndicationInterval { get; private set; }
        public int VolumeIndicationSmooth { get; private set; }
        public bool VolumeIndicationVad { get; private set; }
        public bool AudioEnabled { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool LocalAudioEnabled { get; private set; }
        public bool LocalVideoEnabled { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        public string Channel { get; private set; }
        public uint UId { get; private set; }
        public string Token { get; private set; }
        public string Info { get; private set; }
        public AgoraVideoCanvas LocalCanvas { get; private set; }
        public bool Previewing { get; private set; }
        public bool AllRemoteAudioMuted { get; private set; }
        public bool AllRemoteVideoMuted { get; private set; }
        public bool ScreenCapturing { get; private set; }
        public Rectangle? CaptureScreen { get; private set; }
        public IntPtr CaptureWindow { get; private set; }
        public Rectangle? CaptureRegion { get; private set; }
        public AgoraScreenCaptureParameters CaptureParameters { get; private set; }
        public int ScreenCaptureContentHint { get; private set; }
        public AgoraLiveTranscoding LiveTranscoding { get; private set; }

        /// <summary>
        /// The urls published to, oldest first.
        /// </summary>
        public string[] PublishUrls
        {
            get { lock (_lock) { return _publishUrls.ToArray(); } }
        }

        /// <summary>
        /// The canvas set up for that remote user, or null.
        /// </summary>
        public AgoraVideoCanvas RemoteCanvas(uint uid)
        {
            lock (_lock)
            {
                AgoraVideoCanvas canvas;
                return _remoteCanvases.TryGetValue(uid, out canvas) ? canvas : null;
            }
        }
        #endregion

        /// <summary>
        /// Releases the engine; in a channel, it leaves it without a callback.
        /// </summary>
        public void Dispose()
        {
            if (_me != null)
            {
                Leave();
            }
            if (_audioDevices != null)
            {
                _audioDevices.Dispose();
            }
            _statsTicker.Dispose();
            _volumeTicker.Dispose();
            Context = null;
            Disposed = true;
        }

        public int Initialize(AgoraRtcEngineContext context)
        {
            if (context == null || string.IsNullOrEmpty(context.AppId))
            {
                return -ERR_INVALID_APP_ID;
            }
            Context = context;
            return 0;
        }

        public int SetChannelProfile(int profile)
        {
            return Call(() => ChannelProfile = profile);
        }

        /// <summary>
        /// The role is only stored. SendsAudio and SendsVideo never look at it, so in this stub an
        /// audience member still sends audio and video into the channel. In Agora's live-broadcast
        /// profile, only a host publishes.
        /// </summary>
        public int SetClientRole(int role)
        {
            return Call(() => ClientRole = role);
        }

        public int EnableAudioVolumeIndication(int interval, int smooth, bool report_vad)
        {
            return Call(() =>
            {
                VolumeIndicationInterval = interval;
                VolumeIndicationSmooth = smooth;
                VolumeIndicationVad = report_vad;
                if (_me != null)
                {
                    StartVolumeTicker();
                }
            });
        }

        #region Local audio and video
        // LOCAL_AUDIO_STREAM_STATE / LOCAL_VIDEO_STREAM_STATE
        internal const int LOCAL_STATE_STOPPED = 0;
        internal const int LOCAL_STATE_CAPTURING = 1;

        public int EnableAudio(bool enable)
        {
            return Call(() => { AudioEnabled = enable; MediaChanged(); });
        }

        public int EnableVideo(bool enable)
        {
            return Call(() => { VideoEnabled = enable; MediaChanged(); });
        }

        /// <summary>
        /// Starts or stops the microphone: the local audio state changes.
        /// </summary>
        public int EnableLocalAudio(bool enable)
        {
            return Call(() =>
            {
                if (LocalAudioEnabled != enable)
                {
                    LocalAudioEnabled = enable;
                    Raise("OnLocalAudioStateChanged", enable ? LOCAL_STATE_CAPTURING : LOCAL_STATE_STOPPED, 0);
                    MediaChanged();
                }
            });
        }

        /// <summary>
        /// Starts or stops the camera: the local video state changes.
        /// </summary>
        public int EnableLocalVideo(bool enable)
        {
            return Call(() =>
            {
                if (LocalVideoEnabled != enable)
                {
                    LocalVideoEnabled = enable;
                    Raise("OnLocalVideoStateChanged", enable ? LOCAL_STATE_CAPTURING : LOCAL_STATE_STOPPED, 0);
                    MediaChanged();
                }
            });
        }

        public int MuteLocalAudioStream(bool mute)
        {
            return Call(() => { LocalAudioMuted = mute; MediaChanged(); });
        }

        public int MuteLocalVideoStream(bool mute)
        {
            return Call(() => { LocalVideoMuted = mute; MediaChanged(); });
        }

        public int SetupLocalVideo(AgoraVideoCanvas canvas)
        {
            return Try(() =>
            {
                if (canvas == null)
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                LocalCanvas = canvas.Copy();
                FirstFrames();
                return 0;
            });
        }

        /// <summary>
        /// Previews the local video; the video module must be on.
        /// </summary>
        public int StartPreview()
        {
            return Try(() =>
            {
                if (!VideoEnabled)
                {
                    return -ERR_NOT_READY;
                }
                Previewing = true;
                FirstFrames();
                return 0;
            });
        }

        public int StopPreview()
        {
            return Call(() => { Previewing = false; FirstFrames(); });
        }

        /// <summary>
        /// Whether the others in the channel get this engine's audio and video.
        /// </summary>
        private bool SendsAudio { get { return AudioEnabled && LocalAudioEnabled && !LocalAudioMuted; } }
        private bool SendsVideo { get { return VideoEnabled && (LocalVideoEnabled || ScreenCapturing) && !LocalVideoMuted; } }

        /// <summary>
        /// Tells the channel when what this engine sends has changed.
        /// </summary>
        private void MediaChanged()
        {
            FirstFrames();
            Member me = _me;
            if (me == null)
            {
                return;
            }
            if (me.AudioMuted == SendsAudio)
            {
                me.AudioMuted = !SendsAudio;
                ChannelTable.Agora.AudioChanged(Channel, me);
            }
            if (me.VideoMuted == SendsVideo)
            {
                me.VideoMuted = !SendsVideo;
                ChannelTable.Agora.VideoChanged(Channel, me);
            }
        }

        /// <summary>
        /// The first-frame callbacks of what started since the last look: the local video on its canvas while previewed,
        /// each remote user's video on the canvas set up for them, and, once in a channel, the first video and audio sent there.
        /// </summary>
        private void FirstFrames()
        {
            // No frame is produced or rendered. Each first-frame callback fires as soon as its
            // condition turns true, and the local video always uses the fixed 640x360 size. Agora
            // raises these when a frame is actually rendered or sent.
            var firsts = new List<Action>();
            lock (_lock)
            {
                bool local = LocalCanvas != null && LocalCanvas.View != IntPtr.Zero && VideoEnabled && LocalVideoEnabled && Previewing;
                if (local && !_localShown)
                {
                    firsts.Add(() => Raise("OnFirstLocalVideoFrame", VideoSize.Width, VideoSize.Height, Elapsed));
                }
                _localShown = local;
                var shown = new HashSet<uint>();
                foreach (Remote remote in _remotes.Values)
                {
                    uint uid = UidOf(remote.Member);
                    AgoraVideoCanvas canvas = RemoteCanvas(uid);
                    if (canvas != null && canvas.View != IntPtr.Zero && Sees(remote.Member) && shown.Add(uid) && !_remotesShown.Contains(uid))
                    {
                        Size size = remote.Member.Engine.TxVideoSize;
                        firsts.Add(() => Raise("OnFirstRemoteVideoFrame", uid, size.Width, size.Height, Elapsed));
                    }
                }
                _remotesShown.Clear();
                _remotesShown.UnionWith(shown);
                if (_me != null && SendsVideo && !_videoSent)
                {
                    _videoSent = true;
                    firsts.Add(() => Raise("OnFirstLocalVideoFramePublished", Elapsed));
                }
                if (_me != null && SendsAudio && !_audioSent)
                {
                    _audioSent = true;
                    firsts.Add(() => Raise("OnFirstLocalAudioFramePublished", Elapsed));
                }
            }
            firsts.ForEach(first => first());
        }
        #endregion

        public AgoraAudioDeviceManager AudioDeviceManager
        {
            get { lock (_lock) { return _audioDevices ?? (_audioDevices = new AgoraAudioDeviceManager(this)); } }
        }

        public AgoraVideoDeviceManager VideoDeviceManager
        {
            get { return _videoDevices ?? (_videoDevices = new AgoraVideoDeviceManager()); }
        }

        #region Channel
        public int JoinChannel(string token, string channelId, string info, uint uid)
        {
            return Try(() =>
            {
                if (string.IsNullOrEmpty(channelId))
                {
                    return -ERR_INVALID_CHANNEL_NAME;
                }
                if (_me != null)
                {
                    return -ERR_JOIN_CHANNEL_REJECTED;
                }
                Token = token;
                Info = info;
                return Join(channelId, uid);
            });
        }

        public int LeaveChannel()
        {
            return Try(() =>
            {
                if (_me == null)
                {
                    return -ERR_LEAVE_CHANNEL_REJECTED;
                }
                Raise("OnLeaveChannel", Leave());
                return 0;
            });
        }

        /// <summary>
        /// Leaves the channel and joins another with the same uid: a leave and a join callback.
        /// </summary>
        public int SwitchChannel(string token, string channelId)
        {
            return Try(() =>
            {
                if (_me == null)
                {
                    return -ERR_NOT_READY;
                }
                if (string.IsNullOrEmpty(channelId))
                {
                    return -ERR_INVALID_CHANNEL_NAME;
                }
                uint uid = UId;
                Raise("OnLeaveChannel", Leave());
                Token = token;
                return Join(channelId, uid);
            });
        }

        /// <summary>
        /// The new token is only stored. Nothing in this stub checks it or tracks when it expires,
        /// so no token-expiry callback is ever raised. Agora reports a token that is about to
        /// expire.
        /// </summary>
        public int RenewToken(string token)
        {
            return Try(() =>
            {
                if (string.IsNullOrEmpty(token))
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                Token = token;
                return 0;
            });
        }

        /// <summary>
        /// The id of the current call; empty outside a channel.
        /// </summary>
        public string GetCallId()
        {
            return _callId ?? string.Empty;
        }

        private int Join(string channelId, uint uid)
        {
            Stopwatch joining = Stopwatch.StartNew();
            if (uid == 0)
            {
                // Agora picks a uid where the caller gives none
                uid = (uint)(Guid.NewGuid().GetHashCode() & int.MaxValue) + 1;
            }
            var me = new Member(this) { UserId = uid.ToString(), AudioMuted = !SendsAudio, VideoMuted = !SendsVideo };
            if (Array.Exists(ChannelTable.Agora.Others(channelId, me), m => m.UserId == me.UserId))
            {
                Raise("OnError", ERR_JOIN_CHANNEL_REJECTED, "uid " + uid + " is in channel " + channelId + " already");
                return -ERR_JOIN_CHANNEL_REJECTED;
            }
            Channel = channelId;
            UId = uid;
            _callId = Guid.NewGuid().ToString();
            _me = me;
            _inChannel.Restart();
            _accounted = TimeSpan.Zero;
            _txAudio = _txVideo = _rxAudio = _rxVideo = _videoFrames = 0;
            _activeSpeaker = 0;
            _videoSent = _audioSent = false;
            _remotesShown.Clear();
            _cpu.Restart();
            // The elapsed time given here covers only the work of this method up to the callback,
            // with no network round trip, so it stays near 0. Agora reports how long the join to
            // its servers took.
            Raise("OnJoinChannelSuccess", channelId, uid, (int)joining.ElapsedMilliseconds);
            ChannelTable.Agora.Join(channelId, me);
            FirstFrames();
            _statsTicker.Start(Ticker.DefaultInterval, Report);
            StartVolumeTicker();
            return 0;
        }

        /// <summary>
        /// Leaves the channel; the statistics of the call.
        /// </summary>
        private AgoraRtcStats Leave()
        {
            _statsTicker.Stop();
            _volumeTicker.Stop();
            AgoraRtcStats stats = RtcStats();
            ChannelTable.Agora.Leave(Channel, _me);
            _me = null;
            _callId = null;
            Channel = null;
            _inChannel.Reset();
            lock (_lock)
            {
                _remotes.Clear();
            }
            return stats;
        }
        #endregion

        #region Screen sharing
        /// <summary>
        /// Shares the screen at screenRect (one of the display's) or the region of it (relative to it;
        /// clipped to it; none or an empty one: the whole screen). The screen becomes the local video.
        /// </summary>
        public int StartScreenCaptureByScreenRect(AgoraRectangle screenRect, AgoraRectangle regionRect, AgoraScreenCaptureParameters captureParams)
        {
            // Nothing is captured. The screen, window, region and parameters are only recorded,
            // and the statistics take the sent video's rate and size from the parameters. Agora
            // captures the screen and sends its frames.
            return Try(() =>
            {
                if (screenRect == null || captureParams == null
                    || !Array.Exists(DisplayScreens.Bounds(), b => b == new Rectangle(screenRect.X, screenRect.Y, screenRect.Width, screenRect.Height)))
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                CaptureScreen = new Rectangle(screenRect.X, screenRect.Y, screenRect.Width, screenRect.Height);
                CaptureWindow = IntPtr.Zero;
                return StartScreenCapture(regionRect, captureParams);
            });
        }

        /// <summary>
        /// Shares the window, or the region of it (relative to it; none or an empty one: the whole window).
        /// </summary>
        public int StartScreenCaptureByWindowId(IntPtr windowId, AgoraRectangle regionRect, AgoraScreenCaptureParameters captureParams)
        {
            return Try(() =>
            {
                if (windowId == IntPtr.Zero || captureParams == null)
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                CaptureScreen = null;
                CaptureWindow = windowId;
                return StartScreenCapture(regionRect, captureParams);
            });
        }

        public int UpdateScreenCaptureRegion(AgoraRectangle regionRect)
        {
            return Try(() =>
            {
                if (!ScreenCapturing)
                {
                    return -ERR_NOT_READY;
                }
                CaptureRegion = Region(regionRect);
                return 0;
            });
        }

        public int UpdateScreenCaptureParameters(AgoraScreenCaptureParameters captureParams)
        {
            return Try(() =>
            {
                if (!ScreenCapturing)
                {
                    return -ERR_NOT_READY;
                }
                if (captureParams == null)
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                CaptureParameters = captureParams.Copy();
                return 0;
            });
        }

        public int SetScreenCaptureContentHint(int contentHint)
        {
            return Call(() => ScreenCaptureContentHint = contentHint);
        }

        /// <summary>
        /// Stops sharing; the camera, if on, is the local video again.
        /// </summary>
        public int StopScreenCapture()
        {
            return Call(() =>
            {
                if (ScreenCapturing)
                {
                    ScreenCapturing = false;
                    CaptureScreen = null;
                    CaptureWindow = IntPtr.Zero;
                    CaptureRegion = null;
                    Raise("OnLocalVideoStateChanged", LocalVideoEnabled ? LOCAL_STATE_CAPTURING : LOCAL_STATE_STOPPED, 0);
                    MediaChanged();
                }
            });
        }

        private int StartScreenCapture(AgoraRectangle regionRect, AgoraScreenCaptureParameters captureParams)
        {
            CaptureRegion = Region(regionRect);
            CaptureParameters = captureParams.Copy();
            ScreenCapturing = true;
            Raise("OnLocalVideoStateChanged", LOCAL_STATE_CAPTURING, 0);
            MediaChanged();
            return 0;
        }

        /// <summary>
        /// The region shared of the screen or window, relative to it; null for the whole of it.
        /// </summary>
        private Rectangle? Region(AgoraRectangle regionRect)
        {
            if (regionRect == null || regionRect.Width <= 0 || regionRect.Height <= 0)
            {
                return null;
            }
            var region = new Rectangle(regionRect.X, regionRect.Y, regionRect.Width, regionRect.Height);
            if (CaptureScreen.HasValue)
            {
                region.Intersect(new Rectangle(Point.Empty, CaptureScreen.Value.Size));
            }
            return region;
        }
        #endregion

        #region CDN publishing
        // RTMP_STREAM_PUBLISH_STATE; RTMP_STREAM_PUBLISH_ERROR_OK
        internal const int RTMP_STATE_IDLE = 0;
        internal const int RTMP_STATE_CONNECTING = 1;
        internal const int RTMP_STATE_RUNNING = 2;
        internal const int RTMP_ERROR_OK = 0;

        /// <summary>
        /// Sets the mixed layout; a change of one set before is reported.
        /// </summary>
        public int SetLiveTranscoding(AgoraLiveTranscoding transcoding)
        {
            return Try(() =>
            {
                if (transcoding == null)
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                bool update = LiveTranscoding != null;
                LiveTranscoding = transcoding;
                if (update)
                {
                    Raise("OnTranscodingUpdated");
                }
                return 0;
            });
        }

        /// <summary>
        /// Publishes the channel to url; in a channel only. The stream connects, then runs.
        /// </summary>
        public int AddPublishStreamUrl(string url, bool transcodingEnabled)
        {
            // Nothing is sent anywhere. The url is recorded, CONNECTING and then RUNNING are
            // raised within this call, and transcodingEnabled is ignored. Agora first connects to
            // the CDN, and reports RUNNING only once that has worked, or a failure state if it has
            // not.
            return Try(() =>
            {
                if (string.IsNullOrEmpty(url))
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                if (_me == null)
                {
                    return -ERR_NOT_READY;
                }
                lock (_lock)
                {
                    _publishUrls.Add(url);
                }
                Raise("OnRtmpStreamingStateChanged", url, RTMP_STATE_CONNECTING, RTMP_ERROR_OK);
                Raise("OnRtmpStreamingStateChanged", url, RTMP_STATE_RUNNING, RTMP_ERROR_OK);
                return 0;
            });
        }

        public int RemovePublishStreamUrl(string url)
        {
            return Try(() =>
            {
                lock (_lock)
                {
                    if (!_publishUrls.Remove(url))
                    {
                        return -ERR_INVALID_ARGUMENT;
                    }
                }
                Raise("OnRtmpStreamingStateChanged", url, RTMP_STATE_IDLE, RTMP_ERROR_OK);
                return 0;
            });
        }
        #endregion

        #region Remote users
        // REMOTE_AUDIO_STATE / REMOTE_VIDEO_STATE and their reasons, USER_OFFLINE_REASON_TYPE
        internal const int REMOTE_STATE_STOPPED = 0;
        internal const int REMOTE_STATE_DECODING = 2;
        internal const int REMOTE_REASON_INTERNAL = 0;
        internal const int REMOTE_REASON_LOCAL_MUTED = 3;
        internal const int REMOTE_REASON_LOCAL_UNMUTED = 4;
        internal const int REMOTE_REASON_REMOTE_MUTED = 5;
        internal const int REMOTE_REASON_REMOTE_UNMUTED = 6;
        internal const int REMOTE_REASON_REMOTE_OFFLINE = 7;
        internal const int USER_OFFLINE_QUIT = 0;

        public int SetupRemoteVideo(AgoraVideoCanvas canvas)
        {
            return Try(() =>
            {
                if (canvas == null || canvas.UId == 0)
                {
                    return -ERR_INVALID_ARGUMENT;
                }
                lock (_lock)
                {
                    _remoteCanvases[canvas.UId] = canvas.Copy();
                }
                FirstFrames();
                return 0;
            });
        }

        public int MuteRemoteAudioStream(uint uid, bool mute)
        {
            return Call(() => MuteRemote(_mutedAudio, uid, mute, RemoteAudio));
        }

        public int MuteRemoteVideoStream(uint uid, bool mute)
        {
            return Call(() => { MuteRemote(_mutedVideo, uid, mute, RemoteVideo); FirstFrames(); });
        }

        public int MuteAllRemoteAudioStreams(bool mute)
        {
            return Call(() =>
            {
                AllRemoteAudioMuted = mute;
                Array.ForEach(Remotes(), peer => RemoteAudio(peer, mute ? REMOTE_REASON_LOCAL_MUTED : REMOTE_REASON_LOCAL_UNMUTED));
            });
        }

        public int MuteAllRemoteVideoStreams(bool mute)
        {
            return Call(() =>
            {
                AllRemoteVideoMuted = mute;
                Array.ForEach(Remotes(), peer => RemoteVideo(peer, mute ? REMOTE_REASON_LOCAL_MUTED : REMOTE_REASON_LOCAL_UNMUTED));
                FirstFrames();
            });
        }

        /// <summary>
        /// Stops or resumes taking one user's stream; a user in the channel changes state.
        /// </summary>
        private void MuteRemote(HashSet<uint> muted, uint uid, bool mute, Action<Member, int> changed)
        {
            Remote remote;
            lock (_lock)
            {
                if (mute) muted.Add(uid); else muted.Remove(uid);
                _remotes.TryGetValue(uid, out remote);
            }
            if (remote != null)
            {
                changed(remote.Member, mute ? REMOTE_REASON_LOCAL_MUTED : REMOTE_REASON_LOCAL_UNMUTED);
            }
        }

        private Member[] Remotes()
        {
            lock (_lock)
            {
                return new List<Remote>(_remotes.Values).ConvertAll(r => r.Member).ToArray();
            }
        }

        /// <summary>
        /// Whether this engine takes the peer's audio / video: the peer sends it and it is not muted here.
        /// </summary>
        private bool Hears(Member peer)
        {
            lock (_lock)
            {
                return !peer.AudioMuted && !AllRemoteAudioMuted && !_mutedAudio.Contains(UidOf(peer));
            }
        }

        private bool Sees(Member peer)
        {
            lock (_lock)
            {
                return !peer.VideoMuted && !AllRemoteVideoMuted && !_mutedVideo.Contains(UidOf(peer));
            }
        }

        private void RemoteAudio(Member peer, int reason)
        {
            Raise("OnRemoteAudioStateChanged", UidOf(peer), Hears(peer) ? REMOTE_STATE_DECODING : REMOTE_STATE_STOPPED, reason, Elapsed);
        }

        private void RemoteVideo(Member peer, int reason)
        {
            Raise("OnRemoteVideoStateChanged", UidOf(peer), Sees(peer) ? REMOTE_STATE_DECODING : REMOTE_STATE_STOPPED, reason, Elapsed);
        }

        /// <summary>
        /// Milliseconds since this engine joined the channel.
        /// </summary>
        private int Elapsed { get { return (int)_inChannel.ElapsedMilliseconds; } }
        /// <summary>
        /// A user in the same channel, as this engine sees it.
        /// </summary>
        private sealed class Remote
        {
            internal Remote(Member member, TimeSpan since)
            {
                Member = member;
                Since = since;
            }

            internal Member Member { get; private set; }
            internal TimeSpan Since { get; private set; }
        }

        private static uint UidOf(ChannelMember member)
        {
            return uint.Parse(member.UserId);
        }

        private void PeerJoined(Member peer)
        {
            lock (_lock)
            {
                _remotes[UidOf(peer)] = new Remote(peer, _inChannel.Elapsed);
            }
            Raise("OnUserJoined", UidOf(peer), Elapsed);
            RemoteAudio(peer, peer.AudioMuted ? REMOTE_REASON_REMOTE_MUTED : REMOTE_REASON_INTERNAL);
            RemoteVideo(peer, peer.VideoMuted ? REMOTE_REASON_REMOTE_MUTED : REMOTE_REASON_INTERNAL);
            FirstFrames();
        }

        private void PeerLeft(Member peer)
        {
            lock (_lock)
            {
                _remotes.Remove(UidOf(peer));
            }
            Raise("OnRemoteAudioStateChanged", UidOf(peer), REMOTE_STATE_STOPPED, REMOTE_REASON_REMOTE_OFFLINE, Elapsed);
            Raise("OnRemoteVideoStateChanged", UidOf(peer), REMOTE_STATE_STOPPED, REMOTE_REASON_REMOTE_OFFLINE, Elapsed);
            Raise("OnUserOffline", UidOf(peer), USER_OFFLINE_QUIT);
            FirstFrames();
        }

        private void PeerAudioChanged(Member peer)
        {
            RemoteAudio(peer, peer.AudioMuted ? REMOTE_REASON_REMOTE_MUTED : REMOTE_REASON_REMOTE_UNMUTED);
        }

        private void PeerVideoChanged(Member peer)
        {
            Raise("OnUserMuteVideo", UidOf(peer), peer.VideoMuted);
            RemoteVideo(peer, peer.VideoMuted ? REMOTE_REASON_REMOTE_MUTED : REMOTE_REASON_REMOTE_UNMUTED);
            FirstFrames();
        }

        /// <summary>
        /// This engine in the channel table.
        /// </summary>
        private sealed class Member : ChannelMember
        {
            internal Member(AgoraRtcEngine engine)
            {
                Engine = engine;
            }

            internal AgoraRtcEngine Engine { get; private set; }

            internal override void PeerJoined(ChannelMember peer) { Engine.PeerJoined((Member)peer); }
            internal override void PeerLeft(ChannelMember peer) { Engine.PeerLeft((Member)peer); }
            internal override void PeerAudioChanged(ChannelMember peer) { Engine.PeerAudioChanged((Member)peer); }
            internal override void PeerVideoChanged(ChannelMember peer) { Engine.PeerVideoChanged((Member)peer); }
        }
        #endregion

        #region Statistics and volumes
        // What an engine sends: Agora's default audio and camera video; a shared screen at its parameters.
        internal const int AUDIO_KBPS = 48;
        internal const int VIDEO_KBPS = 400;
        internal const int VIDEO_FPS = 15;
        internal static readonly Size VideoSize = new Size(640, 360);
        internal const int VIDEO_CODEC_H264 = 2;
        internal const int QUALITY_EXCELLENT = 1;

        // bytes sent and received, frames sent, and the time they were counted to; the process's CPU usage
        private TimeSpan _accounted;
        private double _txAudio, _txVideo, _rxAudio, _rxVideo, _videoFrames;
        private readonly CpuMeter _cpu = new CpuMeter();

        private int TxAudioKbps { get { return SendsAudio ? AUDIO_KBPS : 0; } }
        private int TxVideoKbps { get { return !SendsVideo ? 0 : ScreenCapturing && CaptureParameters.Bitrate > 0 ? CaptureParameters.Bitrate : VIDEO_KBPS; } }
        private int TxVideoFps { get { return !SendsVideo ? 0 : ScreenCapturing ? CaptureParameters.FrameRate : VIDEO_FPS; } }
        private Size TxVideoSize { get { return !SendsVideo ? Size.Empty : ScreenCapturing ? new Size(CaptureParameters.Dimensions.Width, CaptureParameters.Dimensions.Height) : VideoSize; } }

        /// <summary>
        /// What the microphone gives while captured, 0 to 255.
        /// </summary>
        private uint CapturedLevel { get { return AudioEnabled && LocalAudioEnabled ? AudioDeviceManager.RecordingLevel : 0; } }

        private int RxAudioKbps { get { return Array.FindAll(Remotes(), Hears).Length * AUDIO_KBPS; } }
        private int RxVideoKbps { get { int kbps = 0; Array.ForEach(Array.FindAll(Remotes(), Sees), peer => kbps += peer.Engine.TxVideoKbps); return kbps; } }

        /// <summary>
        /// Counts what was sent and received since last counted, at the present rates.
        /// </summary>
        private void Account()
        {
            // Traffic is derived rather than measured. Each rate in kbps is multiplied by 125 to
            // give bytes per second, so 48 kbps of audio over 2 s counts 48 × 125 × 2 = 12000
            // bytes. Agora counts the bytes that actually crossed the network.
            double seconds = (_inChannel.Elapsed - _accounted).TotalSeconds;
            _accounted = _inChannel.Elapsed;
            _txAudio += TxAudioKbps * 125 * seconds;
            _txVideo += TxVideoKbps * 125 * seconds;
            _rxAudio += RxAudioKbps * 125 * seconds;
            _rxVideo += RxVideoKbps * 125 * seconds;
            _videoFrames += TxVideoFps * seconds;
        }

        private AgoraRtcStats RtcStats()
        {
            lock (_lock)
            {
                Account();
                Process self = Process.GetCurrentProcess();
                return new AgoraRtcStats
                {
                    Duration = (uint)_inChannel.Elapsed.TotalSeconds,
                    TxAudioBytes = (uint)_txAudio,
                    TxVideoBytes = (uint)_txVideo,
                    RxAudioBytes = (uint)_rxAudio,
                    RxVideoBytes = (uint)_rxVideo,
                    TxBytes = (uint)(_txAudio + _txVideo),
                    RxBytes = (uint)(_rxAudio + _rxVideo),
                    TxAudioKBitRate = (ushort)TxAudioKbps,
                    TxVideoKBitRate = (ushort)TxVideoKbps,
                    TxKBitRate = (ushort)(TxAudioKbps + TxVideoKbps),
                    RxAudioKBitRate = (ushort)RxAudioKbps,
                    RxVideoKBitRate = (ushort)RxVideoKbps,
                    RxKBitRate = (ushort)(RxAudioKbps + RxVideoKbps),
                    UserCount = (uint)_remotes.Count + 1,
                    CPUAppUsage = _cpu.Read(),
                    MemoryAppUsageInKbytes = (int)(self.WorkingSet64 / 1024)
                };
            }
        }

        private AgoraLocalVideoStats LocalVideoStats()
        {
            int kbps = TxVideoKbps, fps = TxVideoFps;
            Size size = TxVideoSize;
            return new AgoraLocalVideoStats
            {
                SentBitrate = kbps,
                TargetBitrate = kbps,
                EncodedBitrate = kbps,
                SentFrameRate = fps,
                TargetFrameRate = fps,
                CaptureFrameRate = fps,
                EncoderOutputFrameRate = fps,
                RendererOutputFrameRate = LocalCanvas != null ? fps : 0,
                EncodedFrameWidth = size.Width,
                EncodedFrameHeight = size.Height,
                EncodedFrameCount = (int)_videoFrames,
                CodecType = VIDEO_CODEC_H264
            };
        }

        private AgoraRemoteVideoStats RemoteVideoStats(Remote remote)
        {
            Member peer = remote.Member;
            bool sees = Sees(peer);
            int fps = sees ? peer.Engine.TxVideoFps : 0;
            Size size = sees ? peer.Engine.TxVideoSize : Size.Empty;
            return new AgoraRemoteVideoStats
            {
                UId = UidOf(peer),
                Width = size.Width,
                Height = size.Height,
                ReceivedBitrate = sees ? peer.Engine.TxVideoKbps : 0,
                DecoderOutputFrameRate = fps,
                RendererOutputFrameRate = RemoteCanvas(UidOf(peer)) != null ? fps : 0,
                TotalActiveTime = (int)(_inChannel.Elapsed - remote.Since).TotalMilliseconds,
                PublishDuration = (int)(_inChannel.Elapsed - remote.Since).TotalMilliseconds
            };
        }

        /// <summary>
        /// Every 2 s in a channel: call statistics, network quality of each user, audio quality of each remote user who
        /// sends audio, local and remote video statistics.
        /// </summary>
        private void Report()
        {
            Raise("OnRtcStats", RtcStats());
            Raise("OnLocalVideoStats", LocalVideoStats());
            // Every user's network quality is always reported as excellent, and so is each sending
            // remote user's audio quality, with zero delay and zero loss. Agora measures these
            // values.
            Raise("OnNetworkQuality", 0u, QUALITY_EXCELLENT, QUALITY_EXCELLENT);
            List<Remote> remotes;
            lock (_lock)
            {
                remotes = new List<Remote>(_remotes.Values);
            }
            foreach (Remote remote in remotes)
            {
                Raise("OnNetworkQuality", UidOf(remote.Member), QUALITY_EXCELLENT, QUALITY_EXCELLENT);
                if (!remote.Member.AudioMuted)
                {
                    Raise("OnAudioQuality", UidOf(remote.Member), QUALITY_EXCELLENT, (ushort)0, (ushort)0);
                }
                Raise("OnRemoteVideoStats", RemoteVideoStats(remote));
            }
        }

        private void StartVolumeTicker()
        {
            if (VolumeIndicationInterval > 0)
            {
                _volumeTicker.Start(VolumeIndicationInterval, IndicateVolumes);
            }
            else
            {
                _volumeTicker.Stop();
            }
        }

        private uint _activeSpeaker;

        /// <summary>
        /// At the indication interval in a channel: the local user's volume (uid 0), then the loudest
        /// remote speakers (up to 3), each in a callback of its own; a new loudest one is the active speaker.
        /// </summary>
        private void IndicateVolumes()
        {
            // The volumes are the set device volumes (0 when muted or not captured), not levels
            // measured from sound as Agora reports them, so a microphone left at full volume
            // always reports 255.
            uint level = CapturedLevel;
            string channel = Channel;
            IndicateVolumes(new List<AgoraAudioVolumeInfo> { new AgoraAudioVolumeInfo(0, level, VolumeIndicationVad && level > 0 ? 1u : 0u, channel) });
            var speakers = new List<AgoraAudioVolumeInfo>();
            foreach (Member peer in Array.FindAll(Remotes(), Hears))
            {
                if (peer.Engine.CapturedLevel > 0)
                {
                    speakers.Add(new AgoraAudioVolumeInfo(UidOf(peer), peer.Engine.CapturedLevel, 0, channel));
                }
            }
            if (speakers.Count > 0)
            {
                speakers.Sort((a, b) => b.Volume.CompareTo(a.Volume));
                IndicateVolumes(speakers.GetRange(0, Math.Min(3, speakers.Count)));
                if (_activeSpeaker != speakers[0].UId)
                {
                    _activeSpeaker = speakers[0].UId;
                    Raise("OnActiveSpeaker", _activeSpeaker);
                }
            }
        }
        #endregion

        /// <summary>
        /// Reports the volumes of speakers (0 to 255) with their sum, in one callback.
        /// </summary>
        internal void IndicateVolumes(List<AgoraAudioVolumeInfo> speakers)
        {
            uint total = 0;
            speakers.ForEach(s => total += s.Volume);
            Raise("OnAudioVolumeIndication", new AgoraAudioVolumeInfos(speakers), (uint)speakers.Count, (int)Math.Min(total, AgoraAudioDeviceManager.MAX_VOLUME));
        }

        /// <summary>
        /// Fires a callback through the context, if the engine has one.
        /// </summary>
        internal void Raise(string name, params object[] args)
        {
            AgoraRtcEngineContext context = Context;
            if (context != null)
            {
                context.Raise(name, args);
            }
        }

        /// <summary>
        /// Runs call when the engine is initialised (0), else answers as Agora does before initialize.
        /// </summary>
        private int Call(Action call)
        {
            return Try(() => { call(); return 0; });
        }

        /// <summary>
        /// Call, for a call that answers a code of its own.
        /// </summary>
        private int Try(Func<int> call)
        {
            if (Context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            return call();
        }
    }
}
