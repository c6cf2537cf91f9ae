using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Wraps the engine type named by CLASSNAME through reflection. Every call goes through
    /// InvokeMember on CurReflectedType with _instance as the target, and a null _instance means
    /// the engine is disposed.
    /// </summary>
    public class RainAgoraRtcEngine : RainRtcEngine
    {
        private const string CLASSNAME = "Rain.Agora.AgoraRtcEngine";
        private RainAgoraAudioDeviceManager _audioDeviceManager;
        /// <summary>
        /// Remote canvases keyed by the remote user's uid, filled by SetupRemoteVideo(string,
        /// IntPtr).
        /// </summary>
        private Dictionary<uint, RainAgoraVideoCanvas> _remoteVideoCanvas = new Dictionary<uint, RainAgoraVideoCanvas>();
        internal bool _TestingMic;
        internal bool _TestingSpeaker;
        private RainAgoraVideoDeviceManager _videoDeviceManager;
        private RainAgoraRtcEngineContext _rtcEngineContext;
        /// <summary>
        /// Created on first use by SetupLocalVideo(IntPtr) and reused afterwards, with only its
        /// View changing.
        /// </summary>
        internal RainAgoraVideoCanvas _LocalVideoCanvas;
        /// <summary>
        /// Created once by StartScreenCapture and shared by all later captures.
        /// </summary>
        private RainAgoraScreenCaptureParameters _screenCaptureParams;
        private RainAgoraLiveTranscoding _liveTranscoding;
        /// <summary>
        /// The one URL currently published through StartPublishing. Null or empty means nothing is
        /// tracked.
        /// </summary>
        private string _publishingUrl;

        /// <summary>
        /// Resolved through RainLiveUtils on each access. The constructor treats null as the engine
        /// being unavailable.
        /// </summary>
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        
        #region Public Methods
        /// <summary>
        /// Creates an RtcEngine object.
        /// </summary>
        public RainAgoraRtcEngine()
        {
            // Construction fails with NotSupportedException when the assembly or the type cannot
            // be resolved.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) 
                throw new NotSupportedException("Agora is not supported.");

            // The engine object comes from the static CreateAgoraRtcEngine, called with no
            // arguments.
            _instance = ReflectedType.InvokeMember("CreateAgoraRtcEngine", 
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
            // All instance calls dispatch on this type, so it is set only after _instance exists.
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Releases all RtcEngine resources.
        /// Call this method to release all the resources that the RtcEngine uses.
        /// Once the app no longer uses the RtcEngine object, call this method to destroy the RtcEngine object.
        /// After the RtcEngine object is destroyed, the app cannot use any call back and method in the SDK. If you want to use the real- time communication functions again, you must call the createAgoraRtcEngine method to create a new RtcEngine object.
        /// </summary>
        public override void Dispose()
        {
            // Every exception is swallowed, so Dispose never throws. A step that throws skips the
            // steps after it and leaves their fields as they were. Order: detach the context,
            // release both device managers, then dispose the native engine last.
            try
            {
                if (_rtcEngineContext != null)
                {
                    // The back-reference is cleared before events are cleared, so the context no
                    // longer points at an engine that is about to go away.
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

                // Nulling _instance is what marks the object as disposed. After this, every method
                // that checks _instance throws ObjectDisposedException, and a second Dispose does
                // nothing.
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose",
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                        null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Gets the audio device manager.
        /// </summary>
        /// <returns>Returns the audio device manager object.</returns>
        public RainAgoraAudioDeviceManager GetAudioDeviceManager()
        {
            // Created lazily on first request and cached. If the engine returns null, null is
            // returned and the lookup is retried on the next call.
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            if (_audioDeviceManager == null)
            {
                var result = CurReflectedType.InvokeMember("AudioDeviceManager",
                    BindingFlags.GetProperty, null, _instance, null);
                if (result != null)
                    _audioDeviceManager = new RainAgoraAudioDeviceManager(this, result, true);
            }

            return _audioDeviceManager;
        }

        /// <summary>
        /// Gets the video device manager.
        /// </summary>
        /// <returns>Returns the video device manager object.</returns>
        public RainAgoraVideoDeviceManager GetVideoDeviceManager()
        {
            // Same lazy caching as the audio device manager: created once, and a null from the
            // engine is retried on the next call.
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            if (_videoDeviceManager == null)
            {
                var result = CurReflectedType.InvokeMember("VideoDeviceManager",
                    BindingFlags.GetProperty, null, _instance, null);
                if (result != null)
                    _videoDeviceManager = new RainAgoraVideoDeviceManager(this, result, true);
            }

            return _videoDeviceManager;
        }

        /// <summary>
        /// Gets the context the engine was initialized with.
        /// </summary>
        public RainAgoraRtcEngineContext EngineContext { get { return _rtcEngineContext; } }


        /// <summary>
        /// Initializes the RtcEngine object.
        /// </summary>
        /// <param name="rtcEngineContext">The context of the RtcEngine object. (See RainAgoraRtcEngineContext)</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int Initialize(RainAgoraRtcEngineContext rtcEngineContext)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            // Both the wrapper and its Instance are required, because only Instance is handed to
            // the engine.
            if (rtcEngineContext == null || rtcEngineContext.Instance == null)
                throw new ArgumentNullException("rtcEngineContext", "Argument is null.");

            // The context is stored and linked back to this engine before the native call. If
            // Initialize then returns non-zero, the link stays in place, and Dispose is what
            // clears it.
            _rtcEngineContext = rtcEngineContext;
            _rtcEngineContext.Engine = this;
            // The (int) cast unboxes the reflected result. The target member must return int, or
            // the cast throws InvalidCastException.
            return (int)CurReflectedType.InvokeMember("Initialize",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { rtcEngineContext.Instance });
        }

        /// <summary>
        /// Allows an app user to join a channel.
        /// You can call the joinChannel method multiple times to join more than one channel,
        /// or leave a channel using the leaveChannel method and join a new one.
        /// </summary>
        /// <param name="token">Token: The token generated in your server. Refer to the related instruction.
        /// If your project has not enabled the encryption feature, set this parameter as NULL or an empty string.</param>
        /// <param name="channelId">Channel ID: The string that contains the channel name. 
        /// The string length must be 63 bytes or less (missing bytes = "Invalid Channel ID").
        /// The following 89 characters are supported:
        /// a-z A-Z 0-9 space ! # $ % & ( ) + - : ; < = > ? @ [ ] ^ _ { } | ~ ,</param>
        /// <param name="info">Optional, pass-through information. The maximum length of this parameter is 2048 bytes.</param>
        /// <param name="uid">User ID: A 32-bit unsigned integer with a value range from 1 to (232-1). optionalUid must be unique.
        /// If a user leaves the channel and rejoins the channel with the same user ID,
        /// the user may see their previous video during the previous call.</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int JoinChannel(string token, string channelId, string info, uint uid)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            return (int)CurReflectedType.InvokeMember("JoinChannel",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { token, channelId, info, uid });
        }

        /// <summary>
        /// Allows an app user to switch to another channel.
        /// </summary>
        /// <param name="token">Token: The token generated in your server. Refer to the related instruction.
        /// If your project has not enabled the encryption feature, set this parameter as NULL or an empty string.</param>
        /// <param name="channelId">Channel ID: The string that contains the channel name. 
        /// The string length must be 63 bytes or less (missing bytes = "Invalid Channel ID"). 
        /// The following 89 characters are supported: 
        /// a-z A-Z 0-9 space ! # $ % & ( ) + - : ; < = > ? @ [ ] ^ _ { } | ~ ,</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int SwitchChannel(string token, string channelId)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            return (int)CurReflectedType.InvokeMember("SwitchChannel",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { token, channelId });
        }

        /// <summary>
        /// Allows an app user to leave the channel they are using, such as hanging up or exiting the call.
        /// </summary>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int iLeaveChannel()
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            return (int)CurReflectedType.InvokeMember("LeaveChannel",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { });
        }

        /// <summary>
        /// Gets whether an user is joined a specific channel.
        /// </summary>
        /// <returns>true if a call ID is present, otherwise false.</returns>
        public bool JoinedChannel()
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            // A null or empty call ID counts as not joined. Any other value counts as joined.
            string callId = (string)CurReflectedType.InvokeMember("GetCallId",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { });

            return !string.IsNullOrEmpty(callId);
        }

        /// <summary>
        /// Renews the token.
        /// </summary>
        /// <param name="token">Pass in the new token.</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int RenewToken(string token)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            return (int)CurReflectedType.InvokeMember("RenewToken",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { token });
        }

        /// <summary>
        /// Sets the channel profile (See ChannelProfileType).
        /// </summary>
        /// <param name="profile">Channel profile, see ChannelProfileType.</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int SetChannelProfile(ChannelProfileType profile)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("SetChannelProfile",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { (int)profile });
        }

        /// <summary>
        /// Sets the user role.
        /// </summary>
        /// <param name="role">User role, see ClientRoleType.</param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int SetClientRole(ClientRoleType role)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("SetClientRole",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { (int)role });
        }

        /// <summary>
        /// Enables or disables the audio volume indication.
        /// </summary>
        /// <param name="interval">Time interval (ms) for the SDK to trigger the OnAudioVolumeIndication callback:
        /// =0: (Recommended) Disables the local voice volume indicator.
        /// &lt;0: Disables the callback.
        /// >0: Time in ms for the callback, no less than 10.
        /// </param>
        /// <param name="smooth">Sensitivity of the volume indicator. Minimum value is 3. The larger the value, the more sensitive the indicator.</param>
        /// <param name="report_vad">(Beta parameter) Sets whether to use voice activity detection of the local user.
        /// true: Use voice activity detection of the local user. 
        /// The SDK returns the vad parameter of the onAudioVolumeIndication callback, 
        /// which detects whether the local user is talking.
        /// false: (Recommended) Do not use voice activity detection of the local user.
        /// The SDK does not return the vad parameter of the onAudioVolumeIndication callback.
        /// Agora recommends enabling this voice activity detection only if your app requires this parameter.
        /// </param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int EnableAudioVolumeIndication(int interval, int smooth, bool report_vad)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("EnableAudioVolumeIndication",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { interval, smooth, report_vad });
        }

        /// <summary>
        /// Enables the video module.
        /// You can call this method before the joinChannel method or during a call.
        /// If you call this method before the joinChannel method,
        /// the service starts the video mode; if you call this method during a voice call,
        /// the voice mode switches to the video mode.
        /// </summary>
        /// <param name="enable">
        /// true: Enable video.
        /// false: Disable video.
        /// </param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int EnableVideo(bool enable)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("EnableVideo",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { enable });
        }

        /// <summary>
        /// Enables the audio module.
        /// </summary>
        /// <param name="enable">
        /// true: Enable audio.
        /// false: Disable audio.
        /// </param>
        /// <returns>0 for success, other value to indicate an error</returns>
        public int EnableAudio(bool enable)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("EnableAudio",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { enable });
        }

        /// <summary>
        /// Enables or disables local video capture.
        /// 
        /// This method affects the internal engine and can be called after calling the disableVideo method.
        /// This method enables the local video capture and video preview. If you do not call this method,
        /// local video capture and preview are disabled by default.
        /// </summary>
        /// <param name="enable">Whether to enable local video capture or video preview:
        /// true: Enable.
        /// false: Disable. After disabling local video capture or video preview,
        /// the remote users can no longer receive the video stream of this user,
        /// while this user can still receive the video streams of other remote users.
        /// </param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int iEnableLocalVideo(bool enable)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("EnableLocalVideo",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { enable });
        }

        /// <summary>
        /// Enables or disables sending local video stream.
        /// 
        /// This method sets whether or not to send the locally captured video stream,
        /// with no impact to the receiving of remote video streams.
        /// 
        /// If set mute as true, this method does not disable the camera,
        /// so it will not affect the capture of the local video streams.
        /// </summary>
        /// <param name="mute">
        /// true: Stops sending local video stream.
        /// false: Continue to send local video stream.
        /// </param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteLocalVideoStream(bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteLocalVideoStream",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { mute });
        }

        /// <summary>
        /// Stop/restores sending the video stream of a specifies user on the network. 
        /// </summary>
        /// <param name="uid">User ID of the specified (remote) user</param>
        /// <param name="mute">false: Restores sending the stream of the specified remote user.
        /// true: Stops sending the stream of the specified remote user.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteRemoteVideoStream(uint uid, bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteRemoteVideoStream",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { uid, mute });
        }

        /// <summary>
        /// Stop/restores receiving the video streams of all remote users.
        /// </summary>
        /// <param name="mute">
        /// true: Stops receiving the video streams of all remote users;
        /// false: Resumes receiving the video streams of all remote users.
        /// </param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteAllRemoteVideoStreams(bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteAllRemoteVideoStreams",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { mute });
        }

        /// <summary>
        /// Enables or disables the local audio capture/recording.
        /// 
        /// This method affects the internal engine and can be called after calling the disableAudio method.
        /// 
        /// This method enables the local audio capture and recording. If you do not call it before joining a channel,
        /// local audio capture and audio recording are disabled by default.
        /// </summary>
        /// <param name="enable">true: Enable. false: Disable.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int iEnableLocalAudio(bool enable)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("EnableLocalAudio",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { enable });
        }

        /// <summary>
        /// Stop/reStart sending the local audio stream.
        /// This method disables or enables sending the local audio stream,
        /// with no impact to the receiving of remote audio streams.
        /// If set mute as TRUE, this method does not disable the microphone and will not affect the ongoing recording.
        /// </summary>
        /// <param name="mute">
        /// true: Stops sending local audio stream.
        /// false: Continue to send local audio stream.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteLocalAudioStream(bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteLocalAudioStream",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { mute });
        }

        /// <summary>
        /// Stop/restores playing the audio streams from a specifies remote receiver.
        /// </summary>
        /// <param name="uid">User ID of the specified (remote) user.</param>
        /// <param name="mute">Sets whether to play the audio streams from the specified remote receiver:
        /// true: Stop playing the audio streams from the specified remote receiver.
        /// false: Restores playing the audio streams from the specified remote receiver.
        /// </param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteRemoteAudioStream(uint uid, bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteRemoteAudioStream",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { uid, mute });
        }

        /// <summary>
        /// Stop/restores playing all audio streams all the specifies remote users.
        /// </summary>
        /// <param name="mute">
        /// true: Stops playing the audio streams of all remote users.
        /// false: Resumes playing the audio streams of all remote users.
        /// </param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int MuteAllRemoteAudioStreams(bool mute)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("MuteAllRemoteAudioStreams",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { mute });
        }

        /// <summary>
        /// Initializes the local video and sets the local video display mode.
        /// This method initializes the video view of a local stream on the local device.
        /// It affects only the video view that the local user sees, not the published local video stream.
        /// 
        /// Call this method to bind the local video stream to a video view and to set the rendering and mirror modes
        /// of the video view. The binding takes effect when the view is displayed.
        /// 
        /// To unbind the bound video view, set the view parameter to null.
        /// 
        /// Call this method after calling the enableVideo method.
        /// </summary>
        /// <param name="canvas">Local video canvas (See RainAgoraVideoCanvas).</param>
        /// <returns>0: Success; otherwise: Failure.</returns>
        public int SetupLocalVideo(RainAgoraVideoCanvas canvas)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            // The canvas wrapper and its Instance are always required. Clearing the view is done
            // through the canvas's View, not by passing null here.
            if (canvas == null || canvas.Instance == null)
                throw new ArgumentNullException("canvas", "Argument is null.");

            return (int)CurReflectedType.InvokeMember("SetupLocalVideo",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { canvas.Instance });
        }

        /// <summary>
        /// Initializes the remote video and sets the remote video display mode This method binds the remote user's view to a video stream, and sets the video display mode.
        /// This method binds the remote user's view to a stream and sets the rendering and mirror modes of the remote view.
        /// You can call this method to bind the remote view to a stream and to specify the rendering and mirror modes of the view. 
        /// You must specify the user ID of the remote user in the method call. 
        /// If you do not know the user ID, call this method when you receive the onUserJoined callback.
        /// </summary>
        /// <param name="canvas">Remote video information (See RainAgoraVideoCanvas).</param>
        /// <returns>0: Success; otherwise: Failure.</returns>
        public int SetupRemoteVideo(RainAgoraVideoCanvas canvas)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            // Same requirement as the local canvas: both the wrapper and its Instance must be
            // non-null.
            if (canvas == null || canvas.Instance == null)
                throw new ArgumentNullException("canvas", "Argument is null.");

            return (int)CurReflectedType.InvokeMember("SetupRemoteVideo",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { canvas.Instance });
        }

        /// <summary>
        /// Starts the local video preview before joining a channel.
        /// 
        /// Before calling this method, you must:
        /// 
        /// Call the iSetupLocalVideo method to set up the local preview.
        /// Call the iEnableVideo method to enable video.
        /// 
        /// Audience members in a live streaming channel do not have the permission to enable local preview.
        /// </summary>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int iStartPreview()
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("StartPreview",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] {});
        }

        /// <summary>
        /// Stops the local video preview, and stops video rendering.
        /// 
        /// If you only enable the local preview by calling the startPreview method
        /// (that is, you do not call the joinChannel method to join a channel), after calling this method,
        /// the local video preview stops and you need to call the disableVideo method to 
        /// enable the video feature to enable the local video preview.
        /// 
        /// If you enable the local preview by calling the startPreview method,
        /// and then call the joinChannel method to join a channel,
        /// after calling the stopPreview method, the local preview stops, and video is automatically published.
        /// </summary>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int iStopPreview()
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("StopPreview",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { });
        }

        /// <summary>
        /// Starts sharing the screen area specified by screenRect.
        /// 
        /// You can call this method to select the region of the screen that you want to share with other users.
        /// </summary>
        /// <param name="screenRect">The screen area to share (See RainAgoraRectangle).</param>
        /// <param name="regionRect">(Optional) The region within the screen to share.
        /// If you set it as NULL, the whole screen is captured. (See RainAgoraRectangle).</param>
        /// <param name="captureParams">Screen sharing configuration (See RainAgoraScreenCaptureParameters).</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int StartScreenCaptureByScreenRect(RainAgoraRectangle screenRect, RainAgoraRectangle regionRect, RainAgoraScreenCaptureParameters captureParams)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            if (screenRect == null || screenRect.Instance == null)
                throw new ArgumentNullException("screenRect", "Argument is null.");
            if (captureParams == null || captureParams.Instance == null)
                throw new ArgumentNullException("captureParams", "Argument is null.");

            // A missing region, whether a null wrapper or a null Instance, is passed as null,
            // which per the summary captures the whole screen.
            object reg = null;
            if (regionRect != null && regionRect.Instance != null) reg = regionRect.Instance;

            return (int)CurReflectedType.InvokeMember("StartScreenCaptureByScreenRect",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { screenRect.Instance, reg, captureParams.Instance });
        }

        /// <summary>
        /// Starts taking screenshots or video recording in the window specified by windowId.
        /// 
        /// This method sets the screen sharing area of the specified window.
        /// You can call this method to select the region in a window that you want to share with other users.
        /// </summary>
        /// <param name="windowId">Handle of the window to share.</param>
        /// <param name="regionRect">(Optional) The region within the window to share.
        /// If you set it as NULL, all of the window is captured. (See RainAgoraRectangle).</param>
        /// <param name="captureParams">Screen sharing configuration (See RainAgoraScreenCaptureParameters).</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int StartScreenCaptureByWindowId(IntPtr windowId, RainAgoraRectangle regionRect, RainAgoraScreenCaptureParameters captureParams)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            // A zero window handle is rejected as a null argument before the engine is called.
            if (windowId == IntPtr.Zero) throw new ArgumentNullException("windowId", "Argument is null.");
            if (captureParams == null || captureParams.Instance == null)
                throw new ArgumentNullException("captureParams", "Argument is null.");

            object reg = null;
            // A missing region is passed as null, which per the summary captures the whole window.
            if (regionRect != null && regionRect.Instance != null) reg = regionRect.Instance;

            return (int)CurReflectedType.InvokeMember("StartScreenCaptureByWindowId",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { windowId, reg, captureParams.Instance });
        }

        /// <summary>
        /// Sets the content hint for screen sharing.
        /// 
        /// A content hint suggests the type of the content being shared, so that the SDK applies
        /// different optimization algorithms accordingly.
        /// For example, it sets the smoothness as a priority for a video streaming of movie.
        /// You can call this method either before or during screen sharing.
        /// </summary>
        /// <param name="contentHint">Enumerator of VideoContentHint.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int SetScreenCaptureContentHint(VideoContentHint contentHint)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("SetScreenCaptureContentHint",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { (int)contentHint });
        }

        /// <summary>
        /// Updates the screen capture parameters.
        /// </summary>
        /// <param name="captureParams">Screen sharing configuration (See RainAgoraScreenCaptureParameters).</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int UpdateScreenCaptureParameters(RainAgoraScreenCaptureParameters captureParams)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            if (captureParams == null || captureParams.Instance == null)
                throw new ArgumentNullException("captureParams", "Argument is null.");

            return (int)CurReflectedType.InvokeMember("UpdateScreenCaptureParameters",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { captureParams.Instance });
        }

        /// <summary>
        /// Updates the screen capture region.
        /// </summary>
        /// <param name="regionRect">(Optional) The region within the window to share.
        /// If you set it as NULL, all of the window is captured. (See RainAgoraRectangle).</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int UpdateScreenCaptureRegion(RainAgoraRectangle regionRect)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            object reg = null;
            // A missing region is passed as null, so an absent wrapper and an empty one behave the
            // same.
            if (regionRect != null && regionRect.Instance != null) reg = regionRect.Instance;

            return (int)CurReflectedType.InvokeMember("UpdateScreenCaptureRegion",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { reg });
        }

        /// <summary>
        /// Stops screen sharing.
        /// </summary>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int iStopScreenCapture()
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("StopScreenCapture",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { });
        }

        /// <summary>
        /// Adds a URL to which an Agora server publishes the live streaming.
        /// In a live-enhanced communication channel, you can call this method to add a URL to which an Agora server
        /// publishes the live streaming. The URL should have .flv as a file name extension and is case-sensitive.
        /// Only one URL can be added in a single method call. The URL length is limited up to 1024 bytes.
        /// </summary>
        /// <param name="url">Streaming output URL format: rtmp://&lt;Your Domain>/&lt;Application Name>/&lt;Stream Name>.
        /// The URL must have .flv as a file name extension and is case-sensitive.
        /// Furthermore, it must point to a server for which you have write permission.</param>
        /// <param name="transcodingEnabled">Determines whether to enable transcoding:
        /// true: Enable transcoding.
        /// false: Disable transcoding.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int AddPublishStreamUrl(string url, bool transcodingEnabled)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("AddPublishStreamUrl",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { url, transcodingEnabled });
        }

        /// <summary>
        /// Removes an RTMP or RTMPS stream from the CDN.
        /// This method removes the RTMP streaming URL from a Live Interactive Streaming channel
        /// and returns a null if the method call is successful. 
        /// If the URL is not found in the Live Interactive Streaming channel, 
        /// the server returns the AGORA_ERR_INVALID_ARGUMENT (10) error. 
        /// If the URL is not valid, the server returns the error code ERR_BAD_REQUEST (400) 
        /// and stops pushing to the URL or updating transcoding.
        /// In a Live Interactive Streaming channel, only an admin can remove an RTMP stream from the CDN.
        /// This method removes only one RTMP URL for each method call.
        /// </summary>
        /// <param name="url">The URL to which an Agora server publishes the live streaming.
        /// The URL should have .flv as a file name extension and is case-sensitive.
        /// Only one URL can be added in a single method call. The URL length is limited up to 1024 bytes.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int RemovePublishStreamUrl(string url)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");

            return (int)CurReflectedType.InvokeMember("RemovePublishStreamUrl",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { url });
        }

        /// <summary>
        /// Sets the transcoding configuration for a given Live Interactive Streaming RTMP or RTMPS stream.
        /// 
        /// This method sets the transcoding configuration for a given Live Interactive Streaming RTMP or RTMPS stream.
        /// The stream must be added to the Live Interactive Streaming channel by calling the addPublishStreamUrl method before calling this method.
        /// The transcoding configuration remains valid unless you call this method again to re-set the LiveSetlLiveTranscoding parameter.
        /// 
        /// After you have configured the transcoding settings for a RTMP stream, 
        /// you can call the removePublishStreamUrl method to remove the RTMP stream from 
        /// the push list in the network after the live stream is completed. 
        /// Call the addPublishStreamUrl method to add the republish the RTMP stream. 
        /// The republished stream uses the previous transcoding configuration
        /// and you do not have to call the setLiveTranscoding method to specify the transcoding configuration.
        /// 
        /// After call setLiveTranscoding as 0x0209 (ERR_TOO_MANY_BROADCASTERS [521]):
        /// 
        /// If a user is newly added as a host by calling setClientRole, 
        /// you can call setLiveTranscoding again to update the live video thumbnail size.
        /// 
        /// If one of the current broadcasters is leaving the channel, or if one of the current audience members
        /// is switched to a host by calling setClientRole, then the host needs to wait for about a
        /// a second before he can call addVideoWatermark or setLiveTranscoding
        /// to updating the thumbnail size.
        /// </summary>
        /// <param name="transcoding">Sets the Live Transcoding configuration (See LiveTranscoding)  for Agora to mix the audio and video streams.</param>
        /// <returns>0 for success, other value to indicate an error (see AgoraErrorCode)</returns>
        public int SetLiveTranscoding(RainAgoraLiveTranscoding transcoding)
        {
            if (_instance == null) throw new ObjectDisposedException("RainAgoraRtcEngine", "Object is disposed.");
            if (transcoding == null || transcoding.Instance == null)
                throw new ArgumentNullException("transcoding", "Argument is null.");

            return (int)CurReflectedType.InvokeMember("SetLiveTranscoding",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, _instance, new object[] { transcoding.Instance });
        }
        #endregion
        
        #region Overridden RainRtcEngine Properties
        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Gets the video device manager.
        /// </summary>
        public override RainVideoDeviceManager VideoDeviceManager { get { return GetVideoDeviceManager(); } }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Gets the audio device manager.
        /// </summary>
        /// <returns>Returns the audio device manager object.</returns>
        public override RainAudioDeviceManager AudioDeviceManager { get { return GetAudioDeviceManager(); } }
        #endregion

        #region Overridden RainRtcEngine Methods
        
        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Initializes the RtcEngine object.
        /// </summary>
        /// <param name="appId">AppID: The App ID issued to you by Agora's developer center.
        /// Use it to initialize the RtcEngine object. App ID is case-sensitive.
        /// Please ensure that your app ID has no non-printable characters.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool Initialize(string appId)
        {
            if (_rtcEngineContext == null || _rtcEngineContext.Instance == null)
            {
                // A default context is built only when none with a live Instance exists. Otherwise
                // the context already attached is reused and appId is not read at all. The default
                // has no window handle (IntPtr.Zero) and uses AreaCode.Global.
                _rtcEngineContext = new RainAgoraRtcEngineContext(appId, IntPtr.Zero, AreaCode.Global);
            }

            // Only the result of the native Initialize decides the return value. The configuration
            // calls below run even when it failed, their own results are ignored, and each throws
            // ObjectDisposedException if the engine is disposed.
            bool bRet = Initialize(_rtcEngineContext) == 0;

            // Default session setup: communication profile with this user as broadcaster.
            SetChannelProfile(ChannelProfileType.Communication);
            SetClientRole(ClientRoleType.Broadcaster);
            // Volume indication fires every 2000 ms, which is one callback every 2 s. The smooth
            // value 3 is the documented minimum, and voice activity detection is on.
            EnableAudioVolumeIndication(2000, 3, true);

            // Enables the audio module.
            EnableAudio(true);

            // Enables the video module.
            EnableVideo(true);
            // Video stays enabled as a module while local camera capture is off. This lets
            // SetupLocalVideo, preview and screen capture work later without re-enabling video.
            iEnableLocalAudio(true);
            iEnableLocalVideo(false);

            // Sends only the audio stream.
            MuteLocalAudioStream(false);
            // Together with the line above, this leaves audio sending and video sending muted
            // until MuteLocalVideo(false) is called.
            MuteLocalVideoStream(true);

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Allows an app user to join a channel.
        /// You can call the joinChannel method multiple times to join more than one channel,
        /// or leave a channel using the leaveChannel method and join a new one.
        /// 
        /// Communication Profile: You can receive all the streams in the channel.
        /// Live Interactive Streaming Profile: 
        /// The sender calls this method to join a channel and can send and receive streams.
        /// The audience calls this method to join a channel to receive streams.
        /// 
        /// A successful method call triggers the following callbacks on the remote client:
        /// 
        /// The remote client triggers the onUserJoined callback if the user joining the channel is in the Communication profile
        /// or is a host in the Live Interactive Streaming profile.
        /// 
        /// The remote client triggers the onFirstRemoteVideoDecoded and onFirstRemoteVideoFrame callbacks
        /// if the user joining the channel is a host in the Live Interactive Streaming profile.
        /// 
        /// When the connection between the client and Agora's server is interrupted due to poor network conditions,
        /// the SDK tries reconnecting to the server. When the local client successfully rejoins the channel,
        /// the SDK triggers the rejoinChannelSuccess callback on the local client.
        /// </summary>
        /// <param name="token">Token: The token generated in your server. Refer to the related instruction.
        /// If your project has not enabled the encryption feature, set this parameter as NULL or an empty string.</param>
        /// <param name="channelId">Channel ID: The string that contains the channel name. 
        /// The string length must be 63 bytes or less (missing bytes = "Invalid Channel ID"). 
        /// The following 89 characters are supported: 
        /// a-z A-Z 0-9 space ! # $ % & ( ) + - : ; < = > ? @ [ ] ^ _ { } | ~ ,</param>
        /// <param name="userId">User ID: A 32-bit unsigned integer with a value range from 1 to (232-1). optionalUid must be unique.
        /// If a user leaves the channel and rejoins the channel with the same user ID,
        /// the user may see their previous video during the previous call.
        /// If the user ID is not a valid unsigned integer, the channel is not joined.</param>
        /// <param name="privateMapKey">Not used by this engine.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool JoinChannel(string token, string channelId, string userId, string privateMapKey)
        {
            bool bRet = false;
            uint uid = 0;

            // The user ID must parse as a uint. Non-numeric text, negative values or values above
            // 4294967295 fail the parse and return false without contacting the engine.
            if (uint.TryParse(userId, out uid))
            {
                // Fixed pass-through info sent with every join: owner true, 640 by 480, bitrate
                // 500. privateMapKey is not used.
                string info = "{\"owner\":true,\"width\":640,\"height\":480,\"bitrate\":500}";
                bRet = JoinChannel(token, channelId, info, uid) == 0;
                // The joined flag is set only on success, and LeaveChannel depends on it to decide
                // whether to leave.
                if (bRet) _isJoinedChannel = true;
            }

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Allows an app user to leave the channel they are using, such as hanging up or exiting the call.
        /// After joining the channel, App must call this method, or the call will continue, 
        /// affecting the next call time and the billing statistics.
        /// </summary>
        /// <returns>true for success, false otherwise.</returns>
        public override bool LeaveChannel()
        {
            bool bRet = true;
            // The native leave runs only when _isJoinedChannel is set, and only the string-based
            // JoinChannel sets it. When the flag is clear this returns true without contacting the
            // engine, including after Dispose. A channel joined through the uint overload must be
            // left with iLeaveChannel.
            if (_isJoinedChannel)
            {
                bRet = iLeaveChannel() == 0;
                if (bRet) _isJoinedChannel = false;
            }
            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Gets whether an user is joined a specific channel.
        /// </summary>
        /// <returns>true if joined, otherwise false.</returns>
        public override bool IsJoined()
        {
            // This asks the engine for a call ID instead of reading _isJoinedChannel. The two can
            // disagree, for example after a join through the uint overload, which IsJoined reports
            // but LeaveChannel ignores.
            return JoinedChannel();
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Initializes the remote video and sets the remote video display mode.
        /// 
        /// This method binds the remote user's view to a stream and sets the rendering and mirror modes
        /// of the remote view. You can call this method to bind the remote view to a stream and
        /// to specify the rendering and mirror modes of the view.
        /// 
        /// When binding multiple remote video views, you can call this method multiple times.
        /// 
        /// You must specify the user ID of the remote user in the method call.
        /// If you do not know the user ID, you can call this method when you receive the
        /// onUserJoined callback.
        /// </summary>
        /// <param name="userId">The ID of the remote user.</param>
        /// <param name="handle">The view attribute of the video image of the remote user.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool SetupRemoteVideo(string userId, IntPtr handle)
        {
            bool bRet = false;
            uint uid = 0;

            if (uint.TryParse(userId, out uid))
            {
                // One canvas is kept per remote uid and created on first use. A stored null entry
                // is replaced as well. Entries are never removed here, so repeated calls for the
                // same uid reuse and rebind one canvas.
                if (!_remoteVideoCanvas.ContainsKey(uid) || _remoteVideoCanvas[uid] == null)
                {
                    // The canvas carries the uid, which is how the engine knows which remote user
                    // the view belongs to. It uses Hidden render mode and Auto mirroring.
                    _remoteVideoCanvas[uid] = new RainAgoraVideoCanvas(null, RenderModeType.Hidden, null, uid, VideoMirrorModeType.Auto);
                }

                // The view handle is replaced on every call, so calling again with a new handle
                // rebinds the same user. IntPtr.Zero is passed through unchanged.
                _remoteVideoCanvas[uid].View = handle;
                bRet = SetupRemoteVideo(_remoteVideoCanvas[uid]) == 0;
            }

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Initializes the local video and sets the local video display mode.
        /// This method initializes the video view of a local stream on the local device.
        /// It affects only the video view that the local user sees, not the published local video stream.
        /// 
        /// Call this method to bind the local video stream to a video view and to set the rendering and mirror modes
        /// of the video view. The binding takes effect when the view is displayed.
        /// 
        /// Call this method after calling the enableVideo method.
        /// </summary>
        /// <param name="handle">The view attribute of the video image of the local user.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool SetupLocalVideo(IntPtr handle)
        {
            if (_LocalVideoCanvas == null)
            {
                // The local canvas uses uid 0, Hidden render mode and Auto mirroring.
                _LocalVideoCanvas = new RainAgoraVideoCanvas(null, RenderModeType.Hidden, null, 0, VideoMirrorModeType.Auto);
            }

            _LocalVideoCanvas.View = handle;
            return SetupLocalVideo(_LocalVideoCanvas) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Starts the local video preview before joining a channel.
        /// 
        /// Before calling this method, you must:
        /// 
        /// Call the iSetupLocalVideo method to set up the local preview.
        /// Call the iEnableVideo method to enable video.
        /// 
        /// Audience members in a live streaming channel do not have the permission to enable local preview.
        /// </summary>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StartPreview()
        {
            return iStartPreview() == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stops the local video preview, and stops video rendering.
        /// 
        /// If you only enable the local preview by calling the startPreview method
        /// (that is, you do not call the joinChannel method to join a channel), after calling this method,
        /// the local video preview stops and you need to call the disableVideo method to 
        /// enable the video feature to enable the local video preview.
        /// 
        /// If you enable the local preview by calling the startPreview method,
        /// and then call the joinChannel method to join a channel,
        /// after calling the stopPreview method, the local preview stops, and video is automatically published.
        /// </summary>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StopPreview()
        {
            return iStopPreview() == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine Methods]
        /// Enables or disables the local audio capture/recording.
        /// 
        /// This method affects the internal engine and can be called after calling the iDisableAudio method.
        /// 
        /// This method enables the local audio capture and recording. If you do not call it before joining a channel,
        /// local audio capture and audio recording are disabled by default.
        /// </summary>
        /// <param name="enable">true: Enable. false: Disable</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool EnableLocalAudio(bool enable)
        {
            return iEnableLocalAudio(enable) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Enables or disables local video capture.
        /// 
        /// This method affects the internal engine and can be called after calling the iDisableVideo method.
        /// This method enables the local video capture and video preview. If you do not call this method,
        /// local video capture and preview are disabled by default.
        /// </summary>
        /// <param name="enable">Whether to enable local video capture or video preview:
        /// true: Enable.
        /// false: Disable. After disabling local video capture or video preview,
        /// the remote users can no longer receive the video stream of this user,
        /// while this user can still receive the video streams of other remote users.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool EnableLocalVideo(bool enable)
        {
            return iEnableLocalVideo(enable) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stop/Restore sending the local audio stream.
        /// 
        /// This method disables or enables sending the local audio stream,
        /// with no impact to the receiving of remote audio streams.
        /// 
        /// If set mute as true, this method does not disable the microphone and will not affect the ongoing recording.
        /// </summary>
        /// <param name="mute">
        /// true: Stops sending local audio stream.
        /// false: Continue to send local audio stream.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteLocalAudio(bool mute)
        {
            return MuteLocalAudioStream(mute) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Enables or disables sending local video stream.
        /// 
        /// This method sets whether or not to send the locally captured video stream,
        /// with no impact to the receiving of remote video streams.
        /// 
        /// If set mute as true, this method does not disable the camera,
        /// so it will not affect the capture of the local video streams.
        /// </summary>
        /// <param name="mute">
        /// true: Stops sending local video stream.
        /// false: Continue to send local video stream.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteLocalVideo(bool mute)
        {
            return MuteLocalVideoStream(mute) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stop/restore playing the audio stream of the specified remote user.
        /// </summary>
        /// <param name="userId">The ID of the remote user.</param>
        /// <param name="mute">
        /// true: Stops playing the audio stream of the specified remote user.
        /// false: Resumes playing the audio stream of the specified remote user.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteRemoteAudio(string userId, bool mute)
        {
            bool bRet = false;
            uint uid = 0;

            // An unparsable user ID returns false without contacting the engine.
            if (uint.TryParse(userId, out uid))
                bRet = MuteRemoteAudioStream(uid, mute) == 0;

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stop/restore receiving the video stream of the specified remote user.
        /// </summary>
        /// <param name="userId">The ID of the remote user.</param>
        /// <param name="mute">
        /// true: Stops receiving the video stream of the specified remote user.
        /// false: Resumes receiving the video stream of the specified remote user.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteRemoteVideo(string userId, bool mute)
        {
            bool bRet = false;
            uint uid = 0;

            // An unparsable user ID returns false without contacting the engine.
            if (uint.TryParse(userId, out uid))
                bRet = MuteRemoteVideoStream(uid, mute) == 0;

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stops/Resumes playing all audio streams all the specifies remote users.
        /// </summary>
        /// <param name="mute">
        /// true: Stops playing the audio streams of all remote users.
        /// false: Resumes playing the audio streams of all remote users.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteAllRemoteAudio(bool mute)
        {
            return MuteAllRemoteAudioStreams(mute) == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stops/Resumes receiving the video streams of all remote users.
        /// </summary>
        /// <param name="mute">
        /// true: Stops receiving the video streams of all remote users;
        /// false: Resumes receiving the video streams of all remote users.
        /// </param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool MuteAllRemoteVideo(bool mute)
        {
            return MuteAllRemoteVideoStreams(mute) == 0;
        }


        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Starts sharing a window or a screen.
        /// 
        /// You can call this method to select the region in a window or screen that you want to share with other users.
        /// </summary>
        /// <param name="rendHwnd">
        ///   Window handle for rendering the preview.
        ///   Using the video stream and set the rendering or mirroring mode of the local video display.
        /// </param>
        /// <param name="source">Indicate the source information of screen capture.</param>
        /// <param name="regionRect">The relative position of the screen area.</param>
        /// <param name="sysAudioLoopback">Indicate enabling the playback of system audio.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StartScreenCapture(IntPtr rendHwnd, RainRtcScreenCaptureSourceInfo source, RainRectangle regionRect,
            bool sysAudioLoopback)
        {
            // source must be non-null. regionRect must also be non-null, because both branches
            // read its fields.
            if (source == null) throw new ArgumentNullException("source", "Argument is null");

            // Capture parameters are created once, on the first call, with 1920, 1080, 15 and the
            // remaining arguments shown. Every later capture reuses the same object.
            if (_screenCaptureParams == null) _screenCaptureParams = new RainAgoraScreenCaptureParameters(1920, 1080, 15, 0, true, true, null);
            // A zero handle skips binding a local preview view. The result of SetupLocalVideo is
            // not checked.
            if (rendHwnd != IntPtr.Zero)
            {
                SetupLocalVideo(rendHwnd);
            }

            // Any capture already running is stopped first so the new source replaces it rather
            // than running beside it. The stop result is kept in iret and is overwritten by either
            // branch; when source.Type matches neither case, the method returns true exactly when
            // this stop succeeded.
            int iret = iStopScreenCapture();

            switch (source.Type)
            {
                case RainRtcScreenCaptureSourceInfo._TypeSource.Window:
                    // SourceId is used as the window handle. IntPtr.Zero makes
                    // StartScreenCaptureByWindowId throw ArgumentNullException.
                    iret = StartScreenCaptureByWindowId(source.SourceId,
                        new RainAgoraRectangle(regionRect.X, regionRect.Y, regionRect.Width, regionRect.Height),
                        _screenCaptureParams);
                    break;
                case RainRtcScreenCaptureSourceInfo._TypeSource.Screen:
                    // The screen's own bounds become screenRect, and regionRect selects an area
                    // within it.
                    RainRectangle scr = source.Bounds;
                    iret = StartScreenCaptureByScreenRect(new RainAgoraRectangle(scr.X, scr.Y, scr.Width, scr.Height),
                        new RainAgoraRectangle(regionRect.X, regionRect.Y, regionRect.Width, regionRect.Height),
                        _screenCaptureParams);
                    break;
            }

            return iret == 0;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Stops screen sharing.
        /// </summary>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StopScreenCapture()
        {
            return iStopScreenCapture() == 0;
        }


        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Sets the transcoding configuration for a given Live Interactive Streaming RTMP or RTMPS stream.
        /// 
        /// This method sets the transcoding configuration for a given Live Interactive Streaming RTMP or RTMPS stream.
        /// The stream must be added to the Live Interactive Streaming channel by calling the addPublishStreamUrl method before calling this method.
        /// The transcoding configuration remains valid unless you call this method again to re-set the LiveSetlLiveTranscoding parameter.
        /// 
        /// After you have configured the transcoding settings for a RTMP stream, 
        /// you can call the removePublishStreamUrl method to remove the RTMP stream from 
        /// the push list in the network after the live stream is completed. 
        /// Call the addPublishStreamUrl method to add the republish the RTMP stream. 
        /// The republished stream uses the previous transcoding configuration
        /// and you do not have to call the setLiveTranscoding method to specify the transcoding configuration.
        /// 
        /// After call setLiveTranscoding as 0x0209 (ERR_TOO_MANY_BROADCASTERS [521]):
        /// 
        /// If a user is newly added as a host by calling setClientRole, 
        /// you can call setLiveTranscoding again to update the live video thumbnail size.
        /// 
        /// If one of the current broadcasters is leaving the channel, or if one of the current audience members
        /// is switched to a host by calling setClientRole, then the host needs to wait for about a
        /// a second before he can call addVideoWatermark or setLiveTranscoding
        /// to updating the thumbnail size.
        /// </summary>
        /// <param name="transcoding">Sets the Live Transcoding configuration (See LiveTranscoding)  for Agora to mix the audio and video streams.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool SetLiveTranscodingConfig(RainRtcTranscoding transcoding)
        {
            bool bRetVal = false;

            // Only a RainAgoraLiveTranscoding is accepted. Any other subtype or null makes this
            // return false without calling the engine and leaves _liveTranscoding unchanged.
            if (transcoding is RainAgoraLiveTranscoding)
            {
                // The configuration is stored before it is applied, so it is kept even if
                // SetLiveTranscoding below returns an error.
                _liveTranscoding = transcoding as RainAgoraLiveTranscoding;
                bRetVal = true;
            }

            bool bRet = false;
            // SetLiveTranscoding throws ArgumentNullException when the wrapper's Instance is null.
            // That exception is not caught here.
            if(bRetVal) bRet = SetLiveTranscoding(_liveTranscoding) == 0;

            return bRet;
        }

        /// <summary>
        /// [Overridden from RainRtcEngine]
        /// Adds a URL to which an Agora server publishes the live streaming.
        /// In a live-enhanced communication channel, you can call this method to add a URL to which an Agora server
        /// publishes the live streaming. The URL should have .flv as a file name extension and is case-sensitive.
        /// Only one URL can be added in a single method call. The URL length is limited up to 1024 bytes.
        /// </summary>
        /// <param name="url">Streaming output URL format: rtmp://&lt;Your Domain>/&lt;Application Name>/&lt;Stream Name>.
        /// The URL must have .flv as a file name extension and is case-sensitive.
        /// Furthermore, it must point to a server for which you have write permission.</param>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StartPublishing(string url)
        {
            // Only one publishing URL is tracked. Any previous one is removed before the new one
            // is added. The removal result is not checked; once the add succeeds, _publishingUrl
            // holds only the new URL.
            if (!string.IsNullOrEmpty(_publishingUrl))
            {
                StopPublishing();
            }

            // Transcoding is always requested for this URL.
            bool bRet = AddPublishStreamUrl(url, true) == 0;
            // The URL is recorded only on success, so a failed add leaves no URL for
            // StopPublishing to remove.
            if (bRet) _publishingUrl = url;

            return bRet;
        }

        /// <summary>
        /// Removes an RTMP or RTMPS stream from the CDN.
        /// This method removes the RTMP streaming URL from a Live Interactive Streaming channel
        /// and returns a null if the method call is successful. 
        /// If the URL is not found in the Live Interactive Streaming channel, 
        /// the server returns the AGORA_ERR_INVALID_ARGUMENT (10) error. 
        /// If the URL is not valid, the server returns the error code ERR_BAD_REQUEST (400) 
        /// and stops pushing to the URL or updating transcoding.
        /// In a Live Interactive Streaming channel, only an admin can remove an RTMP stream from the CDN.
        /// This method removes only one RTMP URL for each method call.
        /// </summary>
        /// <returns>true for success, false otherwise.</returns>
        public override bool StopPublishing()
        {
            bool bRet = true;

            // With no tracked URL there is nothing to remove, and this counts as success, even
            // after Dispose.
            if (!string.IsNullOrEmpty(_publishingUrl))
            {
                bRet = RemovePublishStreamUrl(_publishingUrl) == 0;
                // The URL is cleared only when removal succeeds, so a failed stop can be retried.
                if (bRet) _publishingUrl = null;
            }

            return bRet;
        }
        #endregion
    }
}
