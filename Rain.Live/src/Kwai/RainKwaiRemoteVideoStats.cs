/*
 * Wraps an inner statistics object for one remote user's video stream, whose type is located by
 * name through RainLiveUtils. Its user ID is exposed as ulong, and its delay, size, bitrate and
 * frame rates as uint, each fetched by reflection when read. Instances come from an existing inner
 * object through the internal constructor. Dispose always disposes that object and clears the
 * reference, after which every getter throws ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Kwai
{
    /// <summary>
    /// 对方视频统计信息。
    /// </summary>
    public class RainKwaiRemoteVideoStats : IDisposable
    {
        /// <summary>
        /// Type name resolved by RainLiveUtils.GetReflectedType; a null result makes both
        /// constructors throw NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiRemoteVideoStats";
        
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
        /// Releases all resource used by the <see cref="RainKwaiRemoteVideoStats"/> object.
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
        private RainKwaiRemoteVideoStats()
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
        internal RainKwaiRemoteVideoStats(object instance)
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
        /// 用户 ID，指定是哪个用户的视频流。
        /// </summary>
        public ulong UserId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                // The user ID is unboxed straight to ulong, so the inner property must return
                // exactly that type; a boxed uint or long would raise InvalidCastException.
                return (ulong)CurReflectedType.InvokeMember(
                    "UserId",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 网络抖动（ms）。
        /// </summary>
        public uint NetworkTransportDelay
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                // Unboxed straight to uint, like the remaining getters; reflection errors are not
                // caught here.
                return (uint)CurReflectedType.InvokeMember(
                    "NetworkTransportDelay",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 视频宽度（像素）。
        /// </summary>
        public uint Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                // Width and Height are separate reflection calls, so reading both is not
                // guaranteed to describe the same frame if the inner object changes between them.
                return (uint)CurReflectedType.InvokeMember(
                    "Width",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 视频高度（像素）。
        /// </summary>
        public uint Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "Height",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 接收的码率（kbps）。
        /// </summary>
        public uint ReceivedBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "ReceivedBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 解码帧率（fps）。
        /// </summary>
        public uint DecodedFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                // Decoded and rendered frame rates are read independently, each by its own
                // reflection call.
                return (uint)CurReflectedType.InvokeMember(
                    "DecodedFrameRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }

        /// <summary>
        /// 视频渲染帧率（fps）。
        /// </summary>
        public uint RendererOutputFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("KwaiRemoteVideoStats", "Object is disposed.");
                }

                return (uint)CurReflectedType.InvokeMember(
                    "RendererOutputFrameRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }
        }
        #endregion
    }
}
