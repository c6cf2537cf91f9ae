/*
 * Wraps an RTC engine type that is found at run time by name and reached only through reflection.
 * The constructor creates the underlying engine through a static factory and stores it in the
 * inherited _instance and CurReflectedType fields. Every k-prefixed method forwards to the engine
 * method of the same name and returns its int status. The RainRtcEngine overrides turn that status
 * into a bool, where 0 means success. They also keep the session state: parameters from
 * SetParamsBeforeInit, then the app id after Initialize, then the channel id after JoinChannel.
 */
namespace Rain.Live.Kwai
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// _instance, CurReflectedType and _isJoinedChannel are not declared here and come from
    /// RainRtcEngine; _instance being null is the disposed state that every forwarding method
    /// checks.
    /// </summary>
    public class RainKwaiRtcEngine : RainRtcEngine
    {
        #region Declaration
        /// <summary>
        /// Full type name passed to RainLiveUtils.GetReflectedType whenever ReflectedType is read.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiRtcEngine";
        private RainKwaiAudioDeviceManager _audioDeviceManager;
        internal bool _TestingMic;
        internal bool _TestingSpeaker;
        private RainKwaiVideoDeviceManager _videoDeviceManager;
        private RainKwaiRtcEngineContext _rtcEngineContext;
        /// <summary>
        /// Set only after Initialize(string) succeeds; JoinChannel passes it as the engine's appId,
        /// so joining before that passes null.
        /// </summary>
        private string _initialisedAppId;
        private string _appName;
        private string _appVersion;
        /// <summary>
        /// Holds the numeric user id parsed in SetParamsBeforeInit and stays 0 until then; it feeds
        /// both the engine context and the local video canvas.
        /// </summary>
        private ulong _userId;
        /// <summary>
        /// Set by a successful JoinChannel and cleared by a successful LeaveChannel; every
        /// channel-scoped override passes it through, so outside a channel those calls receive
        /// null.
        /// </summary>
        private string _channelId;
        /// <summary>
        /// One canvas per remote uid, reused by later SetupRemoteVideo calls for the same user so
        /// only its view handle changes.
        /// </summary>
        private Dictionary<ulong, RainKwaiVideoCanvas> _remoteVideoCanvas = new Dictionary<ulong, RainKwaiVideoCanvas>();
        internal RainKwaiVideoCanvas _LocalVideoCanvas;
        private RainKwaiLiveTranscoding _liveTranscoding;
        /// <summary>
        /// Remembers the URL last added by StartPublishing so StopPublishing knows which one to
        /// remove; null or empty means nothing is being published.
        /// </summary>
        private string _publishingUrl;
        #endregion

        #region Public Property
        /// <summary>
        /// Resolved anew on each read rather than cached, and null when the type cannot be found,
        /// which the constructor treats as unsupported.
        /// </summary>
        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Tears down in order: detach the context from this engine and clear its events, dispose
        /// the cached device managers, then dispose the reflected engine and null _instance so
        /// later calls throw ObjectDisposedException.
        /// </summary>
        public override void Dispose()
        {
            // Any exception ends the sequence silently, so the steps after the one that threw are
            // skipped and Dispose itself does not throw.
            try
            {
                if (_rtcEngineContext != null)
                {
                    // The context's back-reference set in Initialize is cleared before its events,
                    // so the context no longer points at this engine once it is dropped.
                    _rtcEngineContext.Engine = null;
                    _rtcEngineContext.ClearEvents();
                    _rtcEngineContext = null;
                }
                if (_audioDeviceManager != null)
                {
                    _audioDeviceManager.Dispose();
                    _audioDeviceManager = null;
                }
                if (_videoDeviceManager != null)
                {
                    _videoDeviceManager.Dispose();
                    _videoDeviceManager = null;
                }
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        #region Kwai Method
        /// <summary>
        /// Fails fast with NotSupportedException when the assembly or the type is unavailable, so
        /// an instance is only ever built around a live engine object.
        /// </summary>
        public RainKwaiRtcEngine()
            : base()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            { throw new NotSupportedException("Kwai is not supported."); }
            // Invokes the public static parameterless CreateKwaiRtcEngine on the reflected type;
            // its return value becomes the target of every later InvokeMember call.
            _instance = ReflectedType.InvokeMember("CreateKwaiRtcEngine",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public,
                null, null, null);
            CurReflectedType = ReflectedType;
        }
        /// <summary>
        /// Created lazily from the engine's AudioDeviceManager property and then cached; if the
        /// property yields null, null is returned and the lookup is retried on the next call.
        /// </summary>
        public RainKwaiAudioDeviceManager GetAudioDeviceManager()
        {
            // The same disposed check opens each forwarding method: once Dispose has nulled
            // _instance, calls throw instead of invoking into a missing object.
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (_audioDeviceManager == null)
            {
                var obj = CurReflectedType.InvokeMember("AudioDeviceManager",
                        BindingFlags.GetProperty, null, _instance, null);
                if (obj != null) _audioDeviceManager = new RainKwaiAudioDeviceManager(this, obj, true);
            }
            return _audioDeviceManager;
        }
        /// <summary>
        /// Same lazy, cached pattern as GetAudioDeviceManager, using the engine's
        /// VideoDeviceManager property.
        /// </summary>
        public RainKwaiVideoDeviceManager GetVideoDeviceManager()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (_videoDeviceManager == null)
            {
                var obj = CurReflectedType.InvokeMember("VideoDeviceManager", BindingFlags.GetProperty, null, _instance, null);
                if (obj != null) _videoDeviceManager = new RainKwaiVideoDeviceManager(this, obj, true);
            }
            return _videoDeviceManager;
        }
        public RainKwaiRtcEngineContext EngineContext { get { return _rtcEngineContext; } }
        /// <summary>
        /// Requires a context that wraps a real instance, links it back to this engine, then passes
        /// only the wrapped instance to the engine's Initialize and returns its status.
        /// </summary>
        public int Initialize(RainKwaiRtcEngineContext rtcEngineContext)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (rtcEngineContext == null || rtcEngineContext.Instance == null)
            { throw new ArgumentNullException("rtcEngineContext", "Argument is null."); }
            _rtcEngineContext = rtcEngineContext;
            // The back-link is made before the engine call, so it is in place even when
            // initialization fails; Dispose is what clears it.
            _rtcEngineContext.Engine = this;
            return (int)CurReflectedType.InvokeMember("Initialize",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { _rtcEngineContext.Instance });
        }
        /// <summary>
        /// Arguments go to JoinChannel in exactly this order and are boxed, so their types must
        /// match the engine's parameters for reflection to bind.
        /// </summary>
        public int kJoinChannel(string token, string appId, ulong uid, string channelId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            // The cast unboxes the returned object, so the reflected method must return an int or
            // an InvalidCastException is thrown.
            return (int)CurReflectedType.InvokeMember("JoinChannel",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { token, appId, uid, channelId });
        }
        public int kLeaveChannel()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("LeaveChannel",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { });
        }
        public int kEnableVideo(bool enable)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("EnableVideo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { enable });
        }
        public int kEnableAudio(bool enable)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("EnableAudio",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { enable });
        }
        public int kEnableLocalVideo(bool enable)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("EnableLocalVideo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { enable });
        }
        public int kMuteLocalVideoStream(string channelId, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteLocalVideoStream",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, mute });
        }
        public int kMuteRemoteVideoStream(string channelId, ulong uid, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteRemoteVideoStream",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, uid, mute });
        }
        /// <summary>
        /// The uid array is handed over as-is; an empty or null array goes to the engine unchecked.
        /// </summary>
        public int kMuteRemoteVideoStreams(string channelId, ulong[] uids, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteRemoteVideoStreams",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, uids, mute });
        }
        public int kMuteAllRemoteVideoStreams(string channelId, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteAllRemoteVideoStreams",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, mute });
        }
        public int kEnableLocalAudio(bool enable)
        {
            return 0;
        }
        public int kMuteLocalAudioStream(bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteLocalAudioStream",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { mute });
        }
        public int kMuteRemoteAudioStream(string channelId, ulong uid, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteRemoteAudioStream",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, uid, mute });
        }
        public int kMuteAllRemoteAudioStreams(string channelId, bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("MuteAllRemoteAudioStreams",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, mute });
        }
        public int kSubscribeRemoteVideoStreamByDefault(bool enable)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SubscribeRemoteVideoStreamByDefault",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { enable });
        }
        /// <summary>
        /// Throws ArgumentNullException when the canvas or its wrapped instance is null; only the
        /// wrapped instance reaches the engine.
        /// </summary>
        public int kSetupLocalVideo(RainKwaiVideoCanvas canvas)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (canvas == null || canvas.Instance == null)
            { throw new ArgumentNullException("canvas", "Argument is null."); }
            return (int)CurReflectedType.InvokeMember("SetupLocalVideo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { canvas.Instance });
        }
        public int kSetupRemoteVideo(RainKwaiVideoCanvas canvas)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (canvas == null || canvas.Instance == null)
            { throw new ArgumentNullException("canvas", "Argument is null."); }
            return (int)CurReflectedType.InvokeMember("SetupRemoteVideo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { canvas.Instance });
        }
        public int kSetupRemoteScreenCapture(RainKwaiVideoCanvas canvas)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (canvas == null || canvas.Instance == null)
            { throw new ArgumentNullException("canvas", "Argument is null."); }
            return (int)CurReflectedType.InvokeMember("SetupRemoteScreenCapture",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { canvas.Instance });
        }
        /// <summary>
        /// Only the int status comes back through this call; no window list is returned here.
        /// </summary>
        public int kGetScreenWindowsInfo()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("GetScreenWindowsInfo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { });
        }
        public int kGetScreenDisplaysInfo()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("GetScreenDisplaysInfo",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { });
        }
        /// <summary>
        /// excludeWindowIds may be null, which is what StartScreenCapture passes when capturing a
        /// display.
        /// </summary>
        public int kStartScreenCaptureByDisplay(string channelId, long displayId, uint[] excludeWindowIds)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartScreenCaptureByDisplay",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, displayId, excludeWindowIds });
        }
        public int kStartScreenCaptureByWindow(string channelId, uint windowId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartScreenCaptureByWindow",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, windowId });
        }
        public int kStopScreenCapture(string channelId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopScreenCapture",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId });
        }
        public int kAddPublishStreamUrl(string channelId, string url)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("AddPublishStreamUrl",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, url });
        }
        public int kRemovePublishStreamUrl(string channelId, string url)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("RemovePublishStreamUrl",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, url });
        }
        /// <summary>
        /// Like the canvas methods, this rejects a wrapper without an instance and forwards only
        /// the wrapped object.
        /// </summary>
        public int kSetLiveTranscoding(string channelId, RainKwaiLiveTranscoding transcoding)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            if (transcoding == null || transcoding.Instance == null)
            { throw new ArgumentNullException("transcoding", "Argument is null."); }
            return (int)CurReflectedType.InvokeMember("SetLiveTranscoding",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId, transcoding.Instance });
        }
        public int kStopLiveTranscoding(string channelId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngine", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopLiveTranscoding",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { channelId });
        }
        #endregion

        #region Method
        /// <summary>
        /// Exposes the lazily created Kwai manager through the base type, so it can be null if the
        /// engine has no manager.
        /// </summary>
        public override RainVideoDeviceManager VideoDeviceManager
        {
            get { return GetVideoDeviceManager(); }
        }

        public override RainAudioDeviceManager AudioDeviceManager
        {
            get { return GetAudioDeviceManager(); }
        }

        /// <summary>
        /// Stores the values the context is built from in Initialize(string), so it must run first.
        /// Fields change only when userId parses as an unsigned 64-bit number: "1001" stores 1001
        /// and returns true, while "abc" or "-5" returns false and leaves all three fields
        /// unchanged.
        /// </summary>
        public bool SetParamsBeforeInit(string appName, string appVersion, string userId)
        {
            var result = false;
            ulong uid;
            if (ulong.TryParse(userId, out uid))
            {
                this._userId = uid;
                this._appName = appName;
                this._appVersion = appVersion;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// appId is not sent to the engine here; it is kept for JoinChannel.
        /// </summary>
        public override bool Initialize(string appId)
        {
            if (_rtcEngineContext == null || _rtcEngineContext.Instance == null)
            {
                // A context is built from the stored name, version and uid only when none exists
                // or it lacks an instance, so a context already supplied through
                // Initialize(context) is reused.
                _rtcEngineContext = new RainKwaiRtcEngineContext(_appName, _appVersion, _userId);
            }
            // Success means the engine's Initialize returned 0; only then are the app id and the
            // default media state applied.
            var result = Initialize(_rtcEngineContext) == 0;
            if (result)
            {
                _initialisedAppId = appId;
                // Defaults after initialization: audio and video enabled, local video capture off,
                // local audio unmuted; their individual results are ignored.
                kEnableAudio(true);
                kEnableVideo(true);
                kEnableLocalAudio(true);
                kEnableLocalVideo(false);
                kMuteLocalAudioStream(false);
            }
            return result;
        }

        /// <summary>
        /// Fails without calling the engine when userId is not numeric. On a 0 result it records
        /// the channel and the joined flag that LeaveChannel and the channel-scoped calls rely on.
        /// </summary>
        public override bool JoinChannel(string token, string channelId, string userId, string privateMapKey)
        {
            var result = false;
            ulong uid;
            if (ulong.TryParse(userId, out uid))
            {
                result = kJoinChannel(token, _initialisedAppId, uid, channelId) == 0;
                if (result)
                {
                    this._channelId = channelId;
                    this._isJoinedChannel = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true without calling the engine when not joined. After a failed leave the
        /// channel id and flag are kept, so the call can be retried.
        /// </summary>
        public override bool LeaveChannel()
        {
            var result = true;
            if (this._isJoinedChannel)
            {
                result = kLeaveChannel() == 0;
                if (result)
                {
                    this._channelId = null;
                    this._isJoinedChannel = false;
                }
            }
            return result;
        }

        public override bool IsJoined()
        {
            return _isJoinedChannel;
        }

        /// <summary>
        /// Parses the remote user id, makes or reuses that user's canvas, points it at the given
        /// window handle and registers it. For example "42" creates the canvas for uid 42 on the
        /// first call, and a later call with a new handle reuses that canvas.
        /// </summary>
        public override bool SetupRemoteVideo(string userId, IntPtr handle)
        {
            var result = false;
            ulong remoteUid;
            if (ulong.TryParse(userId, out remoteUid))
            {
                // A missing key and a null entry are treated alike, so a null stored value is
                // replaced.
                if (!_remoteVideoCanvas.ContainsKey(remoteUid) || _remoteVideoCanvas[remoteUid] == null)
                {
                    // The canvas is created with the channel id current at this moment and a null
                    // initial view that the next line fills in.
                    _remoteVideoCanvas[remoteUid] = new RainKwaiVideoCanvas(null, RenderScaleMode.FitWithLetterBoxing, false, _channelId, remoteUid);
                }
                _remoteVideoCanvas[remoteUid].View = handle;
                result = kSetupRemoteVideo(_remoteVideoCanvas[remoteUid]) == 0;
            }
            return result;
        }

        /// <summary>
        /// The local canvas is created once with the stored user id and then kept; each call only
        /// swaps its view handle before registering it again.
        /// </summary>
        public override bool SetupLocalVideo(IntPtr handle)
        {
            if (_LocalVideoCanvas == null)
            {
                _LocalVideoCanvas = new RainKwaiVideoCanvas(null, RenderScaleMode.FitWithLetterBoxing, false, _channelId, _userId);
            }
            _LocalVideoCanvas.View = handle;
            return kSetupLocalVideo(_LocalVideoCanvas) == 0;
        }

        public override bool StartPreview()
        {
            return true;
        }

        public override bool StopPreview()
        {
            return true;
        }

        public override bool EnableLocalAudio(bool enable)
        {
            return kEnableLocalAudio(enable) == 0;
        }

        public override bool EnableLocalVideo(bool enable)
        {
            return kEnableLocalVideo(enable) == 0;
        }

        public override bool MuteLocalAudio(bool mute)
        {
            return kMuteLocalAudioStream(mute) == 0;
        }

        /// <summary>
        /// Passes the stored channel id, which is null outside a channel.
        /// </summary>
        public override bool MuteLocalVideo(bool mute)
        {
            return kMuteLocalVideoStream(_channelId, mute) == 0;
        }

        /// <summary>
        /// A non-numeric userId returns false without calling the engine; otherwise the mute
        /// applies within the stored channel.
        /// </summary>
        public override bool MuteRemoteAudio(string userId, bool mute)
        {
            var result = false;
            ulong remoteUid;
            if (ulong.TryParse(userId, out remoteUid))
            {
                result = kMuteRemoteAudioStream(_channelId, remoteUid, mute) == 0;
            }
            return result;
        }

        public override bool MuteRemoteVideo(string userId, bool mute)
        {
            var result = false;
            ulong remoteUid;
            if (ulong.TryParse(userId, out remoteUid))
            {
                result = kMuteRemoteVideoStream(_channelId, remoteUid, mute) == 0;
            }
            return result;
        }

        /// <summary>
        /// Both all-remote mute overrides are scoped to the stored channel and report success only
        /// on a 0 status.
        /// </summary>
        public override bool MuteAllRemoteAudio(bool mute)
        {
            return kMuteAllRemoteAudioStreams(_channelId, mute) == 0;
        }

        public override bool MuteAllRemoteVideo(bool mute)
        {
            return kMuteAllRemoteVideoStreams(_channelId, mute) == 0;
        }

        /// <summary>
        /// Throws on a null source. Given a render handle, it first sets that window up as the
        /// local view; regionRect and sysAudioLoopback are not forwarded.
        /// </summary>
        public override bool StartScreenCapture(IntPtr rendHwnd, RainRtcScreenCaptureSourceInfo source, RainRectangle regionRect, bool sysAudioLoopback)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source", "Argument is null");
            }
            if (rendHwnd != IntPtr.Zero)
            {
                SetupLocalVideo(rendHwnd);
            }

            // Any current capture is stopped before starting a new one; the stop status is kept as
            // the result only when the source type matches neither case below.
            var result = kStopScreenCapture(_channelId);
            switch (source.Type)
            {
                case RainRtcScreenCaptureSourceInfo._TypeSource.Window:
                    {
                        // A window source passes its id cast to uint, and a screen source passes
                        // it cast to long with no excluded windows.
                        result = kStartScreenCaptureByWindow(_channelId, (uint)source.SourceId);
                        break;
                    }
                case RainRtcScreenCaptureSourceInfo._TypeSource.Screen:
                    {
                        result = kStartScreenCaptureByDisplay(_channelId, (long)source.SourceId, null);
                        break;
                    }
                // For any other source type nothing is started, and the method returns true
                // exactly when the preceding stop returned 0.
                default:
                    break;
            }
            return result == 0;
        }

        public override bool StopScreenCapture()
        {
            return kStopScreenCapture(_channelId) == 0;
        }

        /// <summary>
        /// Only a RainKwaiLiveTranscoding is accepted; any other RainRtcTranscoding returns false
        /// and neither the engine nor the stored config is touched.
        /// </summary>
        public override bool SetLiveTranscodingConfig(RainRtcTranscoding transcoding)
        {
            var result = false;
            if (transcoding is RainKwaiLiveTranscoding)
            {
                _liveTranscoding = transcoding as RainKwaiLiveTranscoding;
                result = true;
            }
            var ret = false;
            if (result)
            {
                // The config is kept in _liveTranscoding before the engine call, so it stays
                // stored even when the engine returns a failure.
                ret = kSetLiveTranscoding(_channelId, _liveTranscoding) == 0;
            }
            return ret;
        }

        /// <summary>
        /// A URL already being published is removed first, and the result of that removal is
        /// ignored; the new URL is remembered only when the engine returns 0.
        /// </summary>
        public override bool StartPublishing(string url)
        {
            if (!string.IsNullOrEmpty(_publishingUrl))
                StopPublishing();
            var result = kAddPublishStreamUrl(_channelId, url) == 0;
            if (result)
            {
                _publishingUrl = url;
            }
            return result;
        }

        /// <summary>
        /// Returns true when nothing is published. The URL is cleared only after the engine
        /// confirms removal, so a failed stop can be retried.
        /// </summary>
        public override bool StopPublishing()
        {
            var result = true;
            if (!string.IsNullOrEmpty(_publishingUrl))
            {
                result = kRemovePublishStreamUrl(_channelId, _publishingUrl) == 0;
                if (result)
                {
                    _publishingUrl = null;
                }
            }
            return result;
        }
        #endregion
    }
}
