/*
 * Wraps an inner local video statistics object, whose type is located by name through
 * RainLiveUtils, and exposes its bitrates, frame rates and encoded frame size as read-only uint
 * properties. Each value is fetched by reflection when read. Instances come from an existing inner
 * object through the internal constructor. Dispose always disposes that object and clears the
 * reference, after which every getter throws ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Kwai
{
    /// <summary>
    /// 本地视频统计信息。
    /// </summary>
    public class RainKwaiLocalVideoStats : IDisposable
    {
        /// <summary>
        /// Type name resolved by RainLiveUtils.GetReflectedType; a null result makes both
        /// constructors throw NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiLocalVideoStats";
        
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
        /// Releases all resource used by the <see cref="RainKwaiLocalVideoStats"/> object.
        /// </summary>
        public void Dispose()
        {
            // Always calls the inner Dispose, with no ownership flag. Exceptions are swallowed,
            // and if that call throws, _instance stays set so a later Dispose repeats it.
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
        private RainKwaiLocalVideoStats()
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
        internal RainKwaiLocalVideoStats(object instance)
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
        /// 编码成功后的视频码率（kbps）。如果编码出错，则返回0。
        /// </summary>
        public uint EncodedBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                // Unboxed straight to uint, so the inner property must return a uint or an
                // InvalidCastException follows. Reflection errors are not caught here.
                return (uint)CurReflectedType.InvokeMember(
                    "EncodedBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 发送的码率（kbps）。
        /// </summary>
        public uint SentBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "SentBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 采集的视频帧率（fps）。
        /// </summary>
        public uint CaptureFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                // Each getter makes its own reflection call, so reading several properties in a
                // row is not guaranteed to be one consistent snapshot if the inner object changes
                // between calls.
                return (uint)CurReflectedType.InvokeMember(
                    "CaptureFrameRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 编码后的视频帧率（fps）。
        /// </summary>
        public uint EncodedFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "EncodedFrameRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 视频编码后的宽度（像素）。
        /// </summary>
        public uint EncodedFrameWidth
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                // Width and height are separate reflection calls, as with the frame rates above.
                return (uint)CurReflectedType.InvokeMember(
                    "EncodedFrameWidth",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 视频编码后的高度（像素）。
        /// </summary>
        public uint EncodedFrameHeight
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLocalVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "EncodedFrameHeight",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }
        #endregion
    }
}
