/*
 * Describes one shareable screen or window by forwarding its fields to an object of a type
 * resolved by name through RainLiveUtils. The thumbnail and icon images are exposed as
 * RainTencentRTCImageBuffer wrappers, created lazily and cached in _thumbBGRA and _iconBGRA. Their
 * setters either attach a new buffer or copy fields into the existing one. The internal
 * constructor, used by RainTencentRTCScreenCaptureSourceList.GetSourceInfo, adopts an existing
 * object; the public constructor creates a new one.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 枚举到的可分享源，可能为屏幕或窗口。 Rain.Tencent.TencentRTCScreenCaptureSourceInfo
    /// </summary>
    public class RainTencentRTCScreenCaptureSourceInfo : IDisposable {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCScreenCaptureSourceInfo";
        private object _instance = null;
        /// <summary>
        /// Cached wrappers for the underlying thumbnail and icon buffers. Each one is fetched again
        /// on the next read once its own Instance has become null.
        /// </summary>
        private RainTencentRTCImageBuffer _thumbBGRA = null;
        private RainTencentRTCImageBuffer _iconBGRA = null;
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
                    // stays set.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null);
                    _instance = null;
                }
            } catch { }
        }

        internal object Instance { get { return _instance; } }
        internal RainTencentRTCScreenCaptureSourceInfo(object instance) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            if (instance == null) { throw new ArgumentNullException("instance", "Argument is null."); }
            _instance = instance; 
            CurReflectedType = ReflectedType;
        }
        public RainTencentRTCScreenCaptureSourceInfo() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 屏幕分享的类型：
        /// <list type="bullet">
        /// <item>屏幕</item>
        /// <item>窗口</item>
        /// </list>
        /// Rain.Tencent.TencentRTCScreenCaptureSourceInfo.type
        /// </summary>
        public TRTCScreenCaptureSourceType Type {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                // The source type travels as an int in both directions and is cast to or from
                // TRTCScreenCaptureSourceType.
                return (TRTCScreenCaptureSourceType)(int)CurReflectedType.InvokeMember("Type", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); } CurReflectedType.InvokeMember("Type", BindingFlags.SetProperty, null, _instance, new object[] { (int)value }); }
        }
        /// <summary>
        /// 屏幕编号或窗口编号，取决于 type 的值。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureSourceInfo.sourceId
        /// </summary>
        public IntPtr SourceId {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                // Unboxed as IntPtr, so the underlying property must return exactly that type or
                // the cast throws InvalidCastException.
                return (IntPtr)CurReflectedType.InvokeMember("SourceId", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); } CurReflectedType.InvokeMember("SourceId", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 屏幕或窗口名称。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureSourceInfo.sourceName
        /// </summary>
        public string SourceName {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                return (string)CurReflectedType.InvokeMember("SourceName", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); } CurReflectedType.InvokeMember("SourceName", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// BRGA 格式的屏幕或窗口的缩略图。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureSourceInfo.thumbBGRA
        /// </summary>
        public RainTencentRTCImageBuffer ThumbBGRA {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                // A cached wrapper whose Instance is null has been disposed, so the buffer is
                // fetched and wrapped again. When the underlying buffer is null, no new wrapper is
                // made.
                if (_thumbBGRA == null || _thumbBGRA.Instance == null) {
                    object buf = CurReflectedType.InvokeMember("ThumbBGRA", BindingFlags.GetProperty, null, _instance, null);
                    if (buf != null) { _thumbBGRA = new RainTencentRTCImageBuffer(buf); }
                }
                return _thumbBGRA;
            }
            set {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                if(value == null) {
                    // Reading ThumbBGRA here refreshes the cache. The underlying property is
                    // cleared only when a thumbnail currently exists, so clearing an empty one
                    // makes no call.
                    if (ThumbBGRA != null) {
                        _thumbBGRA = null;
                        CurReflectedType.InvokeMember("ThumbBGRA", BindingFlags.SetProperty, null, _instance, new object[] { null });
                    }
                } else {
                    // Refreshing the cache first means an existing buffer is updated in place
                    // rather than replaced.
                    _thumbBGRA = ThumbBGRA;
                    if (_thumbBGRA == null ) {
                        // With no existing buffer, value's wrapped object is attached and value
                        // itself becomes the cache. The cache is then shared with the caller, and
                        // if the caller disposes value, the next read wraps the buffer again.
                        CurReflectedType.InvokeMember("ThumbBGRA", BindingFlags.SetProperty, null, _instance, new object[] { value.Instance });
                        _thumbBGRA = value;
                    } else {
                        // With an existing buffer, the four fields are copied across through
                        // forwarding setters, so value is not stored and stays independent. For
                        // example, a 320 by 180 value sets Width to 320 and Height to 180 on the
                        // existing buffer.
                        _thumbBGRA.Buffer = value.Buffer;
                        _thumbBGRA.Length = value.Length;
                        _thumbBGRA.Width = value.Width;
                        _thumbBGRA.Height = value.Height;
                    }
                }
            }
        }
        /// <summary>
        /// BRGA 格式的屏幕或窗口的图标图像。<br />
        /// Rain.Tencent.TencentRTCScreenCaptureSourceInfo.iconBGRA
        /// </summary>
        public RainTencentRTCImageBuffer IconBGRA {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                // Uses the same lazy fetch and refresh rule as ThumbBGRA, applied to the icon
                // buffer.
                if (_iconBGRA == null || _iconBGRA.Instance == null) {
                    object buf = CurReflectedType.InvokeMember("IconBGRA", BindingFlags.GetProperty, null, _instance, null);
                    if (buf != null) { _iconBGRA = new RainTencentRTCImageBuffer(buf); }
                }
                return _iconBGRA;
            }
            set {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCScreenCaptureSourceInfo", "Object is disposed."); }
                if (value == null) {
                    // Mirrors the ThumbBGRA setter: clearing calls the underlying setter only when
                    // an icon currently exists.
                    if (IconBGRA != null) {
                        _iconBGRA = null;
                        CurReflectedType.InvokeMember("IconBGRA", BindingFlags.SetProperty, null, _instance, new object[] { null });
                    }
                }else {
                    _iconBGRA = IconBGRA;
                    if (_iconBGRA == null) {
                        // Attaches value's wrapped object and caches value itself, so the caller
                        // and this object share one wrapper.
                        CurReflectedType.InvokeMember("IconBGRA", BindingFlags.SetProperty, null, _instance, new object[] { value.Instance });
                        _iconBGRA = value;
                    } else {
                        // Copies the fields into the existing icon buffer instead of replacing it,
                        // leaving value unreferenced.
                        _iconBGRA.Buffer = value.Buffer;
                        _iconBGRA.Length = value.Length;
                        _iconBGRA.Width = value.Width;
                        _iconBGRA.Height = value.Height;
                    }
                }
            }
        }
    }
}
