/*
 * Wraps an inner local audio statistics object, whose type is located by name through
 * RainLiveUtils, and exposes its values as read-only uint properties. Each value is fetched by
 * reflection on every access. Instances are built from an existing inner object through the
 * internal constructor. Dispose disposes that object and clears the reference, after which each
 * getter throws ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Kwai
{
    /// <summary>
    /// 本地音频统计信息。
    /// </summary>
    public class RainKwaiLocalAudioStats : IDisposable
    {
        /// <summary>
        /// Type name resolved by RainLiveUtils.GetReflectedType; a null result makes both
        /// constructors throw NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiLocalAudioStats";
        
        private object _instance;

        #region Easy access to reflected type info.
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        /// <summary>
        /// Set only in the constructors, so Dispose and every getter use the type resolved at
        /// construction.
        /// </summary>
        internal Type CurReflectedType { get; }
        #endregion

        #region IDispose Members
        /// <summary>
        /// Releases all resource used by the <see cref="RainKwaiLocalAudioStats"/> object.
        /// </summary>
        public void Dispose()
        {
            // There is no ownership flag here, unlike the transcoding wrapper, so Dispose always
            // calls the inner Dispose. Exceptions are swallowed, and if that call throws,
            // _instance stays set so a later Dispose repeats it.
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember(
                        "Dispose",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null,
                        _instance,
                        new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Gives other code in the assembly the inner object; returns null after Dispose.
        /// </summary>
        internal object Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Constructors.

        /// <summary>
        /// Private and does not set _instance, so an object built this way throws
        /// ObjectDisposedException from every getter.
        /// </summary>
        private RainKwaiLocalAudioStats()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }

            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// The support check runs before the null check, so on an unsupported runtime a null
        /// argument still yields NotSupportedException.
        /// </summary>
        internal RainKwaiLocalAudioStats(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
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

        #endregion

        #region Public methods.

        /// <summary>
        /// 采集的通道个数。
        /// </summary>
        public uint NumChannels
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalAudioStats", "Object is disposed.");
                }

                // Unboxed straight to uint, so any other boxed type raises InvalidCastException;
                // nothing is cached, and each read makes a new reflection call.
                return (uint)CurReflectedType.InvokeMember(
                    "NumChannels",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 发送的采样率。
        /// </summary>
        public uint SentSampleRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalAudioStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "SentSampleRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 发送的码率。
        /// </summary>
        public uint SentBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalAudioStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "SentBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }
        #endregion
    }
}
