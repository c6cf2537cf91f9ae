// Stand-in for the vendor SDK wrapper: Kwai's engine class (Rain.Kwai.KwaiRtcEngine). It keeps the state the
// calls set, meets the other engines of the process in the Kwai channel table, and fires the callbacks
// through the context it was initialised with: in answer to calls and, while in a channel, every 2 s
// (statistics, network quality, microphone, active speakers; the Kwai wrapper sets no interval).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Rain.LiveSDK;

namespace Rain.Kwai
{
    public class KwaiRtcEngine : IDisposable
    {
        // Kwai documents no error codes that could be looked up; the calls return these (Agora's numbers) negated.
        internal const int ERR_INVALID_ARGUMENT = 2;
        internal const int ERR_NOT_READY = 3;
        internal const int ERR_NOT_INITIALIZED = 7;
        internal const int ERR_JOIN_CHANNEL_REJECTED = 17;
        internal const int ERR_LEAVE_CHANNEL_REJECTED = 18;
        private const int ThumbnailWidth = 160;

        // What a virtual device sends: mono 48 kHz audio at 48 kbps, 640x360 video at 15 fps and 600 kbps.
        private const uint AudioSampleRate = 48000;
        private const uint AudioKBitrate = 48;
        private const uint VideoWidth = 640;
        private const uint VideoHeight = 360;
        private const uint VideoFrameRate = 15;
        private const uint VideoKBitrate = 600;

        // RTMP streaming states, numbered as Agora documents them.
        internal const int RTMP_STREAM_PUBLISH_STATE_IDLE = 0;
        internal const int RTMP_STREAM_PUBLISH_STATE_CONNECTING = 1;
        internal const int RTMP_STREAM_PUBLISH_STATE_RUNNING = 2;

        private readonly object _lock = new object();
        private Member _me;
        private readonly Dictionary<ulong, Member> _peers = new Dictionary<ulong, Member>();
        private readonly Dictionary<ulong, KwaiVideoCanvas> _remoteCanvases = new Dictionary<ulong, KwaiVideoCanvas>();
        private readonly Dictionary<ulong, KwaiVideoCanvas> _screenCanvases = new Dictionary<ulong, KwaiVideoCanvas>();
        private readonly HashSet<ulong> _mutedAudio = new HashSet<ulong>();
        private readonly HashSet<ulong> _mutedVideo = new HashSet<ulong>();
        private readonly List<string> _publishUrls = new List<string>();
        private readonly Ticker _ticker = new Ticker();
        private readonly CpuMeter _cpu = new CpuMeter();

        public static KwaiRtcEngine CreateKwaiRtcEngine()
        {
            return new KwaiRtcEngine();
        }

        private KwaiRtcEngine()
        {
            // Until the caller sets them: the audio module and local capture on, the video module off.
            AudioEnabled = true;
            LocalVideoEnabled = true;
            SubscribesVideoByDefault = true;
            AudioDeviceManager = new KwaiAudioDeviceManager(this);
            VideoDeviceManager = new KwaiVideoDeviceManager(this);
        }

        #region State
        public KwaiRtcEngineContext Context { get; private set; }
        public bool Disposed { get; private set; }
        public KwaiAudioDeviceManager AudioDeviceManager { get; private set; }
        public KwaiVideoDeviceManager VideoDeviceManager { get; private set; }
        public bool AudioEnabled { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool LocalVideoEnabled { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        public KwaiVideoCanvas LocalCanvas { get; private set; }
        public bool AllRemoteAudioMuted { get; private set; }
        public bool AllRemoteVideoMuted { get; private set; }
        public bool SubscribesVideoByDefault { get; private set; }
        public string AppId { get; private set; }
        public string Token { get; private set; }
        public ulong UserId { get; private set; }

        /// <summary>
        /// The channel the engine is in, or null.
        /// </summary>
        public string ChannelId { get; private set; }

        /// <summary>
        /// The display (window) being shared, or null; the windows left out of a shared display.
        /// </summary>
        public long? SharedDisplay { get; private set; }
        public uint? SharedWindow { get; private set; }
        public uint[] ExcludedWindows { get; private set; }
        public bool Sharing { get { return SharedDisplay != null || SharedWindow != null; } }
        public KwaiLiveTranscoding Transcoding { get; private set; }

        /// <summary>
        /// The urls the channel's stream is published to.
        /// </summary>
        public string[] PublishUrls
        {
            get
            {
                lock (_lock)
                {
                    return _publishUrls.ToArray();
                }
            }
        }

        /// <summary>
        /// Whether the local user sends audio (video): what the others see as the user's microphone (camera) on.
        /// </summary>
        public bool SendsAudio { get { return AudioEnabled && !LocalAudioMuted; } }
        public bool SendsVideo { get { return VideoEnabled && LocalVideoEnabled && !LocalVideoMuted; } }

        /// <summary>
        /// The canvas set up for that remote user's video (screen share), or null.
        /// </summary>
        public KwaiVideoCanvas RemoteCanvas(ulong uid, bool screen = false)
        {
            lock (_lock)
            {
                KwaiVideoCanvas canvas;
                return (screen ? _screenCanvases : _remoteCanvases).TryGetValue(uid, out canvas) ? canvas : null;
            }
        }

        /// <summary>
        /// Whether the remote user's audio (video) is muted on this side, one by one.
        /// </summary>
        public bool RemoteAudioMuted(ulong uid)
        {
            lock (_lock)
            {
                return _mutedAudio.Contains(uid);
            }
        }

        public bool RemoteVideoMuted(ulong uid)
        {
            lock (_lock)
            {
                return _mutedVideo.Contains(uid);
            }
        }
        #endregion

        /// <summary>
        /// Releases the engine and its device managers; in a channel, it leaves it without a callback.
        /// </summary>
        public void Dispose()
        {
            if (_me != null)
            {
                Leave();
            }
            AudioDeviceManager.Dispose();
            VideoDeviceManager.Dispose();
            Context = null;
            Disposed = true;
        }

        public int Initialize(KwaiRtcEngineContext context)
        {
            if (context == null)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            Context = context;
            return 0;
        }

        public int JoinChannel(string token, string appId, ulong uid, string channelId)
        {
            if (Context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(channelId))
            {
                return -ERR_INVALID_ARGUMENT;
            }
            if (_me != null)
            {
                return -ERR_JOIN_CHANNEL_REJECTED;
            }
            var me = new Member(this, uid, channelId) { AudioMuted = !SendsAudio, VideoMuted = !SendsVideo };
            if (Array.Exists(ChannelTable.Kwai.Others(channelId, null), m => m.UserId == me.UserId))
            {
                Context.Raise("OnError", channelId, ERR_JOIN_CHANNEL_REJECTED, "User " + uid + " is in the channel already.");
                return -ERR_JOIN_CHANNEL_REJECTED;
            }
            Token = token;
            AppId = appId;
            UserId = uid;
            ChannelId = channelId;
            _me = me;
            Context.Raise("OnJoinChannel", channelId, true, 0);
            ChannelTable.Kwai.Join(channelId, me);
            _cpu.Restart();
            _ticker.Start(0, Tick);
            return 0;
        }

        public int LeaveChannel()
        {
            string channelId = ChannelId;
            if (_me == null)
            {
                return -ERR_LEAVE_CHANNEL_REJECTED;
            }
            Leave();
            Context.Raise("OnLeaveChannel", channelId, true, 0);
            return 0;
        }

        public int EnableAudio(bool enable)
        {
            return Call(() => AudioEnabled = enable);
        }

        public int EnableVideo(bool enable)
        {
            return Call(() => VideoEnabled = enable);
        }

        public int EnableLocalVideo(bool enable)
        {
            return Call(() => LocalVideoEnabled = enable);
        }

        public int MuteLocalAudioStream(bool mute)
        {
            return Call(() => LocalAudioMuted = mute);
        }

        public int MuteLocalVideoStream(string channelId, bool mute)
        {
            if (channelId != null && channelId != ChannelId)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return Call(() => LocalVideoMuted = mute);
        }

        public int MuteRemoteAudioStream(string channelId, ulong uid, bool mute)
        {
            return InChannel(channelId, () => Mark(_mutedAudio, uid, mute));
        }

        public int MuteRemoteVideoStream(string channelId, ulong uid, bool mute)
        {
            return InChannel(channelId, () => Mark(_mutedVideo, uid, mute));
        }

        public int MuteRemoteVideoStreams(string channelId, ulong[] uids, bool mute)
        {
            if (uids == null || uids.Length == 0)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () => Array.ForEach(uids, uid => Mark(_mutedVideo, uid, mute)));
        }

        public int MuteAllRemoteAudioStreams(string channelId, bool mute)
        {
            return InChannel(channelId, () => AllRemoteAudioMuted = mute);
        }

        public int MuteAllRemoteVideoStreams(string channelId, bool mute)
        {
            return InChannel(channelId, () => AllRemoteVideoMuted = mute);
        }

        public int SubscribeRemoteVideoStreamByDefault(bool enable)
        {
            return Call(() => SubscribesVideoByDefault = enable);
        }

        public int SetupRemoteVideo(KwaiVideoCanvas canvas)
        {
            return SetupRemote(_remoteCanvases, canvas);
        }

        public int SetupRemoteScreenCapture(KwaiVideoCanvas canvas)
        {
            return SetupRemote(_screenCanvases, canvas);
        }

        /// <summary>
        /// Lists the displays through OnGetScreenCaptureInfo, later: numbered from 1, with thumbnails.
        /// </summary>
        public int GetScreenDisplaysInfo()
        {
            Rectangle[] screens = DisplayScreens.Bounds();
            var infos = new KwaiScreenCaptureInfo[screens.Length];
            for (int i = 0; i < screens.Length; i++)
            {
                infos[i] = new KwaiScreenCaptureInfo { CaptureId = i + 1, WindowName = "Display " + (i + 1), AppName = "", Area = screens[i] };
            }
            return ListSources(infos);
        }

        /// <summary>
        /// Lists the windows through OnGetScreenCaptureInfo, later: those the stand-in can see, the process's own.
        /// </summary>
        public int GetScreenWindowsInfo()
        {
            string app = Process.GetCurrentProcess().ProcessName;
            return ListSources(DisplayWindows.Open().ConvertAll(form =>
                new KwaiScreenCaptureInfo { CaptureId = WindowId(form), WindowName = form.Text, AppName = app, Area = form.Bounds }).ToArray());
        }

        public int StartScreenCaptureByDisplay(string channelId, long displayId, uint[] excludeWindowIds)
        {
            if (displayId < 1 || displayId > DisplayScreens.Bounds().Length)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () => Share(displayId, null, excludeWindowIds));
        }

        public int StartScreenCaptureByWindow(string channelId, uint windowId)
        {
            if (!DisplayWindows.Open().Exists(form => WindowId(form) == windowId))
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () => Share(null, windowId, null));
        }

        public int StopScreenCapture(string channelId)
        {
            if (!Sharing)
            {
                return -ERR_NOT_READY;
            }
            return InChannel(channelId, () =>
            {
                Raise("OnLocalScreenCaptureStopped", channelId);
                Share(null, null, null);
            });
        }

        public int SetLiveTranscoding(string channelId, KwaiLiveTranscoding transcoding)
        {
            if (transcoding == null || transcoding.Width <= 0 || transcoding.Height <= 0)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () => Transcoding = transcoding);
        }

        public int StopLiveTranscoding(string channelId)
        {
            if (Transcoding == null)
            {
                return -ERR_NOT_READY;
            }
            return InChannel(channelId, () => Transcoding = null);
        }

        /// <summary>
        /// Publishes the channel's stream to url: OnRtmpStreamingStateChanged tells it connecting, then running.
        /// </summary>
        public int AddPublishStreamUrl(string channelId, string url)
        {
            if (string.IsNullOrEmpty(url) || Array.IndexOf(PublishUrls, url) >= 0)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () =>
            {
                lock (_lock)
                {
                    _publishUrls.Add(url);
                }
                Raise("OnRtmpStreamingStateChanged", channelId, url, RTMP_STREAM_PUBLISH_STATE_CONNECTING, 0);
                Raise("OnRtmpStreamingStateChanged", channelId, url, RTMP_STREAM_PUBLISH_STATE_RUNNING, 0);
            });
        }

        /// <summary>
        /// Stops publishing to url: OnRtmpStreamingStateChanged tells it idle.
        /// </summary>
        public int RemovePublishStreamUrl(string channelId, string url)
        {
            if (Array.IndexOf(PublishUrls, url) < 0)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return InChannel(channelId, () =>
            {
                lock (_lock)
                {
                    _publishUrls.Remove(url);
                }
                Raise("OnRtmpStreamingStateChanged", channelId, url, RTMP_STREAM_PUBLISH_STATE_IDLE, 0);
            });
        }

        public int SetupLocalVideo(KwaiVideoCanvas canvas)
        {
            if (canvas == null)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return Call(() => LocalCanvas = canvas);
        }

        /// <summary>
        /// Leaves the channel table: the others see the user go offline.
        /// </summary>
        private void Leave()
        {
            _ticker.Stop();
            ChannelTable.Kwai.Leave(ChannelId, _me);
            SharedDisplay = null;
            SharedWindow = null;
            Transcoding = null;
            lock (_lock)
            {
                // What was set for the channel and its users goes with it.
                _publishUrls.Clear();
                _peers.Clear();
                _mutedAudio.Clear();
                _mutedVideo.Clear();
            }
            AllRemoteAudioMuted = false;
            AllRemoteVideoMuted = false;
            _me = null;
            ChannelId = null;
        }

        private void PeerJoined(Member peer)
        {
            lock (_lock)
            {
                _peers[peer.Uid] = peer;
            }
            Raise("OnUserJoined", ChannelId, peer.Uid);
            if (peer.AudioMuted)
            {
                PeerAudioChanged(peer);
            }
            if (peer.VideoMuted)
            {
                PeerVideoChanged(peer);
            }
            if (peer.Engine.Sharing)
            {
                Raise("OnRemoteScreenCaptureStarted", ChannelId, peer.Uid);
            }
        }

        private void PeerLeft(Member peer)
        {
            lock (_lock)
            {
                _peers.Remove(peer.Uid);
            }
            Raise("OnUserOffline", ChannelId, peer.Uid);
        }

        private void PeerAudioChanged(Member peer)
        {
            Raise(peer.AudioMuted ? "OnRemoteMicMute" : "OnRemoteMicUnmute", ChannelId, peer.Uid);
        }

        private void PeerVideoChanged(Member peer)
        {
            Raise(peer.VideoMuted ? "OnRemoteVideoMute" : "OnRemoteVideoUnmute", ChannelId, peer.Uid);
        }

        /// <summary>
        /// Tells the others in the channel when what the local user sends has changed.
        /// </summary>
        private void MediaChanged()
        {
            Member me = _me;
            if (me == null)
            {
                return;
            }
            if (me.AudioMuted == SendsAudio)
            {
                me.AudioMuted = !SendsAudio;
                ChannelTable.Kwai.AudioChanged(me.Channel, me);
            }
            if (me.VideoMuted == SendsVideo)
            {
                me.VideoMuted = !SendsVideo;
                ChannelTable.Kwai.VideoChanged(me.Channel, me);
            }
        }

        /// <summary>
        /// Shares that display or window (neither: stops); the others in the channel see it start or stop.
        /// </summary>
        private void Share(long? display, uint? window, uint[] exclude)
        {
            bool was = Sharing;
            SharedDisplay = display;
            SharedWindow = window;
            ExcludedWindows = exclude;
            if (was != Sharing)
            {
                foreach (Member peer in ChannelTable.Kwai.Others(ChannelId, _me))
                {
                    peer.Engine.Raise(Sharing ? "OnRemoteScreenCaptureStarted" : "OnRemoteScreenCaptureStopped", ChannelId, _me.Uid);
                }
            }
        }

        /// <summary>
        /// Answers sources through OnGetScreenCaptureInfo later, with thumbnails of what they show.
        /// </summary>
        private int ListSources(KwaiScreenCaptureInfo[] sources)
        {
            KwaiRtcEngineContext context = Context;
            if (context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            context.Post("OnGetScreenCaptureInfo", () =>
            {
                foreach (KwaiScreenCaptureInfo source in sources)
                {
                    Rectangle area = source.Area;
                    try { source.ThumbnailData = DisplayScreens.Thumbnail(area, ThumbnailWidth, Math.Max(1, ThumbnailWidth * area.Height / area.Width)); }
                    catch { }
                }
                return new object[] { true, sources };
            });
            return 0;
        }

        private static uint WindowId(Form form)
        {
            return (uint)form.Handle.ToInt64();
        }

        private void Mark(HashSet<ulong> set, ulong uid, bool on)
        {
            lock (_lock)
            {
                if (on)
                {
                    set.Add(uid);
                }
                else
                {
                    set.Remove(uid);
                }
            }
        }

        private int SetupRemote(Dictionary<ulong, KwaiVideoCanvas> canvases, KwaiVideoCanvas canvas)
        {
            if (canvas == null)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            return Call(() =>
            {
                lock (_lock)
                {
                    canvases[canvas.UserId] = canvas;
                }
            });
        }

        /// <summary>
        /// Sets what set sets when the engine is in that channel.
        /// </summary>
        private int InChannel(string channelId, Action set)
        {
            if (_me == null || channelId != ChannelId)
            {
                return -ERR_NOT_READY;
            }
            set();
            return 0;
        }

        /// <summary>
        /// The periodic callbacks, from the state: what each user sends and receives, the process's CPU and memory.
        /// </summary>
        private void Tick()
        {
            string channel = ChannelId;
            if (channel == null)
            {
                return;
            }
            Member[] peers;
            lock (_lock)
            {
                peers = new List<Member>(_peers.Values).ToArray();
            }
            uint txAudio = SendsAudio ? AudioKBitrate : 0, txVideo = SendsVideo ? VideoKBitrate : 0, rxAudio = 0, rxVideo = 0;
            var speakers = new List<ulong>();
            if (SendsAudio)
            {
                speakers.Add(0);
            }
            foreach (Member peer in peers)
            {
                bool audio = !peer.AudioMuted && !AllRemoteAudioMuted && !RemoteAudioMuted(peer.Uid);
                bool video = !peer.VideoMuted && !AllRemoteVideoMuted && !RemoteVideoMuted(peer.Uid);
                KwaiVideoCanvas canvas = RemoteCanvas(peer.Uid);
                rxAudio += audio ? AudioKBitrate : 0;
                rxVideo += video ? VideoKBitrate : 0;
                if (audio)
                {
                    speakers.Add(peer.Uid);
                }
                Raise("OnRemoteAudioStats", channel, new KwaiRemoteAudioStats
                {
                    UserId = peer.Uid, NumChannels = 1, ReceivedSampleRate = audio ? AudioSampleRate : 0, ReceivedBitrate = audio ? AudioKBitrate : 0
                });
                Raise("OnRemoteVideoStats", channel, new KwaiRemoteVideoStats
                {
                    UserId = peer.Uid, Width = video ? VideoWidth : 0, Height = video ? VideoHeight : 0, ReceivedBitrate = video ? VideoKBitrate : 0,
                    DecodedFrameRate = video ? VideoFrameRate : 0,
                    RendererOutputFrameRate = video && canvas != null && canvas.View.GetValueOrDefault() != IntPtr.Zero ? VideoFrameRate : 0
                });
            }
            Raise("OnLocalAudioStats", channel, new KwaiLocalAudioStats { NumChannels = 1, SentSampleRate = SendsAudio ? AudioSampleRate : 0, SentBitrate = txAudio });
            Raise("OnLocalVideoStats", channel, new KwaiLocalVideoStats
            {
                EncodedBitrate = txVideo, SentBitrate = txVideo, CaptureFrameRate = LocalVideoEnabled ? VideoFrameRate : 0, EncodedFrameRate = SendsVideo ? VideoFrameRate : 0,
                EncodedFrameWidth = SendsVideo ? VideoWidth : 0, EncodedFrameHeight = SendsVideo ? VideoHeight : 0
            });
            Process process = Process.GetCurrentProcess();
            // The stand-in sees only its own process: the total is what the process uses.
            uint cpuUsage = _cpu.Read();
            Raise("OnRtcStats", channel, new KwaiRtcStats
            {
                TxAudioKBitrate = txAudio, TxVideoKBitrate = txVideo, RxAudioKBitrate = rxAudio, RxVideoKBitrate = rxVideo,
                CPUAppUsage = cpuUsage, CPUTotalUsage = cpuUsage, MemoryAppUsageKBytes = (uint)(process.WorkingSet64 / 1024)
            });
            Raise("OnNetworkQuality", channel, new KwaiNetworkStats
            {
                UplinkBandWidth = (int)(txAudio + txVideo), DownlinkBandWidth = (int)(rxAudio + rxVideo), UplinkIsGood = true, DownlinkIsGood = true, HasConnected = true
            });
            RaiseMicrophoneInfo(LocalAudioMuted);
            Raise("OnActiveSpeakersChanged", channel, speakers.Count > 0 ? speakers.ToArray() : null);
        }

        /// <summary>
        /// Fires OnMicrophoneInfo: the microphone's volume and what it hears (the virtual one hears its volume),
        /// none where the stream is muted; null with the audio module off.
        /// </summary>
        internal void RaiseMicrophoneInfo(bool streamMuted)
        {
            KwaiMicrophoneInfo info = null;
            if (AudioEnabled)
            {
                int volume = AudioDeviceManager.MicrophoneVolume;
                int energy = streamMuted ? 0 : volume;
                info = new KwaiMicrophoneInfo { Mute = streamMuted, CurrentVolume = volume, SuggestedVolume = volume, Energy = energy, Vad = energy > 0 ? 1 : 0 };
            }
            Raise("OnMicrophoneInfo", ChannelId, info);
        }

        /// <summary>
        /// Fires a callback through the context, while there is one.
        /// </summary>
        private void Raise(string name, params object[] args)
        {
            KwaiRtcEngineContext context = Context;
            if (context != null)
            {
                context.Raise(name, args);
            }
        }

        /// <summary>
        /// Sets what set sets, once initialised.
        /// </summary>
        private int Call(Action set)
        {
            if (Context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            set();
            MediaChanged();
            return 0;
        }

        /// <summary>
        /// The engine's user in the channel table.
        /// </summary>
        private sealed class Member : ChannelMember
        {
            internal Member(KwaiRtcEngine engine, ulong uid, string channel)
            {
                Engine = engine;
                Channel = channel;
                Uid = uid;
                UserId = uid.ToString();
            }

            internal KwaiRtcEngine Engine { get; private set; }
            internal ulong Uid { get; private set; }
            internal string Channel { get; private set; }

            internal override void PeerJoined(ChannelMember peer) { Engine.PeerJoined((Member)peer); }
            internal override void PeerLeft(ChannelMember peer) { Engine.PeerLeft((Member)peer); }
            internal override void PeerAudioChanged(ChannelMember peer) { Engine.PeerAudioChanged((Member)peer); }
            internal override void PeerVideoChanged(ChannelMember peer) { Engine.PeerVideoChanged((Member)peer); }
        }
    }
}
