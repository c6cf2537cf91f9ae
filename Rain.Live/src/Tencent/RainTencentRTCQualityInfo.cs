/*
 * A read-only view of a user's network quality report that forwards UserId and Quality to an
 * object of a type resolved by name through RainLiveUtils. Instances come only from the internal
 * constructor, which wraps an object supplied elsewhere in the library. Dispose disposes that
 * object and clears it, after which both getters throw ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 用户网络质量统计信息。 Rain.Tencent.TencentRTCQualityInfo
    /// </summary>
    public class RainTencentRTCQualityInfo : IDisposable {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCQualityInfo";
        private object _instance = null;
        internal static Type ReflectedType {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        internal Type CurReflectedType { get; }

        /// <summary>
        /// 释放本对象所使用的所有资源。
        /// </summary>
        public void Dispose() {
            try {
                if (_instance != null) {
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null);
                    _instance = null;
                }
            } catch { }
        }

        internal object Instance { get { return _instance; } }
        /// <summary>
        /// Unlike the other wrappers, this constructor accepts a null instance. Such a wrapper
        /// reads as disposed from the start, and Dispose does nothing.
        /// </summary>
        internal RainTencentRTCQualityInfo(object instance) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = instance;
            CurReflectedType = ReflectedType;
        }
        private RainTencentRTCQualityInfo() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = null;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 远端用户的 userId。<br />
        /// Rain.Tencent.TencentRTCQualityInfo.userId
        /// </summary>
        public string UserId {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCQualityInfo", "Object is disposed."); }
                return (string)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
        }
        /// <summary>
        /// 网络质量。<br />
        /// Rain.Tencent.TencentRTCQualityInfo.quality
        /// </summary>
        public TRTCQuality Quality {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCQualityInfo", "Object is disposed."); }
                // Quality is unboxed as int and converted to TRTCQuality. Any integer the
                // underlying object reports passes through, even one with no named enum member.
                return (TRTCQuality)(int)CurReflectedType.InvokeMember("Quality", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }
}
