/*
 * Wraps three statistics objects, whose types are resolved by name through RainLiveUtils: overall,
 * per local stream and per remote user. It exposes their members as typed properties.
 * RainTencentRTCStatistics is the entry point: its two Get...Array methods call the wrapped
 * object's methods of the same name, read each element by reflection, wrap it in
 * RainTencentRTCLocalStatistics or RainTencentRTCRemoteStatistics, and cache the list for later
 * calls. All three classes share one pattern. Constructors throw NotSupportedException when the
 * assembly or type cannot be resolved, and properties throw ObjectDisposedException once the
 * wrapped object is null. Dispose forwards to the wrapped object's public Dispose and swallows any
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rain.Live.Tencent
{
    /// <summary> 腾讯RTCStatistics，傻瓜化
    /// </summary>
    public class RainTencentRTCStatistics : IDisposable
    {
        #region 容器

        /// <summary>
        /// Must name the wrapped type exactly; if GetReflectedType returns null for it, every
        /// constructor throws NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCStatistics";

        private object _instance;

        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        /// <summary>
        /// Set once in the constructor; all reflective reads, both array calls and the Dispose call
        /// go through this Type.
        /// </summary>
        internal Type CurReflectedType { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // If this call throws, the exception is swallowed before _instance is cleared,
                    // so the wrapper stays usable and a second Dispose retries. Child wrappers
                    // cached in _localStatistics and _remoteStatistics are not disposed here.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        #endregion

        #region 构造函数

        internal object Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// No check is made that instance is of the resolved type, so a mismatch surfaces only when
        /// a member is first read.
        /// </summary>
        internal RainTencentRTCStatistics(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Nothing in this class calls it; it would leave _instance null, so every member would
        /// throw ObjectDisposedException.
        /// </summary>
        private RainTencentRTCStatistics()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = null;
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region 属性函数

        /// <summary>
        /// 上行丢包个数
        /// </summary>
        public uint UpLoss
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                // Unboxing to uint needs an exact boxed uint; a signed int or a long from the
                // wrapped property would throw InvalidCastException. The same holds for every uint
                // property below.
                return (uint)CurReflectedType.InvokeMember("UpLoss", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 下行丢包个数
        /// </summary>
        public uint DownLoss
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("DownLoss", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 本地app的cpu使用率
        /// </summary>
        public uint AppCpu
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("AppCpu", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 本地系统的cpu使用率
        /// </summary>
        public uint SystemCpu
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("SystemCpu", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 基站到腾讯云的延迟
        /// </summary>
        public uint RTT
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                // Unlike the speed-test result's int RTT, this value is read and cast as uint.
                return (uint)CurReflectedType.InvokeMember("RTT", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 从服务器接收的字节数，视频、音频和辅路的总和
        /// </summary>
        public uint ReceivedBytes
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("ReceivedBytes", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 向服务器发送的字节数，视频、音频和辅路的总和
        /// </summary>
        public uint SentBytes
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("SentBytes", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        #endregion

        #region 子对象

        /// <summary>
        /// Filled lazily by GetLocalStatisticsArray and then kept for the life of this wrapper. It
        /// stays null when the wrapped call yields no usable elements.
        /// </summary>
        private List<RainTencentRTCLocalStatistics> _localStatistics;

        /// <summary>
        /// 本地统计数据数组
        /// </summary>
        public RainTencentRTCLocalStatistics[] GetLocalStatisticsArray()
        {
            // Checked before the cache, so even results that were already built are unavailable
            // after Dispose.
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

            // Only the first call that produces elements queries the wrapped object. Later calls
            // reuse the cached wrappers, so the result reflects the state at that first call.
            if (_localStatistics == null)
            {
                // Invokes a public instance method of this name on the wrapped type with no
                // arguments.
                var array = CurReflectedType.InvokeMember("GetLocalStatisticsArray", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);

                if (array != null)
                {
                    // The returned object's type is unknown at compile time, so Length is read by
                    // reflection. The cast requires a boxed int, and the call throws if the type
                    // has no such property.
                    int length = (int)array.GetType().InvokeMember("Length", BindingFlags.GetProperty, null, array, null);

                    // Item is the name an indexer compiles to by default. If the returned type has
                    // no public property of that name, propItem is null and nothing is wrapped.
                    // GetProperty throws AmbiguousMatchException if more than one Item overload
                    // exists.
                    PropertyInfo propItem = array.GetType().GetProperty("Item");

                    // A zero length or a missing indexer leaves _localStatistics null, so the
                    // method returns null rather than an empty array, and the next call queries
                    // again.
                    if (length > 0 && propItem != null)
                    {
                        _localStatistics = new List<RainTencentRTCLocalStatistics>();

                        for (int i = 0; i < length; i++)
                        {
                            // Reads element i through the indexer, passing a single int index.
                            var obj = propItem.GetValue(array, new object[] { i });

                            // Null elements are skipped, so the result can be shorter than Length.
                            // With Length 3 and element 1 null, two wrappers are returned, for
                            // elements 0 and 2.
                            if (obj != null)
                                _localStatistics.Add(new RainTencentRTCLocalStatistics(obj));
                        }
                    }
                }
            }

            // ToArray gives each caller a new array, but the wrappers inside are shared across
            // calls. Disposing one makes it throw ObjectDisposedException in every later result
            // too.
            return _localStatistics != null ? _localStatistics.ToArray() : null;
        }

        /// <summary>
        /// Same lazy, keep-once-filled caching as _localStatistics, for the remote array.
        /// </summary>
        private List<RainTencentRTCRemoteStatistics> _remoteStatistics;

        /// <summary>
        /// 远端统计数据数组
        /// </summary>
        public RainTencentRTCRemoteStatistics[] GetRemoteStatisticsArray()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRTCStatistics", "Object is disposed.");

            if (_remoteStatistics == null)
            {
                // Mirrors GetLocalStatisticsArray step for step, with the same rules on null
                // elements, zero length and a missing Length or Item.
                var array = CurReflectedType.InvokeMember("GetRemoteStatisticsArray", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);

                if (array != null)
                {
                    int length = (int)array.GetType().InvokeMember("Length", BindingFlags.GetProperty, null, array, null);

                    PropertyInfo propItem = array.GetType().GetProperty("Item");

                    if (length > 0 && propItem != null)
                    {
                        _remoteStatistics = new List<RainTencentRTCRemoteStatistics>();

                        for (int i = 0; i < length; i++)
                        {
                            var obj = propItem.GetValue(array, new object[] { i });

                            if (obj != null)
                                _remoteStatistics.Add(new RainTencentRTCRemoteStatistics(obj));
                        }
                    }
                }
            }

            // Returns null when nothing was cached, so callers must check before iterating.
            return _remoteStatistics != null ? _remoteStatistics.ToArray() : null;
        }

        #endregion
    }

    /// <summary>
    /// 腾讯RTCLocalStatistics，傻瓜化
    /// </summary>
    public class RainTencentRTCLocalStatistics : IDisposable
    {
        #region 容器

        /// <summary>
        /// Resolved by name like the parent's type. If it does not resolve, building each element
        /// wrapper throws NotSupportedException, which propagates out of GetLocalStatisticsArray.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCLocalStatistics";

        private object _instance;

        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        internal Type CurReflectedType { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // Disposes the wrapped element. Because instances are shared through the
                    // parent's cache, this affects every array the parent has returned or will
                    // return.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        #endregion

        #region 构造函数

        internal object Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// GetLocalStatisticsArray calls this once for each non-null element of the reflected
        /// array.
        /// </summary>
        internal RainTencentRTCLocalStatistics(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Nothing in this class calls it; an object built this way would throw
        /// ObjectDisposedException from every property.
        /// </summary>
        private RainTencentRTCLocalStatistics()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = null;
            CurReflectedType = ReflectedType;
        }

        #endregion

        /// <summary>
        /// 画面宽度
        /// </summary>
        public uint Width
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 画面高度
        /// </summary>
        public uint Height
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 帧率
        /// </summary>
        public uint FrameRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("FrameRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 视频码率(kbps)
        /// </summary>
        public uint VideoBitrate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                // The value is passed through exactly as the wrapped property reports it; no unit
                // conversion is done here.
                return (uint)CurReflectedType.InvokeMember("VideoBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 音频采样率
        /// </summary>
        public uint AudioSampleRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("AudioSampleRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 音频码率(kbps)
        /// </summary>
        public uint AudioBitrate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("AudioBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 流类型（大画面、小画面、辅流）
        /// </summary>
        public TRTCVideoStreamType StreamType
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCLocalStatistics", "Object is disposed.");

                // Unboxed as int first, so the reflected value must be a boxed int or an int-based
                // enum. The number carries over unchanged into TRTCVideoStreamType.
                return (TRTCVideoStreamType)(int)CurReflectedType.InvokeMember("StreamType", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }

    /// <summary>
    /// 腾讯RTCRemoteStatistics，傻瓜化
    /// </summary>
    public class RainTencentRTCRemoteStatistics : IDisposable
    {
        #region 容器

        /// <summary>
        /// Resolved independently of the parent's type. When this name does not resolve, building
        /// remote wrappers throws NotSupportedException even if the parent type exists.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCRemoteStatistics";

        private object _instance;

        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        internal Type CurReflectedType { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // Failures here are swallowed and leave _instance set, so the wrapper stays
                    // readable afterwards.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        #endregion

        #region 构造函数

        internal object Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// GetRemoteStatisticsArray calls this once for each non-null element of the reflected
        /// array.
        /// </summary>
        internal RainTencentRTCRemoteStatistics(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        private RainTencentRTCRemoteStatistics()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = null;
            CurReflectedType = ReflectedType;
        }

        #endregion

        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserId
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                // The cast requires a string or null from the wrapped property.
                return (string)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 丢包率（%）
        /// </summary>
        public uint FinalLoss
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                // Read as uint with no scaling applied here.
                return (uint)CurReflectedType.InvokeMember("FinalLoss", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 画面宽度
        /// </summary>
        public uint Width
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 画面高度
        /// </summary>
        public uint Height
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 帧率
        /// </summary>
        public uint FrameRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("FrameRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 视频码率(kbps)
        /// </summary>
        public uint VideoBitrate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("VideoBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 音频采样率
        /// </summary>
        public uint AudioSampleRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("AudioSampleRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 音频码率(kbps)
        /// </summary>
        public uint AudioBitrate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                return (uint)CurReflectedType.InvokeMember("AudioBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 流类型（大画面、小画面、辅流）
        /// </summary>
        public TRTCVideoStreamType StreamType
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCRemoteStatistics", "Object is disposed.");

                // Same int unboxing as the local StreamType: the value must be a boxed int or an
                // int-based enum.
                return (TRTCVideoStreamType)(int)CurReflectedType.InvokeMember("StreamType", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }
}
