/*
 * Wraps a callback object that is created by reflection from a separately resolved assembly,
 * re-raising its events as typed .NET events and passing a subset on to an attached
 * RainTencentRtcCloud engine. The constructor resolves the reflected type, creates the instance
 * and binds each reflected "On..." event to the private "Do..." method with the same suffix
 * through EventHelper. Dispose undoes this binding. Each Do method first raises the matching
 * public event, casting raw int codes to enums and wrapping reflected payloads in Rain* wrapper
 * objects. It then calls into Engine when one is set. Engine is assigned from elsewhere in the
 * assembly after construction and is cleared first in Dispose, so engine forwarding can only
 * happen between those two points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Rain.Live.Tencent
{
    /// <summary>
    /// Expected lifetime is construct, optionally set Engine, then Dispose. After Dispose, Instance
    /// is null and ClearEvents has been asked to remove every handler bound to this object.
    /// </summary>
    public class RainTencentRtcCloudCallback : IDisposable
    {
        /// <summary>
        /// Fully qualified name passed to RainLiveUtils.GetReflectedType. If that lookup yields
        /// null, ReflectedType is null and the constructor throws.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRtcCloudCallback";

        /// <summary>
        /// Resolved again on every access rather than cached. Each instance keeps the Type it was
        /// built from in CurReflectedType.
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #region instance

        public RainTencentRtcCloudCallback()
        {
            // Both the reflected assembly and the type must resolve. If either is missing, the
            // caller gets NotSupportedException and no instance is created and no handlers are
            // bound.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Tencent is not supported.");
            }
            // Activator.CreateInstance needs a public parameterless constructor on the reflected
            // type and throws if there is none, so construction fails before any events are wired.
            _instance = Activator.CreateInstance(ReflectedType);
            // Captured once, so event binding, clearing and the reflected Dispose call all use the
            // same Type the instance was created from.
            CurReflectedType = ReflectedType;
            // Must come after _instance is assigned, because InitEvents does nothing while
            // _instance is null.
            InitEvents();
        }

        /// <summary>
        /// A second call finds _instance null and only clears Engine again. Any exception from
        /// ClearEvents or from the reflected Dispose is swallowed. In that case _instance keeps its
        /// value because the null assignment comes last, so a later Dispose call tries again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Cleared before anything else, so callbacks raised while teardown is in progress
                // see a null Engine and reach only the public events.
                Engine = null;
                if (_instance != null)
                {
                    ClearEvents();
                    // Calls the reflected object's public instance method named Dispose with no
                    // arguments. If no such method exists, InvokeMember throws and the catch below
                    // absorbs it.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        private object _instance = null;
        /// <summary>
        /// Raw reflected object exposed to the rest of the assembly. It is null once Dispose has
        /// completed.
        /// </summary>
        internal object Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Assigned only in the constructor and never reset, so it stays usable after Dispose has
        /// nulled the instance.
        /// </summary>
        internal Type CurReflectedType { get; }
        /// <summary>
        /// Optional target for forwarded callbacks. While it is null, every Do method raises only
        /// its public event.
        /// </summary>
        internal RainTencentRtcCloud Engine { get; set; }
        #endregion end instance

        #region engine events
        /// <summary>
        /// Each call pairs a reflected event name with the name of a private method here. Because
        /// both are strings, renaming an event or a Do method breaks the binding without a compile
        /// error. Exactly the four calls whose Do methods are generic (network quality, speed test,
        /// statistics, user voice volume) pass one extra argument: the ReflectedType of the
        /// matching wrapper class.
        /// </summary>
        private void InitEvents()
        {
            if (_instance != null)
            {
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioEffectFinished", _instance, this, "DoAudioEffectFinished");
                EventHelper.AddEventHandler(CurReflectedType, "OnCameraDidReady", _instance, this, "DoCameraDidReady");
                EventHelper.AddEventHandler(CurReflectedType, "OnConnectionLost", _instance, this, "DoConnectionLost");
                EventHelper.AddEventHandler(CurReflectedType, "OnConnectionRecovery", _instance, this, "DoConnectionRecovery");
                EventHelper.AddEventHandler(CurReflectedType, "OnConnectOtherRoom", _instance, this, "DoConnectOtherRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnDeviceChange", _instance, this, "DoDeviceChange");
                EventHelper.AddEventHandler(CurReflectedType, "OnDisconnectOtherRoom", _instance, this, "DoDisconnectOtherRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnEnterRoom", _instance, this, "DoEnterRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnError", _instance, this, "DoError");
                EventHelper.AddEventHandler(CurReflectedType, "OnExitRoom", _instance, this, "DoExitRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstAudioFrame", _instance, this, "DoFirstAudioFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstVideoFrame", _instance, this, "DoFirstVideoFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnMicDidReady", _instance, this, "DoMicDidReady");
                EventHelper.AddEventHandler(CurReflectedType, "OnMissCustomCmdMsg", _instance, this, "DoMissCustomCmdMsg");
                EventHelper.AddEventHandler(CurReflectedType, "OnNetworkQuality", _instance, this, "DoNetworkQuality", RainTencentRTCQualityInfo.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnPlayBGMBegin", _instance, this, "DoPlayBGMBegin");
                EventHelper.AddEventHandler(CurReflectedType, "OnPlayBGMComplete", _instance, this, "DoPlayBGMComplete");
                EventHelper.AddEventHandler(CurReflectedType, "OnPlayBGMProgress", _instance, this, "DoPlayBGMProgress");
                EventHelper.AddEventHandler(CurReflectedType, "OnRecvCustomCmdMsg", _instance, this, "DoRecvCustomCmdMsg");
                EventHelper.AddEventHandler(CurReflectedType, "OnRecvSEIMsg", _instance, this, "DoRecvSEIMsg");
                EventHelper.AddEventHandler(CurReflectedType, "OnRemoteUserEnterRoom", _instance, this, "DoRemoteUserEnterRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnRemoteUserLeaveRoom", _instance, this, "DoRemoteUserLeaveRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnScreenCaptureCovered", _instance, this, "DoScreenCaptureCovered");
                EventHelper.AddEventHandler(CurReflectedType, "OnScreenCapturePaused", _instance, this, "DoScreenCapturePaused");
                EventHelper.AddEventHandler(CurReflectedType, "OnScreenCaptureResumed", _instance, this, "DoScreenCaptureResumed");
                EventHelper.AddEventHandler(CurReflectedType, "OnScreenCaptureStarted", _instance, this, "DoScreenCaptureStarted");
                EventHelper.AddEventHandler(CurReflectedType, "OnScreenCaptureStoped", _instance, this, "DoScreenCaptureStoped");
                EventHelper.AddEventHandler(CurReflectedType, "OnSendFirstLocalAudioFrame", _instance, this, "DoSendFirstLocalAudioFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnSendFirstLocalVideoFrame", _instance, this, "DoSendFirstLocalVideoFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnSetMixTranscodingConfig", _instance, this, "DoSetMixTranscodingConfig");
                EventHelper.AddEventHandler(CurReflectedType, "OnSpeedTest", _instance, this, "DoSpeedTest", RainTencentRTCSpeedTestResult.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnStartPublishCDNStream", _instance, this, "DoStartPublishCDNStream");
                EventHelper.AddEventHandler(CurReflectedType, "OnStartPublishing", _instance, this, "DoStartPublishing");
                EventHelper.AddEventHandler(CurReflectedType, "OnStatistics", _instance, this, "DoStatistics", RainTencentRTCStatistics.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnStopPublishCDNStream", _instance, this, "DoStopPublishCDNStream");
                EventHelper.AddEventHandler(CurReflectedType, "OnStopPublishing", _instance, this, "DoStopPublishing");
                EventHelper.AddEventHandler(CurReflectedType, "OnSwitchRole", _instance, this, "DoSwitchRole");
                EventHelper.AddEventHandler(CurReflectedType, "OnTestMicVolume", _instance, this, "DoTestMicVolume");
                EventHelper.AddEventHandler(CurReflectedType, "OnTestSpeakerVolume", _instance, this, "DoTestSpeakerVolume");
                EventHelper.AddEventHandler(CurReflectedType, "OnTryToReconnect", _instance, this, "DoTryToReconnect");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserAudioAvailable", _instance, this, "DoUserAudioAvailable");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserSubStreamAvailable", _instance, this, "DoUserSubStreamAvailable");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserVideoAvailable", _instance, this, "DoUserVideoAvailable");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserVoiceVolume", _instance, this, "DoUserVoiceVolume", RainTencentRTCVolumeInfo.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnWarning", _instance, this, "DoWarning");
                EventHelper.AddEventHandler(CurReflectedType, "OnSwitchRoom", _instance, this, "DoSwitchRoom");
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioDeviceCaptureVolumeChanged", _instance, this, "DoAudioDeviceCaptureVolumeChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioDevicePlayoutVolumeChanged", _instance, this, "DoAudioDevicePlayoutVolumeChanged");
            }
        }

        /// <summary>
        /// Mirrors InitEvents event for event, so any binding added there needs a matching line
        /// here. It passes this wrapper rather than the reflected instance, and Dispose calls it
        /// before invoking the reflected Dispose.
        /// </summary>
        internal void ClearEvents()
        {
            EventHelper.ClearEventHandler(CurReflectedType, "OnAudioEffectFinished", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnCameraDidReady", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnConnectionLost", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnConnectionRecovery", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnConnectOtherRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnDeviceChange", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnDisconnectOtherRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnEnterRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnError", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnExitRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnFirstAudioFrame", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnFirstVideoFrame", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnMicDidReady", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnMissCustomCmdMsg", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnNetworkQuality", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnPlayBGMBegin", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnPlayBGMComplete", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnPlayBGMProgress", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnRecvCustomCmdMsg", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnRecvSEIMsg", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnRemoteUserEnterRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnRemoteUserLeaveRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnScreenCaptureCovered", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnScreenCapturePaused", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnScreenCaptureResumed", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnScreenCaptureStarted", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnScreenCaptureStoped", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSendFirstLocalAudioFrame", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSendFirstLocalVideoFrame", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSetMixTranscodingConfig", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSpeedTest", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnStartPublishCDNStream", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnStartPublishing", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnStatistics", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnStopPublishCDNStream", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnStopPublishing", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSwitchRole", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnTestMicVolume", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnTestSpeakerVolume", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnTryToReconnect", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnUserAudioAvailable", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnUserSubStreamAvailable", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnUserVideoAvailable", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnUserVoiceVolume", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnWarning", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnSwitchRoom", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnAudioDeviceCaptureVolumeChanged", this);
            EventHelper.ClearEventHandler(CurReflectedType, "OnAudioDevicePlayoutVolumeChanged", this);
        }

        /// <summary>
        /// The delegates in this region fix the signatures subscribers see. The Do methods take the
        /// raw int, uint and object values the reflected events deliver and convert them before
        /// raising.
        /// </summary>
        public delegate void AudioEffectFinishedEventHandler(int effectId, int code);
        public event AudioEffectFinishedEventHandler OnAudioEffectFinished;
        private void DoAudioEffectFinished(int effectId, int code)
        {
            OnAudioEffectFinished?.Invoke(effectId, code);
        }

        /// <summary>
        /// Shared by every parameterless event in this class.
        /// </summary>
        public delegate void VoidEventHandler();
        public event VoidEventHandler OnCameraDidReady;
        private void DoCameraDidReady()
        {
            OnCameraDidReady?.Invoke();
        }

        public event VoidEventHandler OnConnectionLost;
        /// <summary>
        /// Subscribers run before the engine. If a subscriber throws, the exception leaves this
        /// method and Engine.DoConnectionLost is skipped. The same subscriber-then-engine order
        /// holds for every forwarding Do method below.
        /// </summary>
        private void DoConnectionLost()
        {
            OnConnectionLost?.Invoke();
            if (Engine != null)
            {
                Engine.DoConnectionLost();
            }
        }
        public event VoidEventHandler OnConnectionRecovery;
        /// <summary>
        /// Recovery reaches the public event only. Unlike connection loss, it is not forwarded to
        /// Engine.
        /// </summary>
        private void DoConnectionRecovery()
        {
            OnConnectionRecovery?.Invoke();
        }
        public delegate void ConnectOtherRoomEventHandler(string userId, TXLiteAVError errCode, string errMsg);
        public event ConnectOtherRoomEventHandler OnConnectOtherRoom;
        /// <summary>
        /// errCode arrives as int and is cast to TXLiteAVError. A number with no named member still
        /// passes through as that numeric value.
        /// </summary>
        private void DoConnectOtherRoom(string userId, int errCode, string errMsg)
        {
            OnConnectOtherRoom?.Invoke(userId, (TXLiteAVError)errCode, errMsg);
        }
        public delegate void DeviceChangeEventHandler(string deviceId, TRTCDeviceType type, TRTCDeviceState state);
        public event DeviceChangeEventHandler OnDeviceChange;
        /// <summary>
        /// Device type and state are cast the same way, so unknown values are kept as their
        /// numbers.
        /// </summary>
        private void DoDeviceChange(string deviceId, int type, int state)
        {
            OnDeviceChange?.Invoke(deviceId, (TRTCDeviceType)type, (TRTCDeviceState)state);
        }
        public delegate void ErrorMsgEventHandler(TXLiteAVError errCode, string errMsg);
        public event ErrorMsgEventHandler OnDisconnectOtherRoom;
        private void DoDisconnectOtherRoom(int errCode, string errMsg)
        {
            OnDisconnectOtherRoom?.Invoke((TXLiteAVError)errCode, errMsg);
        }

        public delegate void EnterRoomEventHandler(int result);
        public event EnterRoomEventHandler OnEnterRoom;
        /// <summary>
        /// Subscribers get the raw result, but the engine only learns whether it was positive. For
        /// example, 120 gives JoinChannelResult(true), while 0 or a negative code such as -1 gives
        /// JoinChannelResult(false).
        /// </summary>
        private void DoEnterRoom(int result)
        {
            OnEnterRoom?.Invoke(result);
            if (Engine != null)
            {
                Engine.JoinChannelResult(result > 0);
            }
        }
        public delegate void ErrorEventHandler(TXLiteAVError errCode, string errMsg, IntPtr arg);
        public event ErrorEventHandler OnError;
        /// <summary>
        /// The IntPtr argument goes to subscribers untouched. The engine receives only the int code
        /// and the message.
        /// </summary>
        private void DoError(int errCode, string errMsg, IntPtr arg)
        {
            OnError?.Invoke((TXLiteAVError)errCode, errMsg, arg);
            if (Engine != null)
            {
                Engine.DoError(errCode, errMsg);
            }
        }
        public delegate void ReasonEventHandler(int reason);
        public event ReasonEventHandler OnExitRoom;
        /// <summary>
        /// The exit reason reaches subscribers only. Engine.DoLeaveChannel is called for any reason
        /// value and without it.
        /// </summary>
        private void DoExitRoom(int reason)
        {
            OnExitRoom?.Invoke(reason);
            if (Engine != null)
            {
                Engine.DoLeaveChannel();
            }
        }
        public delegate void UserIdEventHandler(string userId);
        public event UserIdEventHandler OnFirstAudioFrame;
        private void DoFirstAudioFrame(string userId)
        {
            OnFirstAudioFrame?.Invoke(userId);
        }
        public delegate void FirstVideoFrameEventHandler(string userId, TRTCVideoStreamType streamType, int width, int height);
        public event FirstVideoFrameEventHandler OnFirstVideoFrame;
        /// <summary>
        /// Subscribers get streamType as TRTCVideoStreamType, while the engine gets the original
        /// int together with the same width and height.
        /// </summary>
        private void DoFirstVideoFrame(string userId, int streamType, int width, int height)
        {
            OnFirstVideoFrame?.Invoke(userId, (TRTCVideoStreamType)streamType, width, height);
            if (Engine != null)
            {
                Engine.DoFirstVideoFrame(userId, streamType, width, height);
            }
        }
        public event VoidEventHandler OnMicDidReady;
        private void DoMicDidReady()
        {
            OnMicDidReady?.Invoke();
        }
        public delegate void MissCustomCmdMsgEventHandler(string userId, int cmdId, int errCode, int missed);
        public event MissCustomCmdMsgEventHandler OnMissCustomCmdMsg;
        private void DoMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {
            OnMissCustomCmdMsg?.Invoke(userId, cmdId, errCode, missed);
        }
        public delegate void NetworkQualityEventHandler(RainTencentRTCQualityInfo localQuality, RainTencentRTCQualityInfo[] remoteQuality, uint remoteQualityCount);
        public event NetworkQualityEventHandler OnNetworkQuality;
        /// <summary>
        /// Work happens only when OnNetworkQuality has subscribers, and this callback is never
        /// forwarded to Engine. Each non-null element of the reflected type T is wrapped in
        /// RainTencentRTCQualityInfo.
        /// </summary>
        private void DoNetworkQuality<T>(T localQuality, T[] remoteQuality, uint remoteQualityCount)
        {
            if (OnNetworkQuality != null)
            {
                RainTencentRTCQualityInfo qLocal = null;
                // A null local entry stays null rather than becoming an empty wrapper.
                if (localQuality != null)
                {
                    qLocal = new RainTencentRTCQualityInfo(localQuality);
                }
                // The array length comes from remoteQualityCount, not from the source array. With
                // a count of 3 and remoteQuality null, subscribers receive three null slots; with
                // a count of 0 they get an empty array.
                var qRemote = new RainTencentRTCQualityInfo[remoteQualityCount];
                if (remoteQualityCount > 0 && remoteQuality != null)
                {
                    for (int i = 0; i < remoteQualityCount; i++)
                    {
                        // Null source entries are left as null slots, so positions stay aligned
                        // with the source array.
                        if (remoteQuality[i] != null)
                        {
                            qRemote[i] = new RainTencentRTCQualityInfo(remoteQuality[i]);
                        }
                    }
                }
                OnNetworkQuality(qLocal, qRemote, remoteQualityCount);
            }
        }
        public delegate void ErrorCodeEventHandler(TXLiteAVError errCode);
        public event ErrorCodeEventHandler OnPlayBGMBegin;
        /// <summary>
        /// Begin and complete both cast their int to TXLiteAVError and stay local to this class.
        /// </summary>
        private void DoPlayBGMBegin(int errCode)
        {
            OnPlayBGMBegin?.Invoke((TXLiteAVError)errCode);
        }
        public event ErrorCodeEventHandler OnPlayBGMComplete;
        private void DoPlayBGMComplete(int errCode)
        {
            OnPlayBGMComplete?.Invoke((TXLiteAVError)errCode);
        }
        public delegate void PlayBGMProgressEventHandler(uint progressMS, uint durationMS);
        public event PlayBGMProgressEventHandler OnPlayBGMProgress;
        private void DoPlayBGMProgress(uint progressMS, uint durationMS)
        {
            OnPlayBGMProgress?.Invoke(progressMS, durationMS);
        }
        public delegate void RecvCustomCmdMsgEventHandler(string userId, int cmdID, uint seq, byte[] msg, uint msgSize);
        public event RecvCustomCmdMsgEventHandler OnRecvCustomCmdMsg;
        /// <summary>
        /// Sender, command id, sequence number, payload and size are handed to subscribers
        /// unchanged. Custom messages are not forwarded to Engine.
        /// </summary>
        private void DoRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize)
        {
            OnRecvCustomCmdMsg?.Invoke(userId, cmdID, seq, msg, msgSize);
        }
        public delegate void RecvSEIMsgEventHandler(string userId, byte[] message, uint msgSize);
        public event RecvSEIMsgEventHandler OnRecvSEIMsg;
        private void DoRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {
            OnRecvSEIMsg?.Invoke(userId, message, msgSize);
        }
        public event UserIdEventHandler OnRemoteUserEnterRoom;
        /// <summary>
        /// Each remote entry is reported to Engine.DoUserJoined with the same user id.
        /// </summary>
        private void DoRemoteUserEnterRoom(string userId)
        {
            OnRemoteUserEnterRoom?.Invoke(userId);
            if (Engine != null)
            {
                Engine.DoUserJoined(userId);
            }
        }
        public delegate void UserReasonEventHandler(string userId, int reason);
        public event UserReasonEventHandler OnRemoteUserLeaveRoom;
        /// <summary>
        /// The leave reason goes unchanged to both the subscribers and Engine.DoUserOffline.
        /// </summary>
        private void DoRemoteUserLeaveRoom(string userId, int reason)
        {
            OnRemoteUserLeaveRoom?.Invoke(userId, reason);
            if (Engine != null)
            {
                Engine.DoUserOffline(userId, reason);
            }
        }
        /// <summary>
        /// Screen capture covered, paused and resumed stay local to this class. Only the start and
        /// stop of screen capture reach Engine.
        /// </summary>
        public event VoidEventHandler OnScreenCaptureCovered;
        private void DoScreenCaptureCovered()
        {
            OnScreenCaptureCovered?.Invoke();
        }
        public event ReasonEventHandler OnScreenCapturePaused;
        private void DoScreenCapturePaused(int reason)
        {
            OnScreenCapturePaused?.Invoke(reason);
        }
        public event ReasonEventHandler OnScreenCaptureResumed;
        private void DoScreenCaptureResumed(int reason)
        {
            OnScreenCaptureResumed?.Invoke(reason);
        }
        public event VoidEventHandler OnScreenCaptureStarted;
        private void DoScreenCaptureStarted()
        {
            OnScreenCaptureStarted?.Invoke();
            if (Engine != null)
            {
                Engine.DoScreenCaptureStarted();
            }
        }
        public event ReasonEventHandler OnScreenCaptureStoped;
        private void DoScreenCaptureStoped(int reason)
        {
            OnScreenCaptureStoped?.Invoke(reason);
            if (Engine != null)
            {
                // The stop reason is passed to the engine as the same int the subscribers
                // received.
                Engine.DoScreenCaptureStoped(reason);
            }
        }
        public event VoidEventHandler OnSendFirstLocalAudioFrame;
        private void DoSendFirstLocalAudioFrame()
        {
            OnSendFirstLocalAudioFrame?.Invoke();
            if (Engine != null)
            {
                // Both first-local-frame callbacks, audio here and video below, are forwarded to
                // the engine.
                Engine.DoSendFirstLocalAudioFrame();
            }
        }
        public delegate void SendFirstLocalVideoFrameEventHandler(TRTCVideoStreamType streamType);
        public event SendFirstLocalVideoFrameEventHandler OnSendFirstLocalVideoFrame;
        /// <summary>
        /// Same split as the first remote video frame: the enum goes to subscribers and the raw int
        /// goes to the engine.
        /// </summary>
        private void DoSendFirstLocalVideoFrame(int streamType)
        {
            OnSendFirstLocalVideoFrame?.Invoke((TRTCVideoStreamType)streamType);
            if (Engine != null)
            {
                Engine.DoSendFirstLocalVideoFrame(streamType);
            }
        }
        public delegate void IntErrorMsgEventHandler(int errCode, string errMsg);
        public event IntErrorMsgEventHandler OnSetMixTranscodingConfig;
        /// <summary>
        /// Mix transcoding, CDN and publishing results keep errCode as a plain int rather than
        /// TXLiteAVError, and none of them reach Engine.
        /// </summary>
        private void DoSetMixTranscodingConfig(int errCode, string errMsg)
        {
            OnSetMixTranscodingConfig?.Invoke(errCode, errMsg);
        }
        public delegate void SpeedTestEventHandler(RainTencentRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);
        public event SpeedTestEventHandler OnSpeedTest;
        /// <summary>
        /// A null result drops the callback entirely, so subscribers never see a null wrapper. The
        /// finished and total counts are passed through as given, and nothing goes to Engine.
        /// </summary>
        private void DoSpeedTest<T>(T currentResult, uint finishedCount, uint totalCount)
        {
            if (currentResult != null)
            {
                OnSpeedTest?.Invoke(new RainTencentRTCSpeedTestResult(currentResult), finishedCount, totalCount);
            }
        }
        public event IntErrorMsgEventHandler OnStartPublishCDNStream;
        private void DoStartPublishCDNStream(int errCode, string errMsg)
        {
            OnStartPublishCDNStream?.Invoke(errCode, errMsg);
        }
        public event IntErrorMsgEventHandler OnStartPublishing;
        private void DoStartPublishing(int errCode, string errMsg)
        {
            OnStartPublishing?.Invoke(errCode, errMsg);
        }
        public delegate void StatisticsEventHandler(RainTencentRTCStatistics statis);
        public event StatisticsEventHandler OnStatistics;
        /// <summary>
        /// Same null rule as the speed test: no event is raised when the reflected statistics
        /// object is null.
        /// </summary>
        private void DoStatistics<T>(T statis)
        {
            if (statis != null)
            {
                OnStatistics?.Invoke(new RainTencentRTCStatistics(statis));
            }
        }
        public event IntErrorMsgEventHandler OnStopPublishCDNStream;
        private void DoStopPublishCDNStream(int errCode, string errMsg)
        {
            OnStopPublishCDNStream?.Invoke(errCode, errMsg);
        }
        public event IntErrorMsgEventHandler OnStopPublishing;
        private void DoStopPublishing(int errCode, string errMsg)
        {
            OnStopPublishing?.Invoke(errCode, errMsg);
        }
        public event ErrorMsgEventHandler OnSwitchRole;
        /// <summary>
        /// Role switch results are cast to TXLiteAVError and are not forwarded.
        /// </summary>
        private void DoSwitchRole(int errCode, string errMsg)
        {
            OnSwitchRole?.Invoke((TXLiteAVError)errCode, errMsg);
        }
        public delegate void VolumeEventHandler(uint volume);
        public event VolumeEventHandler OnTestMicVolume;
        /// <summary>
        /// Subscribers keep the uint value, while the engine receives it through an int cast.
        /// Values up to int.MaxValue arrive unchanged.
        /// </summary>
        private void DoTestMicVolume(uint volume)
        {
            OnTestMicVolume?.Invoke(volume);
            if (Engine != null)
            {
                Engine.DoTestMicVolume((int)volume);
            }
        }
        public event VolumeEventHandler OnTestSpeakerVolume;
        private void DoTestSpeakerVolume(uint volume)
        {
            OnTestSpeakerVolume?.Invoke(volume);
            if (Engine != null)
            {
                Engine.DoTestSpeakerVolume((int)volume);
            }
        }
        public event VoidEventHandler OnTryToReconnect;
        /// <summary>
        /// Reconnect attempts reach subscribers only; among the connection callbacks, only loss is
        /// forwarded.
        /// </summary>
        private void DoTryToReconnect()
        {
            OnTryToReconnect?.Invoke();
        }
        public delegate void UserAvailableEventHandler(string userId, bool available);
        public event UserAvailableEventHandler OnUserAudioAvailable;
        /// <summary>
        /// Audio availability is forwarded to the engine as the remote audio state, using the same
        /// flag.
        /// </summary>
        private void DoUserAudioAvailable(string userId, bool available)
        {
            OnUserAudioAvailable?.Invoke(userId, available);
            if (Engine != null)
            {
                Engine.DoRemoteAudioStateChanged(userId, available);
            }
        }
        public event UserAvailableEventHandler OnUserSubStreamAvailable;
        /// <summary>
        /// Sub-stream availability reaches subscribers only.
        /// </summary>
        private void DoUserSubStreamAvailable(string userId, bool available)
        {
            OnUserSubStreamAvailable?.Invoke(userId, available);
        }
        public event UserAvailableEventHandler OnUserVideoAvailable;
        /// <summary>
        /// One callback drives two engine calls with opposite flags. For example, available true
        /// gives DoRemoteVideoStateChanged(userId, true) and then DoUserMuteVideo(userId, false).
        /// </summary>
        private void DoUserVideoAvailable(string userId, bool available)
        {
            OnUserVideoAvailable?.Invoke(userId, available);
            if (Engine != null)
            {
                Engine.DoRemoteVideoStateChanged(userId, available);
                Engine.DoUserMuteVideo(userId, !available);
            }
        }
        public delegate void UserVoiceVolumeEventHandler(RainTencentRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume);
        public event UserVoiceVolumeEventHandler OnUserVoiceVolume;
        /// <summary>
        /// Unlike network quality, wrapping runs when there are subscribers or an Engine, because
        /// the engine path reads the wrapped array too. The array length follows userVolumesCount,
        /// with null slots wherever the source entry is null.
        /// </summary>
        private void DoUserVoiceVolume<T>(T[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
            if (OnUserVoiceVolume != null || Engine != null)
            {
                var volumes = new RainTencentRTCVolumeInfo[userVolumesCount];
                if (userVolumesCount > 0 && userVolumes != null)
                {
                    for (int i = 0; i < userVolumesCount; i++)
                    {
                        if (userVolumes[i] != null)
                        {
                            volumes[i] = new RainTencentRTCVolumeInfo(userVolumes[i]);
                        }
                    }
                }
                OnUserVoiceVolume?.Invoke(volumes, userVolumesCount, totalVolume);
                if (Engine != null)
                {
                    var infos = new List<RainRtcVolumeInfo>();
                    if (volumes.Length > 0)
                    {
                        for (int i = 0; i < volumes.Length; i++)
                        {
                            // The engine list drops named users whose volume is 0 but keeps every
                            // entry whose UserId is null or empty, whatever its volume. For
                            // example, entries ("a", 0), ("b", 35) and ("", 0) yield ("b", 35) and
                            // ("", 0). Null slots are skipped.
                            if (volumes[i] != null && (volumes[i].Volume > 0 || string.IsNullOrEmpty(volumes[i].UserId)))
                            {
                                infos.Add(new RainRtcVolumeInfo(volumes[i].UserId, volumes[i].Volume));
                            }
                        }
                    }
                    // The count passed is the size of the filtered list, not userVolumesCount, and
                    // totalVolume is cast to int. In the example above the engine gets a count of
                    // 2.
                    Engine.DoAudioVolumeIndication(infos.ToArray(), (uint)infos.Count, (int)totalVolume);
                }
            }
        }
        public delegate void WarningEventHandler(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg);
        public event WarningEventHandler OnWarning;
        /// <summary>
        /// Same split as OnError: the IntPtr goes to subscribers only, and the engine gets the int
        /// code and message. The code is cast to TXLiteAVWarning only for subscribers.
        /// </summary>
        private void DoWarning(int warningCode, string warningMsg, IntPtr arg)
        {
            OnWarning?.Invoke((TXLiteAVWarning)warningCode, warningMsg, arg);
            if (Engine != null)
            {
                Engine.DoWarning(warningCode, warningMsg);
            }
        }
        public event ErrorMsgEventHandler OnSwitchRoom;
        /// <summary>
        /// Room switch results are cast to TXLiteAVError and are not forwarded.
        /// </summary>
        private void DoSwitchRoom(int errCode, string errMsg)
        {
            OnSwitchRoom?.Invoke((TXLiteAVError)errCode, errMsg);
        }
        /// <summary>
        /// Capture and playout device volume changes reach both the subscribers and Engine, with
        /// the same uint volume and muted flag and no conversion.
        /// </summary>
        public delegate void AudioDeviceVolumeChangedEventHandler(uint volume, bool muted);
        public event AudioDeviceVolumeChangedEventHandler OnAudioDeviceCaptureVolumeChanged;
        private void DoAudioDeviceCaptureVolumeChanged(uint volume, bool muted)
        {
            OnAudioDeviceCaptureVolumeChanged?.Invoke(volume, muted);
            if (Engine != null)
            {
                Engine.DoAudioDeviceCaptureVolumeChanged(volume, muted);
            }
        }
        public event AudioDeviceVolumeChangedEventHandler OnAudioDevicePlayoutVolumeChanged;
        private void DoAudioDevicePlayoutVolumeChanged(uint volume, bool muted)
        {
            OnAudioDevicePlayoutVolumeChanged?.Invoke(volume, muted);
            if (Engine != null)
            {
                Engine.DoAudioDevicePlayoutVolumeChanged(volume, muted);
            }
        }
        #endregion end engine events
    }
}
