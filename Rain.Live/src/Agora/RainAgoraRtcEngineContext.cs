/*
 * Wraps the Agora SDK's engine-context object, which is created by reflection from its type name,
 * and re-raises its callbacks as typed .NET events. The public constructor builds the SDK object
 * from an app id, a native context pointer and an area code. InitEvents then attaches one private
 * Do* method to each SDK event through EventHelper. Each Do* method raises the matching public
 * event, casting raw ints to this library's enums where needed. When Engine is set, many of them
 * also forward a simplified notification to that RainAgoraRtcEngine. Dispose detaches Engine,
 * clears handlers, then disposes the SDK object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ConstrainedExecution;

namespace Rain.Live.Agora
{
    public class RainAgoraRtcEngineContext : IDisposable
    {
        /// <summary>
        /// Type name resolved through RainLiveUtils; the private constructor throws
        /// NotSupportedException when it does not resolve.
        /// </summary>
        private const string CLASSNAME = "Rain.Agora.AgoraRtcEngineContext";

        #region The Basic Member for Object which is defined by Agora SDK

        /// <summary>
        /// SDK object, assigned only by the public constructor after the type check; it is null
        /// after Dispose, and every property checks for that.
        /// </summary>
        private object _instance;

        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// Captured in the private constructor before _instance exists, so InitEvents and the
        /// properties reuse this type without repeating the lookup.
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        /// <summary>
        /// Engine is cleared first, so any callback that arrives during teardown no longer reaches
        /// RainAgoraRtcEngine. Handlers are cleared before the SDK object's own Dispose runs. Any
        /// exception is swallowed, which leaves _instance set if the SDK Dispose throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Engine = null;
                if (_instance != null)
                {
                    ClearEvents();
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Optional back-reference assigned from outside this file; while it is null, the Do*
        /// methods only raise this class's events and skip forwarding to the engine.
        /// </summary>
        internal RainAgoraRtcEngine Engine { get; set; }
        internal object Instance { get { return _instance; } }

        /// <summary>
        /// Holds the shared check that the SDK assembly and type are available, without creating
        /// the SDK object; the public constructor chains to it.
        /// </summary>
        private RainAgoraRtcEngineContext()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            this.CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Creates the SDK object and then subscribes its events, in that order, because InitEvents
        /// does nothing while _instance is null.
        /// </summary>
        public RainAgoraRtcEngineContext(string appId, IntPtr context, AreaCode areaCode)
            : this()
		{
            // AreaCode.Global is encoded as UInt32.MaxValue for the SDK, and any other value is
            // passed as its numeric enum value; the AreaCode getter reverses this mapping.
            UInt32 uAreaCode = UInt32.MaxValue;
            if (areaCode != AreaCode.Global) {
                uAreaCode = (UInt32)areaCode;
            }
            // Activator must find an SDK constructor that accepts (string, IntPtr, UInt32) in this
            // order; a mismatch shows up here as a reflection exception rather than as a compile
            // error.
            this._instance = Activator.CreateInstance(ReflectedType, new object[] { appId, context, uAreaCode });
            InitEvents();

		}

        /// <summary>
        /// Each call pairs an SDK event name with the name of a private method on this object, so
        /// renaming a Do* method breaks its binding without any compiler error. The five
        /// registrations with a trailing type argument target the generic handlers, which receive
        /// SDK objects rather than plain values.
        /// </summary>
        private void InitEvents()
        {
            if (_instance != null)
            {
                EventHelper.AddEventHandler(CurReflectedType, "OnJoinChannelSuccess", _instance, this, "DoJoinChannelSuccess");
                EventHelper.AddEventHandler(CurReflectedType, "OnRejoinChannelSuccess", _instance, this, "DoRejoinChannelSuccess");
                EventHelper.AddEventHandler(CurReflectedType, "OnWarning", _instance, this, "DoWarning");
                EventHelper.AddEventHandler(CurReflectedType, "OnError", _instance, this, "DoError");
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioQuality", _instance, this, "DoAudioQuality");
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioVolumeIndication", _instance, this, "DoAudioVolumeIndication", RainAgoraAudioVolumeInfos.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnLeaveChannel", _instance, this, "DoLeaveChannel",RainAgoraRtcStats.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnRtcStats", _instance, this, "DoRtcStats", RainAgoraRtcStats.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioDeviceStateChanged", _instance, this, "DoAudioDeviceStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnVideoDeviceStateChanged", _instance, this, "DoVideoDeviceStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnNetworkQuality", _instance, this, "DoNetworkQuality");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstLocalVideoFrame", _instance, this, "DoFirstLocalVideoFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstRemoteVideoFrame", _instance, this, "DoFirstRemoteVideoFrame");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstLocalVideoFramePublished", _instance, this, "DoFirstLocalVideoFramePublished");
                EventHelper.AddEventHandler(CurReflectedType, "OnFirstLocalAudioFramePublished", _instance, this, "DoFirstLocalAudioFramePublished");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserJoined", _instance, this, "DoUserJoined");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserOffline", _instance, this, "DoUserOffline");
                EventHelper.AddEventHandler(CurReflectedType, "OnUserMuteVideo", _instance, this, "DoUserMuteVideo");
                EventHelper.AddEventHandler(CurReflectedType, "OnApiCallExecuted", _instance, this, "DoApiCallExecuted");
                EventHelper.AddEventHandler(CurReflectedType, "OnLocalVideoStats", _instance, this, "DoLocalVideoStats", RainAgoraLocalVideoStats.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnRemoteVideoStats", _instance, this, "DoRemoteVideoStats", RainAgoraRemoteVideoStats.ReflectedType);
                EventHelper.AddEventHandler(CurReflectedType, "OnConnectionLost", _instance, this, "DoConnectionLost");
                EventHelper.AddEventHandler(CurReflectedType, "OnLastmileQuality", _instance, this, "DoLastmileQuality");
                EventHelper.AddEventHandler(CurReflectedType, "OnRtmpStreamingStateChanged", _instance, this, "DoRtmpStreamingStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnTranscodingUpdated", _instance, this, "DoTranscodingUpdated");
                EventHelper.AddEventHandler(CurReflectedType, "OnLocalAudioStateChanged", _instance, this, "DoLocalAudioStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnLocalVideoStateChanged", _instance, this, "DoLocalVideoStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnRemoteAudioStateChanged", _instance, this, "DoRemoteAudioStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnRemoteVideoStateChanged", _instance, this, "DoRemoteVideoStateChanged");
                EventHelper.AddEventHandler(CurReflectedType, "OnActiveSpeaker", _instance, this, "DoActiveSpeaker");
                EventHelper.AddEventHandler(CurReflectedType, "OnAudioDeviceVolumeChanged", _instance, this, "DoAudioDeviceVolumeChanged");
            }
        }

        /// <summary>
        /// Passes this wrapper's own type and instance, so the public events declared below are
        /// cleared, using the same names as InitEvents; Dispose calls it only while _instance is
        /// still set.
        /// </summary>
        internal void ClearEvents()
        {
            var curType = this.GetType();
            EventHelper.ClearEventHandler(curType, "OnJoinChannelSuccess", this);
            EventHelper.ClearEventHandler(curType, "OnRejoinChannelSuccess", this);
            EventHelper.ClearEventHandler(curType, "OnWarning", this);
            EventHelper.ClearEventHandler(curType, "OnError", this);
            EventHelper.ClearEventHandler(curType, "OnAudioQuality", this);
            EventHelper.ClearEventHandler(curType, "OnAudioVolumeIndication", this);
            EventHelper.ClearEventHandler(curType, "OnLeaveChannel", this);
            EventHelper.ClearEventHandler(curType, "OnRtcStats", this);
            EventHelper.ClearEventHandler(curType, "OnAudioDeviceStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnVideoDeviceStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnNetworkQuality", this);
            EventHelper.ClearEventHandler(curType, "OnFirstLocalVideoFrame", this);
            EventHelper.ClearEventHandler(curType, "OnFirstRemoteVideoFrame", this);
            EventHelper.ClearEventHandler(curType, "OnFirstLocalVideoFramePublished", this);
            EventHelper.ClearEventHandler(curType, "OnFirstLocalAudioFramePublished", this);
            EventHelper.ClearEventHandler(curType, "OnUserJoined", this);
            EventHelper.ClearEventHandler(curType, "OnUserOffline", this);
            EventHelper.ClearEventHandler(curType, "OnUserMuteVideo", this);
            EventHelper.ClearEventHandler(curType, "OnApiCallExecuted", this);
            EventHelper.ClearEventHandler(curType, "OnLocalVideoStats", this);
            EventHelper.ClearEventHandler(curType, "OnRemoteVideoStats", this);
            EventHelper.ClearEventHandler(curType, "OnConnectionLost", this);
            EventHelper.ClearEventHandler(curType, "OnLastmileQuality", this);
            EventHelper.ClearEventHandler(curType, "OnRtmpStreamingStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnTranscodingUpdated", this);
            EventHelper.ClearEventHandler(curType, "OnLocalAudioStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnLocalVideoStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnRemoteAudioStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnRemoteVideoStateChanged", this);
            EventHelper.ClearEventHandler(curType, "OnActiveSpeaker", this);
            EventHelper.ClearEventHandler(curType, "OnAudioDeviceVolumeChanged", this);
        }

        /// <summary>
        /// Like Context and AreaCode, this forwards to the SDK property of the same name and throws
        /// ObjectDisposedException once Dispose has cleared _instance.
        /// </summary>
        public string AppId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                return (string)CurReflectedType.InvokeMember("AppId", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("AppId", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        public IntPtr Context
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                // The boxed result is unboxed directly to IntPtr, so the SDK property must return
                // exactly that type.
                return (IntPtr)CurReflectedType.InvokeMember("Context", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Context", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        public AreaCode AreaCode
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                // The SDK stores the area as a UInt32. UInt32.MaxValue maps back to
                // AreaCode.Global and anything else is cast to AreaCode; for example, a stored 1
                // returns (AreaCode)1 even if no member has that value.
                UInt32 uAreaCode = (UInt32)CurReflectedType.InvokeMember("AreaCode", BindingFlags.GetProperty, null, _instance, null);
                AreaCode areaCode = AreaCode.Global;
                if (uAreaCode != UInt32.MaxValue) {
                    areaCode = (AreaCode)uAreaCode;
                }
                return areaCode;
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcEngineContext", "Object is disposed.");
                }
                // Uses the same encoding as the constructor: Global becomes UInt32.MaxValue before
                // it reaches the SDK.
                UInt32 uAreaCode = UInt32.MaxValue;
                if (value != AreaCode.Global) {
                    uAreaCode = (UInt32)value;
                }
                CurReflectedType.InvokeMember("AreaCode", BindingFlags.SetProperty, null, _instance, new object[] { uAreaCode });
            }
        }
        #region Event Handler

        #region Handler Define

        /// <summary>
        /// The public delegates use this library's enums and wrapper types where the SDK callbacks
        /// deliver ints or SDK objects; the Do* methods below make that conversion.
        /// </summary>
        public delegate void JoinChannelSuccessEventHandler(string channel, UInt32 uid, int elapsed);
        public event JoinChannelSuccessEventHandler OnJoinChannelSuccess;
        /// <summary>
        /// Uses the same delegate as the join event, so subscribers receive channel, uid and
        /// elapsed in the same order.
        /// </summary>
        public event JoinChannelSuccessEventHandler OnRejoinChannelSuccess;

        public delegate void WarnHandler(WarnCodeType warn, string msg);
        public event WarnHandler OnWarning;

        public delegate void ErrorHandler(ErroeCodeType err, string msg);
        public event ErrorHandler OnError;

        public delegate void AudioQualityEventHandler(UInt32 uid, int quality, UInt16 delay, UInt16 lost);
        public event AudioQualityEventHandler OnAudioQuality;

        public delegate void AudioVolumeIndicationEventHandler(RainAgoraAudioVolumeInfos speakers, UInt32 speakerNumber, int totalVolume);
        public event AudioVolumeIndicationEventHandler OnAudioVolumeIndication;

        /// <summary>
        /// Serves both leave-channel and periodic stats; DoLeaveChannel and DoRtcStats wrap the SDK
        /// stats object in RainAgoraRtcStats before raising.
        /// </summary>
        public delegate void RtcStatsEventHandler(RainAgoraRtcStats stat);
        public event RtcStatsEventHandler OnLeaveChannel;
        public event RtcStatsEventHandler OnRtcStats;

        public delegate void DeviceStateEventHandler(string deviceId, MediaDeviceType deviceType, MediaDeviceStateType deviceState);
        public event DeviceStateEventHandler OnAudioDeviceStateChanged;
        public event DeviceStateEventHandler OnVideoDeviceStateChanged;

        public delegate void NetworkQualityEventHandler(UInt32 uid, int txQuality, int rxQuality);
        public event NetworkQualityEventHandler OnNetworkQuality;

        public delegate void LocalVideoFrameEventHandler(int width, int height, int elapsed);
        public event LocalVideoFrameEventHandler OnFirstLocalVideoFrame;

        public delegate void RemoteVideoFrameEventHandler(UInt32 uid, int width, int height, int elapsed);
        public event RemoteVideoFrameEventHandler OnFirstRemoteVideoFrame;

        public delegate void LocalFramePublishedEventHandler(int elapsed);
        public event LocalFramePublishedEventHandler OnFirstLocalVideoFramePublished;
        public event LocalFramePublishedEventHandler OnFirstLocalAudioFramePublished;


        public delegate void UserJoinedEventHandler(UInt32 uid, int elapsed);
        public event UserJoinedEventHandler OnUserJoined;

        public delegate void UserOfflineEventHandler(UInt32 uid, UserOfflineReasonType reason);
        public event UserOfflineEventHandler OnUserOffline;

        public delegate void UserMuteEventHandler(UInt32 uid, bool muted);
        public event UserMuteEventHandler OnUserMuteVideo;

        public delegate void ApiCallExecutedEventHandler(ErroeCodeType err, string api, string result);
        public event ApiCallExecutedEventHandler OnApiCallExecuted;

        public delegate void LocalVideoStatsEventHandler(RainAgoraLocalVideoStats stats);
        public delegate void RemoteVideoStatsEventHandler(RainAgoraRemoteVideoStats stats);
        public event LocalVideoStatsEventHandler OnLocalVideoStats;
        public event RemoteVideoStatsEventHandler OnRemoteVideoStats;

        /// <summary>
        /// Parameterless delegate shared by OnConnectionLost and OnTranscodingUpdated.
        /// </summary>
        public delegate void VoidEventHandler();
        public event VoidEventHandler OnConnectionLost;

        public delegate void LastmileQualityEventHandler(int quality);
        public event LastmileQualityEventHandler OnLastmileQuality;

        public delegate void RtmpStreamingStateChangedEventHandler(string url, RtmpStreamPublishState state, RtmpStreamPublishError errCode);
        public event RtmpStreamingStateChangedEventHandler OnRtmpStreamingStateChanged;
        public event VoidEventHandler OnTranscodingUpdated;


        public delegate void LocalAudioStateChangedEventHandler(LocalAudioStreamState state, LocalAudioStreamError error);
        public event LocalAudioStateChangedEventHandler OnLocalAudioStateChanged;
        public delegate void LocalVideoStateChangedEventHandler(LocalVideoStreamState state, LocalVideoStreamError error);
        public event LocalVideoStateChangedEventHandler OnLocalVideoStateChanged;

        public delegate void RemoteAudioStateChangedEventHandler(UInt32 uid, RemoteAudioState state, RemoteAudioStateReason reason, int elapsed);
        public event RemoteAudioStateChangedEventHandler OnRemoteAudioStateChanged;
        public delegate void RemoteVideoStateChangedEventHandler(UInt32 uid, RemoteVideoState state, RemoteVideoStateReason reason, int elapsed);
        public event RemoteVideoStateChangedEventHandler OnRemoteVideoStateChanged;

        public delegate void UIdEventHandler(UInt32 uid);
        public event UIdEventHandler OnActiveSpeaker;

        public delegate void AudioDeviceVolumeChangedEventHandler(MediaDeviceType deviceType, int volume, bool muted);
        public event AudioDeviceVolumeChangedEventHandler OnAudioDeviceVolumeChanged;

        #endregion

        #region Event
        /// <summary>
        /// Raises the public event with the SDK values unchanged, then notifies Engine without
        /// arguments. In every Do* method that does both, the public event fires before Engine is
        /// notified.
        /// </summary>
        private void DoJoinChannelSuccess(string channel, UInt32 uid, int elapsed)
        {
            if (OnJoinChannelSuccess != null)
            {
                OnJoinChannelSuccess(channel, uid, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoJoinChannelSuccess();
            }
        }

        private void DoRejoinChannelSuccess(string channel, UInt32 uid, int elapsed)
        {
            if (OnRejoinChannelSuccess != null)
            {
                OnRejoinChannelSuccess(channel, uid, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoRejoinChannelSuccess();
            }
        }

        /// <summary>
        /// The raw int is cast to WarnCodeType for the public event but passed to Engine unchanged.
        /// </summary>
        private void DoWarning(int warn, string msg)
        {
            if (OnWarning != null)
            {
                OnWarning((WarnCodeType)warn, msg);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoWarning(warn, msg);
            }
        }

        /// <summary>
        /// Same split as DoWarning: subscribers get ErroeCodeType, while Engine gets the raw int.
        /// </summary>
        private void DoError(int err, string msg)
        {
            if (OnError != null)
            {
                OnError((ErroeCodeType)err, msg);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoError(err, msg);
            }
        }

        /// <summary>
        /// Audio quality reports reach only public subscribers and are not forwarded to Engine.
        /// </summary>
        private void DoAudioQuality(UInt32 uid, int quality, UInt16 delay, UInt16 lost)
        {
            if (OnAudioQuality != null)
            {
                OnAudioQuality(uid, quality, delay, lost);
            }
        }

        /// <summary>
        /// T is the SDK's speaker collection type. It is wrapped once in RainAgoraAudioVolumeInfos,
        /// and that single wrapper feeds both the public event and the Engine conversion.
        /// </summary>
        private void DoAudioVolumeIndication<T>(T speakers, UInt32 speakerNumber, int totalVolume)
        {
            var selfSpeakers = new RainAgoraAudioVolumeInfos(speakers, true);
            if (OnAudioVolumeIndication != null)
            {
                OnAudioVolumeIndication(selfSpeakers, speakerNumber, totalVolume);
            }
            //Engine's event
            if (Engine != null)
            {
                // Stays null unless an entry with uid 0 is present, so the mic and speaker test
                // callbacks below fire only when that entry appears in the report.
                UInt32? myVolumeValue = null;
                var infos = new List<RainRtcVolumeInfo>();
                if (selfSpeakers != null && selfSpeakers.Count > 0)
                {
                    UInt32 volume = 0;
                    for (int i = 0; i < selfSpeakers.Count; i++)
                    {
                        if (selfSpeakers[i] != null)
                        {
                            // The uid-0 entry is added with a null id. When its Vad is 0, its
                            // volume is reported as 0 whatever the measured level.
                            if (selfSpeakers[i].UId == 0)
                            {
                                //Local                                
                                if (selfSpeakers[i].Vad == 0)
                                {
                                    infos.Add(new RainRtcVolumeInfo(null, 0));
                                    myVolumeValue = 0;
                                }
                                else
                                {
                                    // Scales the 0–255 level to 0–100 and truncates: Volume 255
                                    // gives 100, 128 gives 50, and 1 gives 0.
                                    volume = (UInt32)((float)selfSpeakers[i].Volume * 100.0F / 255.0F);
                                    infos.Add(new RainRtcVolumeInfo(null, volume));
                                    myVolumeValue = volume;
                                }
                            }
                            else
                            {
                                volume = (UInt32)((float)selfSpeakers[i].Volume * 100.0F / 255.0F);
                                // Entries with other uids use the uid as a decimal string id and
                                // are scaled the same way, but Vad never zeroes them.
                                infos.Add(new RainRtcVolumeInfo(selfSpeakers[i].UId.ToString(), volume));
                            }
                        }
                    }
                }
                // The count passed is the number of non-null entries converted, not speakerNumber.
                // totalVolume is scaled like the individual volumes; for example, 51 becomes 20.
                Engine.DoAudioVolumeIndication(infos.ToArray(), (UInt32)infos.Count, (int)((float)totalVolume * 100.0F / 255.0F));
                if (myVolumeValue != null)
                {
                    // Both test flags can be true at once, and then the same uid-0 volume feeds
                    // both test callbacks.
                    if (Engine._TestingMic) { Engine.DoTestMicVolume((int)(myVolumeValue.Value)); }
                    if (Engine._TestingSpeaker) { Engine.DoTestSpeakerVolume((int)(myVolumeValue.Value)); }
                }
            }
        }

        /// <summary>
        /// The public event is skipped when the SDK passes null stats, but Engine is still notified
        /// that the channel was left.
        /// </summary>
        private void DoLeaveChannel<T>(T stat)
        {
            if (OnLeaveChannel != null && stat != null)
            {
                OnLeaveChannel(new RainAgoraRtcStats(stat));
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoLeaveChannel();
            }
        }

        /// <summary>
        /// Each callback wraps the stats in a new RainAgoraRtcStats, and the stats are not
        /// forwarded to Engine.
        /// </summary>
        private void DoRtcStats<T>(T stat)
        {
            if (OnRtcStats != null && stat != null)
            {
                OnRtcStats(new RainAgoraRtcStats(stat));
            }
        }

        /// <summary>
        /// The ints are cast to MediaDeviceType and MediaDeviceStateType without range checks, so
        /// unknown SDK values arrive as unnamed enum values; device state changes are not forwarded
        /// to Engine.
        /// </summary>
        private void DoAudioDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
            if (OnAudioDeviceStateChanged != null)
            {
                OnAudioDeviceStateChanged(deviceId, (MediaDeviceType)deviceType, (MediaDeviceStateType)deviceState);
            }
        }

        private void DoVideoDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
            if (OnVideoDeviceStateChanged != null)
            {
                OnVideoDeviceStateChanged(deviceId, (MediaDeviceType)deviceType, (MediaDeviceStateType)deviceState);
            }
        }

        private void DoNetworkQuality(UInt32 uid, int txQuality, int rxQuality)
        {
            if (OnNetworkQuality != null)
            {
                OnNetworkQuality(uid, txQuality, rxQuality);
            }
        }

        /// <summary>
        /// Engine receives the local first frame as a null id with 0 as the second argument; the
        /// remote variant below passes the uid string instead.
        /// </summary>
        private void DoFirstLocalVideoFrame(int width, int height, int elapsed)
        {
            if (OnFirstLocalVideoFrame != null)
            {
                OnFirstLocalVideoFrame(width, height, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoFirstVideoFrame(null, 0, width, height);
            }
        }

        private void DoFirstRemoteVideoFrame(UInt32 uid, int width, int height, int elapsed)
        {
            if (OnFirstRemoteVideoFrame != null)
            {
                OnFirstRemoteVideoFrame(uid, width, height, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoFirstVideoFrame(uid.ToString(), 0, width, height);
            }
        }

        /// <summary>
        /// Engine receives a fixed 0 here rather than the elapsed time.
        /// </summary>
        private void DoFirstLocalVideoFramePublished(int elapsed)
        {
            if (OnFirstLocalVideoFramePublished != null)
            {
                OnFirstLocalVideoFramePublished(elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoSendFirstLocalVideoFrame(0);
            }
        }

        private void DoFirstLocalAudioFramePublished(int elapsed)
        {
            if (OnFirstLocalAudioFramePublished != null)
            {
                OnFirstLocalAudioFramePublished(elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoSendFirstLocalAudioFrame();
            }
        }

        /// <summary>
        /// Uids are converted to decimal strings for Engine, so 12345 becomes "12345", while the
        /// public event keeps the numeric uid.
        /// </summary>
        private void DoUserJoined(UInt32 uid, int elapsed)
        {
            if (OnUserJoined != null)
            {
                OnUserJoined(uid, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoUserJoined(uid.ToString());
            }
        }

        /// <summary>
        /// Subscribers get the reason as UserOfflineReasonType, while Engine gets the raw int.
        /// </summary>
        private void DoUserOffline(UInt32 uid, int reason)
        {
            if (OnUserOffline != null)
            {
                OnUserOffline(uid, (UserOfflineReasonType)reason);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoUserOffline(uid.ToString(), reason);
            }
        }

        private void DoUserMuteVideo(UInt32 uid, bool muted)
        {
            if (OnUserMuteVideo != null)
            {
                OnUserMuteVideo(uid, muted);
            }
            //Engine's event
            if (Engine != null)
            {
                Engine.DoUserMuteVideo(uid.ToString(), muted);
            }
        }

        /// <summary>
        /// Reaches public subscribers only, with err cast to ErroeCodeType.
        /// </summary>
        private void DoApiCallExecuted(int err, string api, string result)
        {
            if (OnApiCallExecuted != null)
            {
                OnApiCallExecuted((ErroeCodeType)err, api, result);
            }
        }

        /// <summary>
        /// Local and remote video stats reach only public subscribers. Each is wrapped in a new
        /// object and skipped when the SDK passes null.
        /// </summary>
        private void DoLocalVideoStats<T>(T stats)
        {
            if (OnLocalVideoStats != null && stats != null)
            {
                OnLocalVideoStats(new RainAgoraLocalVideoStats(stats));
            }
        }

        private void DoRemoteVideoStats<T>(T stats)
        {
            if (OnRemoteVideoStats != null && stats != null)
            {
                OnRemoteVideoStats(new RainAgoraRemoteVideoStats(stats));
            }
        }

        /// <summary>
        /// Subscribers are notified before Engine, and neither receives any arguments.
        /// </summary>
        private void DoConnectionLost()
        {
            if (OnConnectionLost != null)
            {
                OnConnectionLost();
            }

            //Engine's event
            if (Engine != null)
            {
                Engine.DoConnectionLost();
            }
        }

        /// <summary>
        /// Reaches public subscribers only, with the quality value unchanged.
        /// </summary>
        private void DoLastmileQuality(int quality)
        {
            if (OnLastmileQuality != null)
            {
                OnLastmileQuality(quality);
            }
        }

        /// <summary>
        /// RTMP and transcoding callbacks reach only public subscribers, with the state and error
        /// ints cast to the RTMP enums.
        /// </summary>
        private void DoRtmpStreamingStateChanged(string url, int state, int errCode)
        {
            if (OnRtmpStreamingStateChanged != null)
            {
                OnRtmpStreamingStateChanged(url, (RtmpStreamPublishState)state, (RtmpStreamPublishError)errCode);
            }
        }

        private void DoTranscodingUpdated()
        {
            if (OnTranscodingUpdated != null)
            {
                OnTranscodingUpdated();
            }
        }


        /// <summary>
        /// Maps the SDK state to Engine's mute flag: Encoding or Recording means unmuted, and
        /// Failed or Stopped means muted. Any other state, and the error value, leave Engine
        /// untouched.
        /// </summary>
        private void DoLocalAudioStateChanged(int state, int error)
        {
            if (OnLocalAudioStateChanged != null)
            {
                OnLocalAudioStateChanged((LocalAudioStreamState)state, (LocalAudioStreamError)error);
            }
            //Engine's event
            if (Engine != null)
            {
                switch (state)
                {
                    case (int)LocalAudioStreamState.Encoding:
                    case (int)LocalAudioStreamState.Recording:
                        Engine.DoMuteLocalAudio(false);
                        break;
                    case (int)LocalAudioStreamState.Failed:
                    case (int)LocalAudioStreamState.Stopped:
                        Engine.DoMuteLocalAudio(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Same scheme for video: Capturing or Encoding means unmuted, Failed or Stopped means
        /// muted, and other states are not forwarded.
        /// </summary>
        private void DoLocalVideoStateChanged(int state, int error)
        {
            if (OnLocalVideoStateChanged != null)
            {
                OnLocalVideoStateChanged((LocalVideoStreamState)state, (LocalVideoStreamError)error);
            }
            //Engine's event
            if (Engine != null)
            {
                switch (state)
                {
                    case (int)LocalVideoStreamState.Capturing:
                    case (int)LocalVideoStreamState.Encoding:
                        Engine.DoMuteLocalVideo(false);
                        break;
                    case (int)LocalVideoStreamState.Failed:
                    case (int)LocalVideoStreamState.Stopped:
                        Engine.DoMuteLocalVideo(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Engine is told audio is off for Stopped and on for Starting or Decoding. Other states,
        /// along with the reason and elapsed values, are not forwarded.
        /// </summary>
        private void DoRemoteAudioStateChanged(UInt32 uid, int state, int reason, int elapsed)
        {
            if (OnRemoteAudioStateChanged != null)
            {
                OnRemoteAudioStateChanged(uid, (RemoteAudioState)state, (RemoteAudioStateReason)reason, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                switch (state)
                {
                    case (int)RemoteAudioState.Stopped:
                        Engine.DoRemoteAudioStateChanged(uid.ToString(), false);
                        break;
                    case (int)RemoteAudioState.Starting:
                    case (int)RemoteAudioState.Decoding:
                        Engine.DoRemoteAudioStateChanged(uid.ToString(), true);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the same mapping as remote audio, using the video state enum.
        /// </summary>
        private void DoRemoteVideoStateChanged(UInt32 uid, int state, int reason, int elapsed)
        {
            if (OnRemoteVideoStateChanged != null)
            {
                OnRemoteVideoStateChanged(uid, (RemoteVideoState)state, (RemoteVideoStateReason)reason, elapsed);
            }
            //Engine's event
            if (Engine != null)
            {
                switch (state)
                {
                    case (int)RemoteVideoState.Stopped:
                        Engine.DoRemoteVideoStateChanged(uid.ToString(), false);
                        break;
                    case (int)RemoteVideoState.Starting:
                    case (int)RemoteVideoState.Decoding:
                        Engine.DoRemoteVideoStateChanged(uid.ToString(), true);
                        break;
                }
            }
        }

        /// <summary>
        /// Reaches public subscribers only, with the numeric uid.
        /// </summary>
        private void DoActiveSpeaker(UInt32 uid)
        {
            if (OnActiveSpeaker != null)
            {
                OnActiveSpeaker(uid);
            }
        }

        /// <summary>
        /// Subscribers get the raw volume. Only the Engine path clamps it to 0–255 and scales it to
        /// 0–100: 300 clamps to 255 and becomes 100, -5 becomes 0, and 200 becomes 78.
        /// </summary>
        private void DoAudioDeviceVolumeChanged(int deviceType, int volume, bool muted)
        {
            if (OnAudioDeviceVolumeChanged != null)
            {
                OnAudioDeviceVolumeChanged((MediaDeviceType)deviceType, volume, muted);
            }

            //Engine's event
            if (Engine != null)
            {
                if (volume < 0) { volume = 0; }
                if (volume > 255) { volume = 255; }
                UInt32 realVolume = (UInt32)((float)volume * 100.0F/255.0F);
                MediaDeviceType mediaDevType = (MediaDeviceType)deviceType;
                // Only playout and recording devices are forwarded to Engine; any other device
                // type is dropped after the public event.
                switch (mediaDevType)
                {
                    case MediaDeviceType.AUDIO_PLAYOUT_DEVICE:
                        Engine.DoAudioDevicePlayoutVolumeChanged(realVolume, muted);
                        break;
                    case MediaDeviceType.AUDIO_RECORDING_DEVICE:
                        Engine.DoAudioDeviceCaptureVolumeChanged(realVolume, muted);
                        break;
                }
            }
        }

        #endregion

        #endregion
    }
}
