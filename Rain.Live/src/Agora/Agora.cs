/*
 * Wraps objects of types found by name through RainLiveUtils.GetReflectedType and exposes their
 * members by late-bound reflection, so this code has no compile-time dependency on those types.
 * Each wrapper keeps the wrapped object in _instance and the Type resolved at construction in
 * CurReflectedType. Every property first checks that _instance is not null, then calls the getter
 * or setter of the same name through InvokeMember and unboxes the result. Dispose forwards to the
 * wrapped object's public Dispose method, swallows any exception, and clears _instance, after
 * which property access throws ObjectDisposedException. Only the dimensions wrapper can create its
 * own object; the three stats wrappers are read-only and are built internally around an existing
 * object.
 */
using System;

namespace Rain.Live.Agora
{
  #region Media Engine Classes

  /// <summary>
  /// Read/write wrapper for a width and height pair. It is the only class here that public code can
  /// construct directly, and the only one whose Dispose can skip the wrapped object's Dispose.
  /// </summary>
  public class RainAgoraVideoDimensions : IDisposable
  {
    /// <summary>
    /// Full type name passed to GetReflectedType. If it does not match a type that can be resolved,
    /// ReflectedType is null and every constructor throws NotSupportedException.
    /// </summary>
    const string CLASSNAME = "Rain.Agora.AgoraVideoDimensions";

    /// <summary>
    /// Null means the wrapper was disposed, so both property accessors throw
    /// ObjectDisposedException.
    /// </summary>
    private object _instance = null;

    /// <summary>
    /// Resolved again through RainLiveUtils on every access. Each constructor reads it twice, once
    /// for the null check and once for the value it stores.
    /// </summary>
    internal static System.Type ReflectedType
    {
      get
      {
        return RainLiveUtils.GetReflectedType(CLASSNAME);
      }
    }

    /// <summary>
    /// Captured once in each constructor. All later InvokeMember calls use this Type instead of
    /// resolving the name again.
    /// </summary>
    internal System.Type CurReflectedType { get; private set; }

    /// <summary>
    /// When _needRelease is false, only the reference is dropped. If the wrapped Dispose throws,
    /// the catch skips the assignment to null, so _instance stays set, properties keep working, and
    /// a later Dispose call tries again.
    /// </summary>
    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          if (_needRelease)
          {
            // These flags look up a public instance method named Dispose and call it with an empty
            // argument array. If no such method exists, the resulting exception is absorbed by the
            // empty catch.
            CurReflectedType.InvokeMember(
              "Dispose",
              System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
              null,
              _instance,
              new object[] { }
            );
          }

          _instance = null;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns the raw wrapped object for assembly-internal callers. It is null after a successful
    /// Dispose.
    /// </summary>
    internal object Instance
    {
      get
      {
        return _instance;
      }
    }

    #region Constructor/Destructor
    /// <summary>
    /// Defaults to true. The two public constructors never change it, so objects they create are
    /// always released by Dispose.
    /// </summary>
    bool _needRelease = true;
    /// <summary>
    /// Wraps an object that already exists. The support check runs before the null check, so an
    /// unresolvable type reports NotSupportedException even when instance is null. Passing
    /// needRelease false makes Dispose leave the wrapped object alive.
    /// </summary>
    internal RainAgoraVideoDimensions(object instance, bool needRelease)
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");
      if (instance == null)
        throw new ArgumentNullException("instance", "Argument is null.");

      _instance = instance;
      CurReflectedType = ReflectedType;
      _needRelease = needRelease;
    }

    /// <summary>
    /// Activator.CreateInstance needs a public parameterless constructor on the resolved type. Any
    /// failure there propagates to the caller, because nothing here catches it.
    /// </summary>
    public RainAgoraVideoDimensions()
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");

      _instance = Activator.CreateInstance(ReflectedType);
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// Activator picks the wrapped constructor whose parameters match two ints. For example, new
    /// RainAgoraVideoDimensions(640, 360) builds the wrapped object with 640 and 360. The values
    /// are not checked here, so zero or negative sizes are passed through unchanged.
    /// </summary>
    public RainAgoraVideoDimensions(int w, int h)
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");

      _instance = Activator.CreateInstance(ReflectedType, w, h);
      CurReflectedType = ReflectedType;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The getter unboxes the boxed result straight to int. If the wrapped property is of any other
    /// type, such as long, the cast throws InvalidCastException instead of converting.
    /// </summary>
    public int Width
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraVideoDimensions", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "Width",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
      // The value is boxed into a one-element argument array for the wrapped setter. No range
      // check is done here.
      set
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraVideoDimensions", "Object is disposed.");

        CurReflectedType.InvokeMember(
          "Width",
          System.Reflection.BindingFlags.SetProperty,
          null,
          _instance,
          new object[] { value }
        );
      }
    }
    /// <summary>
    /// Uses the same reflection pattern as Width, with the same disposed check and the same need
    /// for an exact int type.
    /// </summary>
    public int Height
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraVideoDimensions", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "Height",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
      set
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraVideoDimensions", "Object is disposed.");

        CurReflectedType.InvokeMember(
          "Height",
          System.Reflection.BindingFlags.SetProperty,
          null,
          _instance,
          new object[] { value }
        );
      }
    }
    #endregion
  }

  /// <summary>
  /// Read-only wrapper over remote video statistics. It can only be built around an existing
  /// object, and each getter makes a new reflective call, so values are never cached and two reads
  /// can differ if the wrapped object changes.
  /// </summary>
  public class RainAgoraRemoteVideoStats : IDisposable
  {
    /// <summary>
    /// The name lookup fails in the same way as in the dimensions wrapper: a null type makes every
    /// constructor throw NotSupportedException.
    /// </summary>
    const string CLASSNAME = "Rain.Agora.AgoraRemoteVideoStats";
    private object _instance = null;

    internal static System.Type ReflectedType
    {
      get
      {
        return RainLiveUtils.GetReflectedType(CLASSNAME);
      }
    }

    internal System.Type CurReflectedType { get; private set; }

    /// <summary>
    /// Unlike the dimensions wrapper, this always calls the wrapped Dispose, because this class has
    /// no release flag. A throwing Dispose leaves _instance set.
    /// </summary>
    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          CurReflectedType.InvokeMember(
            "Dispose",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
            null,
            _instance,
            new object[] { }
          );

          _instance = null;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns null once Dispose has succeeded.
    /// </summary>
    internal object Instance
    {
      get
      {
        return _instance;
      }
    }

    #region Constructor/Destructor
    /// <summary>
    /// Sets the Type but leaves _instance null. An object built this way would throw
    /// ObjectDisposedException from every property.
    /// </summary>
    private RainAgoraRemoteVideoStats()
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");

      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// This is the usable constructor. It is internal, so code outside the assembly only receives
    /// instances that the assembly creates around an object it already has.
    /// </summary>
    internal RainAgoraRemoteVideoStats(object instance)
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");
      if (instance == null)
        throw new ArgumentNullException("instance", "Argument is null.");

      _instance = instance;
      CurReflectedType = ReflectedType;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The boxed value must be exactly UInt32. A boxed int, for example, throws
    /// InvalidCastException on unboxing.
    /// </summary>
    public System.UInt32 UId
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "UId",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }

    /// <summary>
    /// Like every getter below, it checks for disposal, then fetches the property by name. A
    /// misspelled or renamed member causes InvokeMember to throw at runtime, not at compile time.
    /// </summary>
    public int Delay
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "Delay",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }

    public int Width
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "Width",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int Height
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "Height",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Returns an int unboxed from the wrapped property. Units are whatever the wrapped object
    /// reports; nothing is scaled here.
    /// </summary>
    public int ReceivedBitrate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "ReceivedBitrate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int DecoderOutputFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "DecoderOutputFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int RendererOutputFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "RendererOutputFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Passes the wrapped value through unchanged. No clamping or percentage conversion is applied.
    /// </summary>
    public int PacketLossRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "PacketLossRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// The boxed value is unboxed to RemoteVideoStreamType. This works when it is that enum or one
    /// with the same underlying type, and the numeric value carries over unchanged, so the members
    /// match by number, not by name.
    /// </summary>
    public RemoteVideoStreamType RxStreamType
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (RemoteVideoStreamType)CurReflectedType.InvokeMember(
          "RxStreamType",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Same disposed check and int unboxing as the other getters.
    /// </summary>
    public int TotalFrozenTime
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "TotalFrozenTime",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int FrozenRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "FrozenRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Same pattern as the other getters; the value is read from the wrapped object on every call.
    /// </summary>
    public int TotalActiveTime
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "TotalActiveTime",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Same pattern as the other getters; the last property of the remote stats wrapper.
    /// </summary>
    public int PublishDuration
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("AgoraRemoteVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "PublishDuration",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    #endregion
  }

  /// <summary>
  /// Read-only wrapper over local video statistics, with the same construction, disposal and
  /// reflection rules as the remote stats wrapper.
  /// </summary>
  public class RainAgoraLocalVideoStats : IDisposable
  {
    const string CLASSNAME = "Rain.Agora.AgoraLocalVideoStats";
    private object _instance = null;

    internal static System.Type ReflectedType
    {
      get
      {
        return RainLiveUtils.GetReflectedType(CLASSNAME);
      }
    }

    internal System.Type CurReflectedType { get; private set; }

    /// <summary>
    /// Always forwards to the wrapped Dispose. The reference is cleared only if that call returns
    /// without throwing.
    /// </summary>
    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          CurReflectedType.InvokeMember(
            "Dispose",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
            null,
            _instance,
            new object[] { }
          );

          _instance = null;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns null after Dispose has succeeded.
    /// </summary>
    internal object Instance
    {
      get
      {
        return _instance;
      }
    }

    #region Constructor/Destructor
    /// <summary>
    /// Leaves _instance null, so every property of such an object would throw
    /// ObjectDisposedException.
    /// </summary>
    private RainAgoraLocalVideoStats()
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");

      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// Throws NotSupportedException before ArgumentNullException when both conditions apply.
    /// </summary>
    internal RainAgoraLocalVideoStats(object instance)
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");
      if (instance == null)
        throw new ArgumentNullException("instance", "Argument is null.");

      _instance = instance;
      CurReflectedType = ReflectedType;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Same late-bound pattern: a disposed check, a lookup by name, then unboxing to int.
    /// </summary>
    public int SentBitrate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "SentBitrate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int SentFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "SentFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int EncoderOutputFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "EncoderOutputFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int RendererOutputFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "RendererOutputFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int TargetBitrate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "TargetBitrate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int TargetFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "TargetFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Inside the cast, the name resolves to the enum type rather than to this property of the same
    /// name. The numeric value is copied across, as with the other enum getters.
    /// </summary>
    public QualityAdaptIndication QualityAdaptIndication
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (QualityAdaptIndication)CurReflectedType.InvokeMember(
          "QualityAdaptIndication",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int EncodedBitrate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "EncodedBitrate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// The encoded width and height come from two separate reflective calls, so a pair read this
    /// way is not taken atomically.
    /// </summary>
    public int EncodedFrameWidth
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "EncodedFrameWidth",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int EncodedFrameHeight
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "EncodedFrameHeight",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public int EncodedFrameCount
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "EncodedFrameCount",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unboxes the value to VideoCodecType. The wrapped enum's numbers must line up with this
    /// enum's members for the result to mean the same codec.
    /// </summary>
    public VideoCodecType CodecType
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (VideoCodecType)CurReflectedType.InvokeMember(
          "CodecType",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Requires a boxed UInt16. A wrapped property of type int would make this cast throw
    /// InvalidCastException.
    /// </summary>
    public UInt16 TxPacketLossRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "TxPacketLossRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Same pattern as the other getters; the last property of the local stats wrapper.
    /// </summary>
    public int CaptureFrameRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraLocalVideoStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "CaptureFrameRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    #endregion
  }
  #endregion

  /// <summary>
  /// Read-only wrapper over call-wide statistics. Its getters unbox to UInt32, UInt16, int or
  /// double, and each must match the wrapped property type exactly.
  /// </summary>
  public class RainAgoraRtcStats : IDisposable
  {
    const string CLASSNAME = "Rain.Agora.AgoraRtcStats";
    private object _instance = null;

    internal static System.Type ReflectedType
    {
      get
      {
        return RainLiveUtils.GetReflectedType(CLASSNAME);
      }
    }

    internal System.Type CurReflectedType { get; private set; }

    /// <summary>
    /// Same disposal rules as the stats wrappers above: any exception is swallowed, and _instance
    /// is cleared only on success.
    /// </summary>
    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          CurReflectedType.InvokeMember(
            "Dispose",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
            null,
            _instance,
            new object[] { }
          );

          _instance = null;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns null after Dispose has succeeded.
    /// </summary>
    internal object Instance
    {
      get
      {
        return _instance;
      }
    }

    #region Constructor/Destructor
    /// <summary>
    /// Leaves _instance null, so every property of such an object would throw
    /// ObjectDisposedException.
    /// </summary>
    private RainAgoraRtcStats()
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");

      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// Requires a non-null object and a resolvable type, checked in that order of precedence: the
    /// type check comes first.
    /// </summary>
    internal RainAgoraRtcStats(object instance)
    {
      if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
        throw new NotSupportedException("Agora is not supported.");
      if (instance == null)
        throw new ArgumentNullException("instance", "Argument is null.");

      _instance = instance;
      CurReflectedType = ReflectedType;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Unboxes to UInt32. A value of any other boxed type throws InvalidCastException instead of
    /// converting.
    /// </summary>
    public System.UInt32 Duration
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "Duration",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }

    /// <summary>
    /// The byte counters are read one call at a time, so totals taken together can come from
    /// different moments if the wrapped object updates between calls.
    /// </summary>
    public System.UInt32 TxBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "TxBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public System.UInt32 RxBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "RxBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public System.UInt32 TxAudioBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "TxAudioBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public System.UInt32 TxVideoBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "TxVideoBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public System.UInt32 RxAudioBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "RxAudioBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public System.UInt32 RxVideoBytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "RxVideoBytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unboxes to UInt16, so the wrapped property must be declared as that exact type.
    /// </summary>
    public UInt16 TxKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "TxKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 RxKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "RxKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 RxAudioKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "RxAudioKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 TxAudioKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "TxAudioKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 RxVideoKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "RxVideoKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 TxVideoKBitRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "TxVideoKBitRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Passes the wrapped value through as UInt16 with no conversion.
    /// </summary>
    public UInt16 LastmileDelay
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "LastmileDelay",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 TxPacketLossRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "TxPacketLossRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public UInt16 RxPacketLossRate
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (UInt16)CurReflectedType.InvokeMember(
          "RxPacketLossRate",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unboxes to UInt32, like the byte counters.
    /// </summary>
    public System.UInt32 UserCount
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (System.UInt32)CurReflectedType.InvokeMember(
          "UserCount",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unboxes to double. A boxed float would throw InvalidCastException here even though float
    /// widens to double implicitly.
    /// </summary>
    public double CPUAppUsage
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (double)CurReflectedType.InvokeMember(
          "CPUAppUsage",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public double CPUTotalUsage
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (double)CurReflectedType.InvokeMember(
          "CPUTotalUsage",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unlike most of the counters in this class, this one is a signed int.
    /// </summary>
    public int GatewayRtt
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "GatewayRtt",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// A double taken as-is from the wrapped object; no scaling is done here.
    /// </summary>
    public double MemoryAppUsageRatio
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (double)CurReflectedType.InvokeMember(
          "MemoryAppUsageRatio",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    public double MemoryTotalUsageRatio
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (double)CurReflectedType.InvokeMember(
          "MemoryTotalUsageRatio",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    /// <summary>
    /// Unboxes to int and uses the same disposed check as every other getter.
    /// </summary>
    public int MemoryAppUsageInKbytes
    {
      get
      {
        if (_instance == null)
          throw new ObjectDisposedException("RainAgoraRtcStats", "Object is disposed.");

        return (int)CurReflectedType.InvokeMember(
          "MemoryAppUsageInKbytes",
          System.Reflection.BindingFlags.GetProperty,
          null,
          _instance,
          null
        );
      }
    }
    #endregion
  }
}
