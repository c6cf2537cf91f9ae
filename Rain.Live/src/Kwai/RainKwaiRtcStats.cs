/*
 * Wraps an existing object of the reflected type named by CLASSNAME and exposes nine unsigned
 * counters from it as read-only properties. The internal constructor checks that the reflected
 * assembly and type were resolved, then stores the target instance and the type. Each getter
 * checks for disposal and then reads the same-named property through Type.InvokeMember, unboxing
 * the result. Dispose forwards to the target's own Dispose and clears the reference, after which
 * every getter throws ObjectDisposedException.
 */
#region Using Directives

using System;
using System.Reflection;
using Rain;

#endregion

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Rain.Kwai.KwaiRtcStats
    /// </summary>
    public class RainKwaiRtcStats : IDisposable
    {
        #region Constants

        /// <summary>
        /// Lookup key for RainLiveUtils.GetReflectedType; the constructors treat a null lookup
        /// result as NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiRtcStats";

        #endregion

        #region Static Fiels

        /// <summary>
        /// 反射类型 Rain.Kwai.KwaiRtcStats 
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                // This class does not cache the result, so the lookup runs on every access; the
                // constructors copy it once into CurReflectedType, and the getters reuse that
                // copy.
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #endregion

        #region Fiels

        /// <summary>
        /// Set by the internal constructor and cleared by Dispose; every member treats null as
        /// disposed.
        /// </summary>
        private object _instance;

        #endregion

        #region Properties

        /// <summary>
        /// 注入目标反射类型
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            // Any exception from the forwarded Dispose is caught and dropped, so Dispose never
            // throws; in that case the clear below is skipped and _instance stays set.
            try
            {
                // The null check makes a second Dispose call a no-op.
                if (_instance != null)
                {
                    // The empty argument array selects the target's public parameterless instance
                    // Dispose.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new Object[] {});
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 对象实例
        /// </summary>
        internal object Instance { get { return _instance; } }

        #endregion

        #region Constructors

        /// <summary>
        /// 内部构造函数
        /// </summary>
        private RainKwaiRtcStats()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        ///  内部构造函数
        /// </summary>
        /// <param name="instance">注入目标实例</param>
        internal RainKwaiRtcStats(object instance)
        {
            // Support is checked before the argument, so on a host without the reflected assembly
            // even a null instance gives NotSupportedException.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            // The runtime type of instance is not compared with ReflectedType here; a mismatch
            // only shows up when a later InvokeMember call fails.
            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 目标类的注入属性 public uint TxKBitrate { get; }
        /// </summary>
        public UInt32 TxKBitrate
        {
            get
            {
                // The disposed check comes first, so a read after Dispose gives
                // ObjectDisposedException rather than a reflection error on a null target.
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                // The unboxing cast needs exactly a boxed uint; a null result, or a boxed int or
                // long, throws InvalidCastException even when the value would fit.
                return (uint)CurReflectedType.InvokeMember("TxKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public uint RxKBitrate { get; }
        /// </summary>
        public UInt32 RxKBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                // Each getter is its own reflective call, and nothing here reads several counters
                // together, so a series of reads is not a single snapshot.
                return (uint)CurReflectedType.InvokeMember("RxKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public uint TxAudioKBitrate { get; }
        /// </summary>
        public UInt32 TxAudioKBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("TxAudioKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public uint RxAudioKBitrate { get; }
        /// </summary>
        public UInt32 RxAudioKBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("RxAudioKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public uint TxVideoKBitrate { get; }
        /// </summary>
        public UInt32 TxVideoKBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("TxVideoKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public uint RxVideoKBitrate { get; }
        /// </summary>
        public UInt32 RxVideoKBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("RxVideoKBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 uint CPUAppUsage { get; }
        /// </summary>
        public UInt32 CPUAppUsage
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                // The CPU and memory counters use the same uint unboxing, so the target properties
                // must really be declared uint, as their summaries state.
                return (uint)CurReflectedType.InvokeMember("CPUAppUsage", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 uint CPUTotalUsage { get; }
        /// </summary>
        public UInt32 CPUTotalUsage
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("CPUTotalUsage", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 uint MemoryAppUsageKBytes { get; }
        /// </summary>
        public UInt32 MemoryAppUsageKBytes
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiRtcStats", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("MemoryAppUsageKBytes", BindingFlags.GetProperty, null, _instance, null);
            }
        }
        #endregion
    }
}
