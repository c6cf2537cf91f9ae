/*
 * Holds screen-sharing options by forwarding five properties to an object of a type resolved by
 * name through RainLiveUtils. The parameterless constructor keeps the underlying type's own
 * defaults, while the second constructor passes all five values to the underlying constructor at
 * once. Both throw NotSupportedException when the type cannot be resolved. Instance exposes the
 * wrapped object to the rest of the assembly, and after Dispose each accessor throws
 * ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 屏幕分享的一些配置选项。 Rain.Tencent.TencentRTCScreenCaptureProperty
    /// </summary>
    public class RainTencentRTCScreenCaptureProperty : IDisposable {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCScreenCaptureProperty";
        /// <summary>
        /// Null after Dispose; every property accessor checks this before forwarding.
        /// </summary>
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
                    // If the underlying Dispose throws, the exception is swallowed and _instance
                    // stays set, because the assignment below is skipped.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null);
                    _instance = null;
                }
            } catch { }
        }

        internal object Instance { get { return _instance; } }
        #region 构造接口
        /// <summary>
        /// Creates the underlying object with its parameterless constructor, so every option starts
        /// at whatever value that type assigns.
        /// </summary>
        public RainTencentRTCScreenCaptureProperty() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        public RainTencentRTCScreenCaptureProperty(bool enableCaptureMouse, bool enableHighLight, bool enableHighPerformance, int highLightColor=9223974, int highLightWidth=0) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            // Activator picks the underlying constructor whose parameters match three bools
            // followed by two ints, in this order; if none matches, it throws
            // MissingMethodException. The color and width defaults are forwarded unchanged.
            _instance = Activator.CreateInstance(ReflectedType, enableCaptureMouse, enableHighLight, enableHighPerformance, highLightColor, highLightWidth);
            CurReflectedType = ReflectedType;
        }
        #endregion

        /// <summary>
        /// 是否捕捉鼠标。 Rain.Tencent.TencentRTCScreenCaptureProperty.enableCaptureMouse
        /// </summary>
        public bool EnableCaptureMouse {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); }
                // The value is unboxed as bool, so the underlying property must return bool or the
                // cast throws InvalidCastException.
                return (bool)CurReflectedType.InvokeMember("EnableCaptureMouse", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); } CurReflectedType.InvokeMember("EnableCaptureMouse", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 是否启动高亮，仅在企业版码流中有效。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureProperty.enableHighLight
        /// </summary>
        public bool EnableHighLight {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); }
                return (bool)CurReflectedType.InvokeMember("EnableHighLight", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); } CurReflectedType.InvokeMember("EnableHighLight", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 是否启用硬件加速，启用硬件采集后有以下限制：
        /// <list type="bullet">
        /// <item>采集的窗口如果出现遮盖（窗口之间遮挡）、最小化和关闭, 那么停止采集了。</item>
        /// <item>在 Windows 中，不能分享 UWP 应用的窗口。</item>
        /// </list>
        /// <br />
        /// Rain.Tencent.TencentRTCScreenCaptureProperty.enableHighPerformance
        /// </summary>
        /// <remark>目前MacOS上不支持。</remark>
        public bool EnableHighPerformance {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); }
                return (bool)CurReflectedType.InvokeMember("EnableHighPerformance", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); } CurReflectedType.InvokeMember("EnableHighPerformance", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }

        /// <summary>
        /// 高亮的边框颜色。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureProperty.highLightColor
        /// </summary>
        public int HighLightColor {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); }
                // The color is a plain int handed over as it is; no conversion to or from a Color
                // value happens here.
                return (int)CurReflectedType.InvokeMember("HighLightColor", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); } CurReflectedType.InvokeMember("HighLightColor", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }

        /// <summary>
        /// 高亮边框的粗细，以像素计算。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureProperty.highLightWidth
        /// </summary>
        public int HighLightWidth {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); }
                // No range check is made here, so any int, including zero or a negative number, is
                // forwarded to the underlying object.
                return (int)CurReflectedType.InvokeMember("HighLightWidth", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureProperty", "Object is disposed."); } CurReflectedType.InvokeMember("HighLightWidth", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
    }
}
