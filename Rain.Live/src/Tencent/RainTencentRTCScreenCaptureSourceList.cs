/*
 * Wraps an enumeration result of shareable screens and windows, with its type resolved by name
 * through RainLiveUtils. The item count is read once in the constructor. GetSourceInfo checks each
 * index against that stored count before asking the underlying object for the item, then wraps the
 * item in a new RainTencentRTCScreenCaptureSourceInfo.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 枚举列表结果集。 Rain.Tencent.TencentRTCScreenCaptureSourceList
    /// </summary>
    public class RainTencentRTCScreenCaptureSourceList : IDisposable {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCScreenCaptureSourceList";
        private object _instance = null;
        /// <summary>
        /// Stays 0 when the constructor receives null, and is never refreshed after construction.
        /// </summary>
        private int _count;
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
        private RainTencentRTCScreenCaptureSourceList() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            CurReflectedType = ReflectedType;
        }
        internal RainTencentRTCScreenCaptureSourceList(object instance) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = instance; 
            CurReflectedType = ReflectedType;
            // GetCount's result is unboxed as uint and then converted to int. Unboxing it directly
            // to int would throw InvalidCastException for a boxed uint.
            if(_instance != null) { _count = (int)(uint)CurReflectedType.InvokeMember("GetCount", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null); }
        }

        /// <summary>
        /// 屏幕或窗口数
        /// </summary>
        public int Count { get { return _count; } }

        /// <summary>
        /// 获取指定下标的屏幕或窗口数据
        /// </summary>
        /// <param name="index">要获取的屏幕或窗口数据的下标。</param>
        /// <returns>屏幕或窗口的数据</returns>
        /// <exception cref="ArgumentOutOfRangeException">若 index 超出 Count 范围则抛出此异常。</exception>
        public RainTencentRTCScreenCaptureSourceInfo GetSourceInfo(int index) {
            if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceList", "Object is disposed."); }
            // The disposal check comes first, so a disposed list throws ObjectDisposedException
            // even for a bad index. With a count of 3, indexes 0 to 2 pass, while 3 or -1 throw
            // before the underlying object is called.
            if(index >= _count || index < 0) { throw new ArgumentOutOfRangeException("index", index, "Argument is out of range."); }
            // The index is boxed as uint, the same type GetCount returns.
            object o = CurReflectedType.InvokeMember("GetSourceInfo", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, new object[] { (uint)index });
            RainTencentRTCScreenCaptureSourceInfo v = null;
            // Each call builds a new wrapper, so two calls with the same index return separate
            // wrappers. A null item is returned as null.
            if (o != null) { v = new RainTencentRTCScreenCaptureSourceInfo(o); }
            return v;
        }
    }
}
