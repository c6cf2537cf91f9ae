/*
 * Abstract engine that each video SDK backend extends. The subclass creates the SDK object, keeps
 * it in _instance together with its reflected type, and implements the channel, media, screen
 * capture and CDN publishing members. The backend forwards SDK callbacks to callers through the
 * internal Do methods. Each Do method raises the public event with the matching name, and only
 * when a handler is attached. _isJoinedChannel is shared state for subclasses; JoinChannelResult
 * clears it when a join fails.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live
{
    /// <summary>
    /// The live-classroom engine, whatever the video SDK behind it.
    /// </summary>
    public abstract class RainRtcEngine : IDisposable
    {
        #region SDK object
        /// <summary>
        /// Nothing in this class assigns it, so it stays null unless a subclass sets it.
        /// </summary>
        internal object _instance;
        internal Type CurReflectedType { get; set; }
        internal object Instance { get { return _instance; } }
        #endregion

        /// <summary>
        /// Subclasses set and read this flag. The only place this class writes it is the failure
        /// branch of JoinChannelResult.
        /// </summary>
        protected bool _isJoinedChannel;
        /// <summary>
        /// Written by the base SetupLocalVideo and otherwise left to subclasses to read.
        /// </summary>
        protected IntPtr _localVideoView;

        #region Events
        /// <summary>
        /// These delegate types are nested, so callers name them as, for example,
        /// RainRtcEngine.UserEventHandler.
        /// </summary>
        public delegate void EngineEventHandler();
        public delegate void CodeMessageEventHandler(int code, string msg);
        public delegate void UserEventHandler(string userId);
        public delegate void UserOfflineEventHandler(string userId, int reason);
        public delegate void UserStateEventHandler(string userId, bool state);
        public delegate void LocalStateEventHandler(bool muted);
        public delegate void FirstVideoFrameEventHandler(string userId, int streamType, int width, int height);
        public delegate void StreamTypeEventHandler(int streamType);
        public delegate void AudioVolumeIndicationEventHandler(RainRtcVolumeInfo[] speakers, uint speakerNumber, int totalVolume);
        public delegate void VolumeEventHandler(int volume);
        public delegate void DeviceVolumeEventHandler(uint volume, bool muted);
        public delegate void ReasonEventHandler(int reason);

        /// <summary>
        /// These are field-like events: callers attach with +=. A handler runs on whatever thread
        /// the backend calls the matching Do method from.
        /// </summary>
        public event EngineEventHandler OnJoinChannelSuccess;
        public event EngineEventHandler OnRejoinChannelSuccess;
        public event EngineEventHandler OnLeaveChannel;
        public event EngineEventHandler OnConnectionLost;
        public event CodeMessageEventHandler OnError;
        public event CodeMessageEventHandler OnWarning;
        public event UserEventHandler OnUserJoined;
        public event UserOfflineEventHandler OnUserOffline;
        public event UserStateEventHandler OnUserMuteVideo;
        public event UserStateEventHandler OnRemoteAudioStateChanged;
        public event UserStateEventHandler OnRemoteVideoStateChanged;
        public event LocalStateEventHandler OnMuteLocalAudio;
        public event LocalStateEventHandler OnMuteLocalVideo;
        public event FirstVideoFrameEventHandler OnFirstVideoFrame;
        public event StreamTypeEventHandler OnSendFirstLocalVideoFrame;
        public event EngineEventHandler OnSendFirstLocalAudioFrame;
        public event AudioVolumeIndicationEventHandler OnAudioVolumeIndication;
        public event VolumeEventHandler OnTestMicVolume;
        public event VolumeEventHandler OnTestSpeakerVolume;
        public event DeviceVolumeEventHandler OnAudioDeviceCaptureVolumeChanged;
        public event DeviceVolumeEventHandler OnAudioDevicePlayoutVolumeChanged;
        public event EngineEventHandler OnScreenCaptureStarted;
        public event ReasonEventHandler OnScreenCaptureStoped;

        /// <summary>
        /// Code outside the declaring class cannot raise a C# event, so backends raise these
        /// through the Do methods. An exception thrown by a handler propagates back to the backend
        /// code that called Do.
        /// </summary>
        internal void DoJoinChannelSuccess() { if (OnJoinChannelSuccess != null) OnJoinChannelSuccess(); }
        /// <summary>The SDK's answer to a join: the join event on success, else out of the channel.</summary>
        internal void JoinChannelResult(bool success) { if (success) DoJoinChannelSuccess(); else _isJoinedChannel = false; }
        /// <summary>
        /// A rejoin reports through its own event. It neither raises OnJoinChannelSuccess nor
        /// touches _isJoinedChannel.
        /// </summary>
        internal void DoRejoinChannelSuccess() { if (OnRejoinChannelSuccess != null) OnRejoinChannelSuccess(); }
        internal void DoLeaveChannel() { if (OnLeaveChannel != null) OnLeaveChannel(); }
        internal void DoConnectionLost() { if (OnConnectionLost != null) OnConnectionLost(); }
        /// <summary>
        /// The code and message are passed through exactly as the backend supplies them; nothing
        /// maps or checks them here.
        /// </summary>
        internal void DoError(int code, string msg) { if (OnError != null) OnError(code, msg); }
        internal void DoWarning(int code, string msg) { if (OnWarning != null) OnWarning(code, msg); }
        internal void DoUserJoined(string userId) { if (OnUserJoined != null) OnUserJoined(userId); }
        internal void DoUserOffline(string userId, int reason) { if (OnUserOffline != null) OnUserOffline(userId, reason); }
        internal void DoUserMuteVideo(string userId, bool muted) { if (OnUserMuteVideo != null) OnUserMuteVideo(userId, muted); }
        /// <summary>
        /// The bool is the backend's reading of the remote state. The RemoteAudioState values are
        /// not passed on.
        /// </summary>
        internal void DoRemoteAudioStateChanged(string userId, bool available) { if (OnRemoteAudioStateChanged != null) OnRemoteAudioStateChanged(userId, available); }
        internal void DoRemoteVideoStateChanged(string userId, bool available) { if (OnRemoteVideoStateChanged != null) OnRemoteVideoStateChanged(userId, available); }
        internal void DoMuteLocalAudio(bool muted) { if (OnMuteLocalAudio != null) OnMuteLocalAudio(muted); }
        internal void DoMuteLocalVideo(bool muted) { if (OnMuteLocalVideo != null) OnMuteLocalVideo(muted); }
        internal void DoFirstVideoFrame(string userId, int streamType, int width, int height) { if (OnFirstVideoFrame != null) OnFirstVideoFrame(userId, streamType, width, height); }
        internal void DoSendFirstLocalVideoFrame(int streamType) { if (OnSendFirstLocalVideoFrame != null) OnSendFirstLocalVideoFrame(streamType); }
        internal void DoSendFirstLocalAudioFrame() { if (OnSendFirstLocalAudioFrame != null) OnSendFirstLocalAudioFrame(); }
        /// <summary>
        /// The array and the count are forwarded separately. Nothing checks that speakerNumber
        /// matches speakers.Length.
        /// </summary>
        internal void DoAudioVolumeIndication(RainRtcVolumeInfo[] speakers, uint speakerNumber, int totalVolume) { if (OnAudioVolumeIndication != null) OnAudioVolumeIndication(speakers, speakerNumber, totalVolume); }
        internal void DoTestMicVolume(int volume) { if (OnTestMicVolume != null) OnTestMicVolume(volume); }
        internal void DoTestSpeakerVolume(int volume) { if (OnTestSpeakerVolume != null) OnTestSpeakerVolume(volume); }
        internal void DoAudioDeviceCaptureVolumeChanged(uint volume, bool muted) { if (OnAudioDeviceCaptureVolumeChanged != null) OnAudioDeviceCaptureVolumeChanged(volume, muted); }
        internal void DoAudioDevicePlayoutVolumeChanged(uint volume, bool muted) { if (OnAudioDevicePlayoutVolumeChanged != null) OnAudioDevicePlayoutVolumeChanged(volume, muted); }
        internal void DoScreenCaptureStarted() { if (OnScreenCaptureStarted != null) OnScreenCaptureStarted(); }
        /// <summary>
        /// The reason is the backend's raw int, unmapped.
        /// </summary>
        internal void DoScreenCaptureStoped(int reason) { if (OnScreenCaptureStoped != null) OnScreenCaptureStoped(reason); }
        #endregion

        #region Engine
        /// <summary>
        /// Implementations release the SDK object and their device managers. Nothing here enforces
        /// any order.
        /// </summary>
        public abstract void Dispose();
        public abstract RainVideoDeviceManager VideoDeviceManager { get; }
        public abstract RainAudioDeviceManager AudioDeviceManager { get; }
        /// <summary>
        /// Returns success as a bool instead of throwing, like most members below.
        /// </summary>
        public abstract bool Initialize(string appId);
        public abstract bool JoinChannel(string token, string channelId, string userId, string privateMapKey);
        public abstract bool LeaveChannel();
        public abstract bool IsJoined();

        /// <summary>
        /// The base version ignores both arguments and returns true, so an engine that does not
        /// override it reports success without showing anything.
        /// </summary>
        public virtual bool SetupRemoteVideo(string userId, IntPtr handle)
        {
            return true;
        }

        /// <summary>
        /// The base version only stores the handle; it does not check for IntPtr.Zero. An override
        /// that calls base keeps _localVideoView current.
        /// </summary>
        public virtual bool SetupLocalVideo(IntPtr handle)
        {
            _localVideoView = handle;
            return true;
        }

        public abstract bool StartPreview();
        public abstract bool StopPreview();
        public abstract bool EnableLocalAudio(bool enable);
        public abstract bool EnableLocalVideo(bool enable);
        public abstract bool MuteLocalAudio(bool mute);
        public abstract bool MuteLocalVideo(bool mute);
        public abstract bool MuteRemoteAudio(string userId, bool mute);
        public abstract bool MuteRemoteVideo(string userId, bool mute);
        public abstract bool MuteAllRemoteAudio(bool mute);
        public abstract bool MuteAllRemoteVideo(bool mute);
        /// <summary>
        /// All four inputs go to the backend unchanged. Whether regionRect may be empty is the
        /// backend's decision.
        /// </summary>
        public abstract bool StartScreenCapture(IntPtr rendHwnd, RainRtcScreenCaptureSourceInfo source, RainRectangle regionRect, bool sysAudioLoopback);
        public abstract bool StopScreenCapture();

        /// <summary>
        /// The screens and windows that can be shared; null where the engine does not list them.
        /// </summary>
        public virtual List<RainRtcScreenCaptureSourceInfo> GetScreenCaptureSources(List<IntPtr> exclude, ref RainSize thumbSize, ref RainSize iconSize)
        {
            // This version ignores exclude and leaves both ref sizes unchanged. Callers must
            // handle null rather than an empty list.
            return null;
        }

        /// <summary>
        /// The transcoding argument is typed as the abstract class. An implementation can read its
        /// Instance and CurReflectedType to pass the SDK object on.
        /// </summary>
        public abstract bool SetLiveTranscodingConfig(RainRtcTranscoding transcoding);
        public abstract bool StartPublishing(string url);
        public abstract bool StopPublishing();
        #endregion
    }
}
