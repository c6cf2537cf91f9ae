using System;
using System.Reflection;
using System.Collections.Generic;

namespace Rain.Live.Kwai
{
  /// <summary>
  /// Kwai RtcEngine Context.  
  /// </summary>
  public class RainKwaiRtcEngineContext : IDisposable
  {
    public delegate void ChannelOpResultEventHandler(string channelId, bool success, int errCode);
    public delegate void ChannelUserEventHandler(string channelId, UInt64 userId);
    public delegate void ChannelRemoteUserEventHandler(string channelId, UInt64 remoteUserId);
    public delegate void ChannelEventHandler(string channelId);
    public delegate void CodeMsgEventHandler(string channelId, int code, string msg);
    public delegate void ScreenCaptureEventHandler(bool success, RainKwaiScreenCaptureInfo[] screenCaptureInfos);
    public delegate void GetDevicesEventHandler(RainKwaiDeviceInfo[] deviceInfos);
    public delegate void SetDeviceEventHandler(string deviceId, bool success, int errCode);
    public delegate void NetworkQualityEventHandler(string channelId, RainKwaiNetworkStats stats);
    public delegate void RtcStatsEventHandler(string channelId, RainKwaiRtcStats stats);
    public delegate void LocalVideoStatsEventHandler(string channelId, RainKwaiLocalVideoStats stats);
    public delegate void RemoteVideoStatsEventHandler(string channelId, RainKwaiRemoteVideoStats stats);
    public delegate void LocalAudioStatsEventHandler(string channelId, RainKwaiLocalAudioStats stats);
    public delegate void RemoteAudioStatsEventHandler(string channelId, RainKwaiRemoteAudioStats stats);
    public delegate void MicrophoneInfoEventHandler(string channelId, RainKwaiMicrophoneInfo micInfo);
    public delegate void ActiveSpeakersChangedEventHandler(string channelId, UInt64[] userIds);
    public delegate void DeviceStateChangedEventHandler(string deviceId, MediaDeviceType deviceType, MediaDeviceState deviceState);
    public delegate void RtmpStreamingStateChangedEventHandler(string channelId, string url, RtmpStreamPublishState state, RtmpStreamPublishError errCode);

    /// <summary>
    /// Join the channel result.  
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="success">Success or not.</param>
    /// <param name="errCode">Error code.</param>
    public event ChannelOpResultEventHandler OnJoinChannel;
    /// <summary>
    /// Leave the channel result.  
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="success">Success or not.</param>
    /// <param name="errCode">Error code.</param>
    public event ChannelOpResultEventHandler OnLeaveChannel;
    /// <summary>
    /// Get screen capture information result.  
    /// </summary>
    /// <param name="success">Success or not.</param>
    /// <param name="screenCaptureInfos">Screen captrue informations</param>
    public event ScreenCaptureEventHandler OnGetScreenCaptureInfo;
    /// <summary>
    /// Get devices information result.  
    /// </summary>
    /// <param name="deviceInfos">Device information array.</param>
    public event GetDevicesEventHandler OnGetDevices;
    /// <summary>
    /// Set device result.  
    /// </summary>
    /// <param name="deviceId">Device identifier.</param>
    /// <param name="success">Success or not.</param>
    /// <param name="errCode">Error code.</param>
    public event SetDeviceEventHandler OnSetDevice;
    /// <summary>
    /// Report error message. 
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="code">Error code.</param>
    /// <param name="msg">Error message.</param>
    public event CodeMsgEventHandler OnError;
    /// <summary>
    /// Report warning message.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="code">Warning code.</param>
    /// <param name="msg">Warning message.</param>
    public event CodeMsgEventHandler OnWarning;
    /// <summary>
    /// When a new user joins the channel. 
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="userId">User identifier.</param>
    public event ChannelUserEventHandler OnUserJoined;
    /// <summary>
    /// When user goes offline. 
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="userId">User identifier.</param>
    public event ChannelUserEventHandler OnUserOffline;
    /// <summary>
    /// It will be called back every 200ms later periodically, reporting the user who speaks with the highest volume of sound among all remote users of
    /// channel and its volume. If the local user is the user who speaks with the highest volume of sound among all users of the channel, 0 is reported.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="userIds">User identifier array. When channel is silent, this array is null.</param>
    public event ActiveSpeakersChangedEventHandler OnActiveSpeakersChanged;
    /// <summary>
    /// Remote user has started screen sharing.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteScreenCaptureStarted;
    /// <summary>
    /// Remote user has stopped screen sharing.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteScreenCaptureStopped;
    /// <summary>
    /// Local user has stopped screen sharing.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    public event ChannelEventHandler OnLocalScreenCaptureStopped;
    /// <summary>
    /// Remote user muting microphone.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteMicMute;
    /// <summary>
    /// Remote user unmuting microphone.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteMicUnmute;
    /// <summary>
    /// Remote user muting video.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteVideoMute;
    /// <summary>
    /// Remote user unmuting video.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="remoteUserId">User identifier.</param>
    public event ChannelRemoteUserEventHandler OnRemoteVideoUnmute;
    /// <summary>
    /// Getting microphone infomation.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="micInfo">Microphone infomation. When user disable mic, this value is null.</param>
    public event MicrophoneInfoEventHandler OnMicrophoneInfo;
    /// <summary>
    /// Network state of local users and remote users is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Network quality states.</param>
    public event NetworkQualityEventHandler OnNetworkQuality;
    /// <summary>
    /// Call quality statistics is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Rtc call quality statistics.</param>
    public event RtcStatsEventHandler OnRtcStats;
    /// <summary>
    /// Statistics of local user video streams is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Video capture and send statistics for the local user.</param>
    public event LocalVideoStatsEventHandler OnLocalVideoStats;
    /// <summary>
    /// Statistics of remote user video streams is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Video receive and render statistics for the remote user.</param>
    public event RemoteVideoStatsEventHandler OnRemoteVideoStats;
    /// <summary>
    /// Statistics of local user audio streams is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Audio capture and send statistics for the local user.</param>
    public event LocalAudioStatsEventHandler OnLocalAudioStats;
    /// <summary>
    /// Statistics of remote user audio streams is reported every two seconds.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="stats">Audio receive and output statistics for the remote user.</param>
    public event RemoteAudioStatsEventHandler OnRemoteAudioStats;
    /// <summary>
    /// The current audio capture/render device state was changed.
    /// </summary>
    /// <param name="deviceId">Device identifier.</param>
    /// <param name="deviceType">Device type.</param>
    /// <param name="deviceState">Device state was changed.</param>
    public event DeviceStateChangedEventHandler OnAudioDeviceStateChanged;
    /// <summary>
    /// The current video capture device state was changed.
    /// </summary>
    /// <param name="deviceId">Device identifier.</param>
    /// <param name="deviceType">Device type, only video capture device now.</param>
    /// <param name="deviceState">Device state was changed.</param>
    public event DeviceStateChangedEventHandler OnVideoDeviceStateChanged;
    /// <summary>
    /// Since the alert of 'connection lost' was triggered, SDK retried successfully.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    public event ChannelEventHandler OnMediaConnected;
    /// <summary>
    /// Triger 'connection lost' alert.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    public event ChannelEventHandler OnMediaDisconnected;
    /// <summary>
    /// The state of RTMP Streaming changed.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="url">the URL of RTMP stream.</param>
    /// <param name="state">the state of RTMP Streaming</param>
    /// <param name="errCode">the error code of RTMP Streaming</param>
    public event RtmpStreamingStateChangedEventHandler OnRtmpStreamingStateChanged;

    /// <summary>
    /// Full name of the type looked up in the reflected assembly. It must match that type exactly,
    /// or ReflectedType is null and both constructors throw NotSupportedException.
    /// </summary>
    private const string CLASSNAME = "Rain.Kwai.KwaiRtcEngineContext";

    private object _instance;
    /// <summary>
    /// The type is looked up again on every read, so it can be null whenever the assembly or the
    /// type is unavailable. Callers must check for null before use.
    /// </summary>
    internal static Type ReflectedType
    {
      get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
    }
    /// <summary>
    /// Captured once when constructed, so later calls on this instance do not repeat the lookup
    /// done by ReflectedType.
    /// </summary>
    internal Type CurReflectedType { get; private set; }

    /// <summary>
    /// A second call does nothing, because _instance is already null. Any exception from clearing
    /// handlers or from the reflected Dispose is swallowed, so this method never throws.
    /// </summary>
    public void Dispose()
    {
      try
      {
        // Engine is cleared first, so any callback that arrives while disposing no longer reaches
        // the engine.
        Engine = null;
        if (_instance != null)
        {
          // Subscribers are removed from this wrapper's own public events before the reflected
          // instance is disposed.
          ClearEvents();
          CurReflectedType.InvokeMember("Dispose", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
            null, _instance, null);
          // Once this is null, the property accessors throw ObjectDisposedException.
          _instance = null;
        }
      }
      catch { }
    }

    internal RainKwaiRtcEngine Engine { get; set; }
    internal object Instance { get { return _instance; } }

    /// <summary>
    /// Sets only CurReflectedType and leaves _instance null. Instance therefore returns null, and
    /// the property accessors throw ObjectDisposedException.
    /// </summary>
    private RainKwaiRtcEngineContext()
    {
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// Kwai RtcEngine Context.  
    /// </summary>
    /// <param name="appName">Application name.</param>
    /// <param name="appVersion">Application version.</param>
    /// <param name="userId">User identifier.</param>
    public RainKwaiRtcEngineContext(string appName, string appVersion, ulong userId)
    {
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      // The reflected type must have a constructor taking (string, string, ulong) in this order. A
      // ulong argument is required, not a narrower integer.
      _instance = Activator.CreateInstance(ReflectedType, appName, appVersion, userId);
      CurReflectedType = ReflectedType;
      // Must run after _instance is assigned, because InitEvents does nothing while _instance is
      // null.
      InitEvents();
    }

    /// <summary>
    /// Binds each event of the reflected instance to the private Do* method of the same suffix
    /// here. The strings must match those method names exactly. The calls that pass a ReflectedType
    /// as the last argument are exactly those whose Do* handler is generic over T.
    /// </summary>
    private void InitEvents()
    {
      if (_instance != null)
      {
        EventHelper.AddEventHandler(CurReflectedType, "OnJoinChannel", _instance, this, "DoJoinChannel");
        EventHelper.AddEventHandler(CurReflectedType, "OnLeaveChannel", _instance, this, "DoLeaveChannel");
        EventHelper.AddEventHandler(CurReflectedType, "OnGetScreenCaptureInfo", _instance, this, "DoGetScreenCaptureInfo", RainKwaiScreenCaptureInfo.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnGetDevices", _instance, this, "DoGetDevices", RainKwaiDeviceInfo.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnSetDevice", _instance, this, "DoSetDevice");
        EventHelper.AddEventHandler(CurReflectedType, "OnWarning", _instance, this, "DoWarning");
        EventHelper.AddEventHandler(CurReflectedType, "OnError", _instance, this, "DoError");
        EventHelper.AddEventHandler(CurReflectedType, "OnNetworkQuality", _instance, this, "DoNetworkQuality", RainKwaiNetworkStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnRtcStats", _instance, this, "DoRtcStats", RainKwaiRtcStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnUserJoined", _instance, this, "DoUserJoined");
        EventHelper.AddEventHandler(CurReflectedType, "OnUserOffline", _instance, this, "DoUserOffline");
        EventHelper.AddEventHandler(CurReflectedType, "OnActiveSpeakersChanged", _instance, this, "DoActiveSpeakersChanged");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteScreenCaptureStarted", _instance, this, "DoRemoteScreenCaptureStarted");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteScreenCaptureStopped", _instance, this, "DoRemoteScreenCaptureStopped");
        EventHelper.AddEventHandler(CurReflectedType, "OnLocalScreenCaptureStopped", _instance, this, "DoLocalScreenCaptureStopped");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteMicMute", _instance, this, "DoRemoteMicMute");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteMicUnmute", _instance, this, "DoRemoteMicUnmute");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteVideoMute", _instance, this, "DoRemoteVideoMute");
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteVideoUnmute", _instance, this, "DoRemoteVideoUnmute");
        EventHelper.AddEventHandler(CurReflectedType, "OnMicrophoneInfo", _instance, this, "DoMicrophoneInfo", RainKwaiMicrophoneInfo.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnLocalVideoStats", _instance, this, "DoLocalVideoStats", RainKwaiLocalVideoStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteVideoStats", _instance, this, "DoRemoteVideoStats", RainKwaiRemoteVideoStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnLocalAudioStats", _instance, this, "DoLocalAudioStats", RainKwaiLocalAudioStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnRemoteAudioStats", _instance, this, "DoRemoteAudioStats", RainKwaiRemoteAudioStats.ReflectedType);
        EventHelper.AddEventHandler(CurReflectedType, "OnAudioDeviceStateChanged", _instance, this, "DoAudioDeviceStateChanged");
        EventHelper.AddEventHandler(CurReflectedType, "OnVideoDeviceStateChanged", _instance, this, "DoVideoDeviceStateChanged");
        EventHelper.AddEventHandler(CurReflectedType, "OnMediaConnected", _instance, this, "DoMediaConnected");
        EventHelper.AddEventHandler(CurReflectedType, "OnMediaDisconnected", _instance, this, "DoMediaDisconnected");
        EventHelper.AddEventHandler(CurReflectedType, "OnRtmpStreamingStateChanged", _instance, this, "DoRtmpStreamingStateChanged");
      }
    }

    /// <summary>
    /// Works on this wrapper's type and instance, not on the reflected one. It drops the
    /// subscribers of the public events declared here, so each name must match one of those events.
    /// Handlers bound on the reflected instance by InitEvents stay attached.
    /// </summary>
    internal void ClearEvents()
    {
      Type thisType = GetType();
      EventHelper.ClearEventHandler(thisType, "OnJoinChannel", this);
      EventHelper.ClearEventHandler(thisType, "OnLeaveChannel", this);
      EventHelper.ClearEventHandler(thisType, "OnGetScreenCaptureInfo", this);
      EventHelper.ClearEventHandler(thisType, "OnGetDevices", this);
      EventHelper.ClearEventHandler(thisType, "OnSetDevice", this);
      EventHelper.ClearEventHandler(thisType, "OnWarning", this);
      EventHelper.ClearEventHandler(thisType, "OnError", this);
      EventHelper.ClearEventHandler(thisType, "OnNetworkQuality", this);
      EventHelper.ClearEventHandler(thisType, "OnRtcStats", this);
      EventHelper.ClearEventHandler(thisType, "OnUserJoined", this);
      EventHelper.ClearEventHandler(thisType, "OnUserOffline", this);
      EventHelper.ClearEventHandler(thisType, "OnActiveSpeakersChanged", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteScreenCaptureStarted", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteScreenCaptureStopped", this);
      EventHelper.ClearEventHandler(thisType, "OnLocalScreenCaptureStopped", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteMicMute", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteMicUnmute", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteVideoMute", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteVideoUnmute", this);
      EventHelper.ClearEventHandler(thisType, "OnMicrophoneInfo", this);
      EventHelper.ClearEventHandler(thisType, "OnLocalVideoStats", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteVideoStats", this);
      EventHelper.ClearEventHandler(thisType, "OnLocalAudioStats", this);
      EventHelper.ClearEventHandler(thisType, "OnRemoteAudioStats", this);
      EventHelper.ClearEventHandler(thisType, "OnAudioDeviceStateChanged", this);
      EventHelper.ClearEventHandler(thisType, "OnVideoDeviceStateChanged", this);
      EventHelper.ClearEventHandler(thisType, "OnMediaConnected", this);
      EventHelper.ClearEventHandler(thisType, "OnMediaDisconnected", this);
      EventHelper.ClearEventHandler(thisType, "OnRtmpStreamingStateChanged", this);
    }

    /// <summary>
    /// Application name.
    /// </summary>
    public string AppName
    {
      get
      {
        // The same disposed check guards every accessor, because reflection on a null target would
        // otherwise fail with a less clear error.
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        return (string)CurReflectedType.InvokeMember("AppName", BindingFlags.GetProperty,
          null, _instance, null);
      }
      set
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        CurReflectedType.InvokeMember("AppName", BindingFlags.SetProperty,
          null, _instance, new object[] { value });
      }
    }

    /// <summary>
    /// Application version.
    /// </summary>
    public string AppVersion
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        return (string)CurReflectedType.InvokeMember("AppVersion", BindingFlags.GetProperty,
          null, _instance, null);
      }
      set
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        CurReflectedType.InvokeMember("AppVersion", BindingFlags.SetProperty,
          null, _instance, new object[] { value });
      }
    }

    /// <summary>
    /// User identifier.
    /// </summary>
    public UInt64 UserId
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        // Unboxing requires the reflected property to return exactly a UInt64. Any other integer
        // type throws InvalidCastException.
        return (UInt64)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty,
          null, _instance, null);
      }
      set
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiRtcEngineContext", "Object is disposed."); }
        CurReflectedType.InvokeMember("UserId", BindingFlags.SetProperty,
          null, _instance, new object[] { value });
      }
    }

    /// <summary>
    /// Public subscribers are called before the engine. The engine receives only the success flag,
    /// and the error code is not passed to it.
    /// </summary>
    private void DoJoinChannel(string channel_id, bool success, int err_code)
    {
      if (OnJoinChannel != null)
      {
        OnJoinChannel(channel_id, success, err_code);
      }
      if (Engine != null)
      {
        Engine.JoinChannelResult(success);
      }
    }

    private void DoLeaveChannel(string channel_id, bool success, int err_code)
    {
      if (OnLeaveChannel != null)
      {
        OnLeaveChannel(channel_id, success, err_code);
      }
      if (Engine != null)
      {
        // The engine is notified whether or not the leave succeeded.
        Engine.DoLeaveChannel();
      }
    }

    /// <summary>
    /// Null entries are skipped. A null or empty input, or one whose entries are all null, produces
    /// null rather than an empty array, so subscribers must handle null.
    /// </summary>
    private void DoGetScreenCaptureInfo<T>(bool success, T[] screen_capture_infos)
    {
      RainKwaiScreenCaptureInfo[] infos = null;
      if (screen_capture_infos != null && screen_capture_infos.Length > 0)
      {
        List<RainKwaiScreenCaptureInfo> list = new List<RainKwaiScreenCaptureInfo>();
        for (int i = 0; i < screen_capture_infos.Length; i++)
        {
          if (screen_capture_infos[i] != null)
          {
            list.Add(new RainKwaiScreenCaptureInfo(screen_capture_infos[i]));
          }
        }
        if (list.Count > 0)
        {
          infos = list.ToArray();
        }
      }
      if (OnGetScreenCaptureInfo != null)
      {
        OnGetScreenCaptureInfo(success, infos);
      }
    }

    /// <summary>
    /// Same null handling as DoGetScreenCaptureInfo. If no device entry is non-null, subscribers
    /// receive null, not an empty array.
    /// </summary>
    private void DoGetDevices<T>(T[] device_infos)
    {
      RainKwaiDeviceInfo[] devices = null;
      if (device_infos != null && device_infos.Length > 0)
      {
        List<RainKwaiDeviceInfo> list = new List<RainKwaiDeviceInfo>();
        for (int i = 0; i < device_infos.Length; i++)
        {
          if (device_infos[i] != null)
          {
            // Every device built here gets false as its second argument.
            list.Add(new RainKwaiDeviceInfo(device_infos[i], false));
          }
        }
        if (list.Count > 0)
        {
          devices = list.ToArray();
        }
      }
      if (OnGetDevices != null)
      {
        OnGetDevices(devices);
      }
    }

    private void DoSetDevice(string device_id, bool success, int errCode)
    {
      if (OnSetDevice != null)
      {
        OnSetDevice(device_id, success, errCode);
      }
    }

    /// <summary>
    /// The engine receives only the code and the message. The channel identifier goes only to
    /// public subscribers.
    /// </summary>
    private void DoError(string channel_id, int code, string msg)
    {
      if (OnError != null)
      {
        OnError(channel_id, code, msg);
      }
      if (Engine != null)
      {
        Engine.DoError(code, msg);
      }
    }

    private void DoWarning(string channel_id, int code, string msg)
    {
      if (OnWarning != null)
      {
        OnWarning(channel_id, code, msg);
      }
      if (Engine != null)
      {
        Engine.DoWarning(code, msg);
      }
    }

    private void DoUserJoined(string channel_id, UInt64 user_id)
    {
      if (OnUserJoined != null)
      {
        OnUserJoined(channel_id, user_id);
      }
      if (Engine != null)
      {
        // The engine uses string user ids. The ulong is formatted in decimal, so 42 becomes "42".
        Engine.DoUserJoined(user_id.ToString());
      }
    }

    private void DoUserOffline(string channel_id, UInt64 user_id)
    {
      if (OnUserOffline != null)
      {
        OnUserOffline(channel_id, user_id);
      }
      if (Engine != null)
      {
        // The second argument is always 0 here, because no offline reason comes with this
        // callback.
        Engine.DoUserOffline(user_id.ToString(), 0);
      }
    }

    /// <summary>
    /// user_ids is passed through unchanged and may be null when the channel is silent.
    /// </summary>
    private void DoActiveSpeakersChanged(string channel_id, UInt64[] user_ids)
    {
      if (OnActiveSpeakersChanged != null)
      {
        OnActiveSpeakersChanged(channel_id, user_ids);
      }
    }

    private void DoRemoteScreenCaptureStarted(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteScreenCaptureStarted != null)
      {
        OnRemoteScreenCaptureStarted(channel_id, remote_user_id);
      }
    }

    private void DoRemoteScreenCaptureStopped(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteScreenCaptureStopped != null)
      {
        OnRemoteScreenCaptureStopped(channel_id, remote_user_id);
      }
    }

    private void DoLocalScreenCaptureStopped(string channel_id)
    {
      if (OnLocalScreenCaptureStopped != null)
      {
        OnLocalScreenCaptureStopped(channel_id);
      }
    }

    private void DoRemoteMicMute(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteMicMute != null)
      {
        OnRemoteMicMute(channel_id, remote_user_id);
      }
      if (Engine != null)
      {
        // false marks the remote audio as off for the engine. DoRemoteMicUnmute sends true for the
        // same user.
        Engine.DoRemoteAudioStateChanged(remote_user_id.ToString(), false);
      }
    }

    private void DoRemoteMicUnmute(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteMicUnmute != null)
      {
        OnRemoteMicUnmute(channel_id, remote_user_id);
      }
      if (Engine != null)
      {
        Engine.DoRemoteAudioStateChanged(remote_user_id.ToString(), true);
      }
    }

    private void DoRemoteVideoMute(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteVideoMute != null)
      {
        OnRemoteVideoMute(channel_id, remote_user_id);
      }
      if (Engine != null)
      {
        // Two engine updates with opposite flags. The video state becomes false, meaning off, and
        // the mute flag becomes true. Unmute reverses both.
        Engine.DoRemoteVideoStateChanged(remote_user_id.ToString(), false);
        Engine.DoUserMuteVideo(remote_user_id.ToString(), true);
      }
    }

    private void DoRemoteVideoUnmute(string channel_id, UInt64 remote_user_id)
    {
      if (OnRemoteVideoUnmute != null)
      {
        OnRemoteVideoUnmute(channel_id, remote_user_id);
      }
      if (Engine != null)
      {
        Engine.DoRemoteVideoStateChanged(remote_user_id.ToString(), true);
        Engine.DoUserMuteVideo(remote_user_id.ToString(), false);
      }
    }

    /// <summary>
    /// mic_info is null when the microphone is disabled. Subscribers then receive null and the
    /// engine receives nothing.
    /// </summary>
    private void DoMicrophoneInfo<T>(string channel_id, T mic_info)
    {
      RainKwaiMicrophoneInfo micInfo = null;
      if (mic_info != null)
      {
        micInfo = new RainKwaiMicrophoneInfo(mic_info);
      }
      if (OnMicrophoneInfo != null)
      {
        OnMicrophoneInfo(channel_id, micInfo);
      }
      //Engine's event: the local speaking volume, and the device tests' volumes
      if (Engine != null && micInfo != null)
      {
        uint volume = (uint)micInfo.Energy;
        // Reported as a single entry with a null user id, a count of 1 and a total volume equal to
        // that entry. For example, Energy 120 gives one entry (null, 120), count 1, total 120.
        Engine.DoAudioVolumeIndication(new RainRtcVolumeInfo[] { new RainRtcVolumeInfo(null, volume) }, 1, (int)volume);
        // The same microphone energy also drives the speaker test reading when either test flag is
        // set.
        if (Engine._TestingMic) { Engine.DoTestMicVolume((int)volume); }
        if (Engine._TestingSpeaker) { Engine.DoTestSpeakerVolume((int)volume); }
      }
    }

    /// <summary>
    /// A null stats object is dropped. The wrapper is built only when there is a subscriber, so no
    /// conversion happens without one. The other stats handlers below follow the same rule.
    /// </summary>
    private void DoNetworkQuality<T>(string channel_id, T stats)
    {
      if (OnNetworkQuality != null && stats != null)
      {
        OnNetworkQuality(channel_id, new RainKwaiNetworkStats(stats));
      }
    }

    private void DoRtcStats<T>(string channel_id, T stats)
    {
      if (OnRtcStats != null && stats != null)
      {
        OnRtcStats(channel_id, new RainKwaiRtcStats(stats));
      }
    }

    private void DoLocalVideoStats<T>(string channel_id, T stats)
    {
      if (OnLocalVideoStats != null && stats != null)
      {
        OnLocalVideoStats(channel_id, new RainKwaiLocalVideoStats(stats));
      }
    }

    private void DoRemoteVideoStats<T>(string channel_id, T stats)
    {
      if (OnRemoteVideoStats != null && stats != null)
      {
        OnRemoteVideoStats(channel_id, new RainKwaiRemoteVideoStats(stats));
      }
    }

    private void DoLocalAudioStats<T>(string channel_id, T stats)
    {
      if (OnLocalAudioStats != null && stats != null)
      {
        OnLocalAudioStats(channel_id, new RainKwaiLocalAudioStats(stats));
      }
    }

    private void DoRemoteAudioStats<T>(string channel_id, T stats)
    {
      if (OnRemoteAudioStats != null && stats != null)
      {
        OnRemoteAudioStats(channel_id, new RainKwaiRemoteAudioStats(stats));
      }
    }

    /// <summary>
    /// The ints are cast to the enums without a range check. A value outside the enum passes
    /// through as an undefined member.
    /// </summary>
    private void DoAudioDeviceStateChanged(string device_id, int device_type, int device_state)
    {
      if (OnAudioDeviceStateChanged != null)
      {
        OnAudioDeviceStateChanged(device_id, (MediaDeviceType)device_type, (MediaDeviceState)device_state);
      }
    }

    private void DoVideoDeviceStateChanged(string device_id, int device_type, int device_state)
    {
      if (OnVideoDeviceStateChanged != null)
      {
        OnVideoDeviceStateChanged(device_id, (MediaDeviceType)device_type, (MediaDeviceState)device_state);
      }
    }

    /// <summary>
    /// Only public subscribers are told of reconnection. The engine is informed only of
    /// disconnection, in DoMediaDisconnected.
    /// </summary>
    private void DoMediaConnected(string channel_id)
    {
      if (OnMediaConnected != null)
      {
        OnMediaConnected(channel_id);
      }
    }

    private void DoMediaDisconnected(string channel_id)
    {
      if (OnMediaDisconnected != null)
      {
        OnMediaDisconnected(channel_id);
      }
      if (Engine != null)
      {
        // Public subscribers run before the engine learns the connection was lost.
        Engine.DoConnectionLost();
      }
    }

    /// <summary>
    /// State and error code are cast to the enums unchecked, as in the device state handlers.
    /// </summary>
    private void DoRtmpStreamingStateChanged(string channel_id, string url, int state, int errCode)
    {
      if (OnRtmpStreamingStateChanged != null)
      {
        OnRtmpStreamingStateChanged(channel_id, url, (RtmpStreamPublishState)state, (RtmpStreamPublishError)errCode);
      }
    }
  }
}
