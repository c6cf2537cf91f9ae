/*
 * Wraps objects of two types that are looked up by name through RainLiveUtils.GetReflectedType,
 * and exposes their properties as typed, read-only members. Each wrapper keeps the wrapped object
 * and its Type. Every getter first checks that the object is still present, then reads the
 * property of the same name with InvokeMember and casts the boxed result. Dispose calls the
 * wrapped object's own Dispose and then drops the reference, so later reads throw
 * ObjectDisposedException. Only the internal constructor, which takes an existing object, fills in
 * that reference.
 */
using System;
using System.Reflection;

namespace Rain.Live.Kwai
{
  /// <summary>
  /// The statistics of network state. 
  /// </summary>
  public class RainKwaiNetworkStats : IDisposable
  {
    /// <summary>
    /// Full type name that ReflectedType resolves through RainLiveUtils each time it is read.
    /// </summary>
    private const string CLASSNAME = "Rain.Kwai.KwaiNetworkStats";

    /// <summary>
    /// The wrapped object. It becomes null after Dispose, and every getter treats null as disposed.
    /// </summary>
    private object _instance;
    /// <summary>
    /// Calls GetReflectedType on every access. A null result makes both constructors throw
    /// NotSupportedException.
    /// </summary>
    internal static Type ReflectedType
    {
      get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
    }
    /// <summary>
    /// Set once from ReflectedType at construction, so the getters do not look the type up again.
    /// </summary>
    internal Type CurReflectedType { get; private set; }

    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          // Invokes the wrapped object's public instance Dispose by name. Clearing _instance
          // afterwards makes a second Dispose a no-op, and the empty catch keeps Dispose from
          // throwing.
          CurReflectedType.InvokeMember("Dispose", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
            null, _instance, null);
          _instance = null;
        }
      }
      catch { }
    }

    /// <summary>
    /// Gives internal code the raw wrapped object, or null once disposed.
    /// </summary>
    internal object Instance { get { return _instance; } }

    /// <summary>
    /// Never sets _instance, so a wrapper built this way would throw ObjectDisposedException from
    /// every getter.
    /// </summary>
    private RainKwaiNetworkStats()
    {
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// The statistics of network state. 
    /// </summary>
    internal RainKwaiNetworkStats(object instance)
    {
      // Runs before the null check, so an environment without the reflected type reports
      // NotSupportedException even when instance is also null.
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      if (instance == null)
      {
        throw new ArgumentNullException("instance", "Argument is null.");
      }
      // Nothing checks that instance is of ReflectedType. A mismatch appears only when a getter's
      // InvokeMember cannot find the named property.
      _instance = instance;
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// network round trip times.
    /// </summary>
    public int RTT
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        // Reads the property of the same name from the wrapped object and unboxes it. If the
        // property is not an int, the cast throws InvalidCastException.
        return (int)CurReflectedType.InvokeMember("RTT", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// uplink lost rate.
    /// </summary>
    public int UplinkLostRate
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        // Same pattern as RTT. The value is passed through from the wrapped object without scaling
        // or range checks.
        return (int)CurReflectedType.InvokeMember("UplinkLostRate", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// downlink lost rate.
    /// </summary>
    public int DownlinkLostRate
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        return (int)CurReflectedType.InvokeMember("DownlinkLostRate", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// uplink bandwidth.
    /// </summary>
    public int UplinkBandWidth
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        return (int)CurReflectedType.InvokeMember("UplinkBandWidth", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// downlink bandwidth.
    /// </summary>
    public int DownlinkBandWidth
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        return (int)CurReflectedType.InvokeMember("DownlinkBandWidth", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// uplink network is good or not.
    /// </summary>
    public bool UplinkIsGood
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        // Unboxes to bool, so the wrapped property must return bool for this cast to succeed.
        return (bool)CurReflectedType.InvokeMember("UplinkIsGood", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// downlink network is good or not.
    /// </summary>
    public bool DownlinkIsGood
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        return (bool)CurReflectedType.InvokeMember("DownlinkIsGood", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    public bool HasConnected
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        // Same pattern as the other bool getters: throws once disposed, otherwise returns the
        // wrapped property as is.
        return (bool)CurReflectedType.InvokeMember("HasConnected", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    public bool ViaProxy
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiNetworkStats", "Object is disposed."); }
        // Throws ObjectDisposedException after Dispose, like every other getter here.
        return (bool)CurReflectedType.InvokeMember("ViaProxy", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }
  }

  /// <summary>
  /// The microphone infomation. 
  /// </summary>
  public class RainKwaiMicrophoneInfo : IDisposable
  {
    /// <summary>
    /// Resolved through RainLiveUtils in the same way as the network statistics wrapper.
    /// </summary>
    private const string CLASSNAME = "Rain.Kwai.KwaiMicrophoneInfo";

    /// <summary>
    /// Null means disposed, which every getter checks before reflecting.
    /// </summary>
    private object _instance;
    internal static Type ReflectedType
    {
      get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
    }
    internal Type CurReflectedType { get; private set; }

    public void Dispose()
    {
      try
      {
        if (_instance != null)
        {
          // Forwards to the wrapped object's public Dispose, then clears the reference. Exceptions
          // are swallowed.
          CurReflectedType.InvokeMember("Dispose", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
            null, _instance, null);
          _instance = null;
        }
      }
      catch { }
    }

    internal object Instance { get { return _instance; } }

    /// <summary>
    /// Leaves _instance null, so any getter on such an object throws ObjectDisposedException.
    /// </summary>
    private RainKwaiMicrophoneInfo()
    {
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// The microphone infomation. 
    /// </summary>
    internal RainKwaiMicrophoneInfo(object instance)
    {
      // Reports an unsupported environment before rejecting a null argument.
      if (RainLiveUtils.ReflectedAssembly == null ||
        ReflectedType == null)
      {
        throw new NotSupportedException("Kwai is not supported.");
      }
      if (instance == null)
      {
        throw new ArgumentNullException("instance", "Argument is null.");
      }
      _instance = instance;
      CurReflectedType = ReflectedType;
    }

    /// <summary>
    /// microphone muted or not.
    /// </summary>
    public bool Mute
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiMicrophoneInfo", "Object is disposed."); }
        // Reads the bool property of the same name. A non-bool value makes the unboxing cast
        // throw.
        return (bool)CurReflectedType.InvokeMember("Mute", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// microphone current sound energy.
    /// </summary>
    public int Energy
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiMicrophoneInfo", "Object is disposed."); }
        // Returns the wrapped int as is.
        return (int)CurReflectedType.InvokeMember("Energy", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// microphone current vad.
    /// </summary>
    public int Vad
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiMicrophoneInfo", "Object is disposed."); }
        return (int)CurReflectedType.InvokeMember("Vad", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// microphone current volumn.
    /// </summary>
    public int CurrentVolume
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiMicrophoneInfo", "Object is disposed."); }
        return (int)CurReflectedType.InvokeMember("CurrentVolume", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }

    /// <summary>
    /// microphone suggested volumn.
    /// </summary>
    public int SuggestedVolume
    {
      get
      {
        if (_instance == null) { throw new ObjectDisposedException("RainKwaiMicrophoneInfo", "Object is disposed."); }
        // Like the other getters, it throws ObjectDisposedException once Dispose has cleared
        // _instance.
        return (int)CurReflectedType.InvokeMember("SuggestedVolume", BindingFlags.GetProperty,
          null, _instance, null);
      }
    }
  }
}
