/*
 * Wraps an image buffer object whose type is looked up by name through RainLiveUtils, and forwards
 * each property read and write to that object with Type.InvokeMember. Both constructors throw
 * NotSupportedException when the assembly or type cannot be resolved. The public constructor
 * creates a fresh object, while the internal one adopts an existing object. After Dispose clears
 * the held object, every property accessor throws ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 图片的数据结构，主要用于视频数据截图使用。 Rain.Tencent.TencentRTCImageBuffer
    /// </summary>
    public class RainTencentRTCImageBuffer : IDisposable {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCImageBuffer";
        /// <summary>
        /// The wrapped object; null means disposed, and every accessor checks it before forwarding.
        /// </summary>
        private object _instance = null;
        internal static Type ReflectedType {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        /// <summary>
        /// Captured once in the constructor so that every forwarded call uses the Type the object
        /// was created or accepted under.
        /// </summary>
        internal Type CurReflectedType { get; }

        /// <summary>
        /// 释放本对象所使用的所有资源。
        /// </summary>
        public void Dispose() {
            try {
                // The wrapped object's public Dispose is called before the reference is cleared.
                // If that call throws, the exception is swallowed and the reference stays set, so
                // a later Dispose tries again.
                if (_instance != null) {
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null);
                    _instance = null;
                }
            } catch { }
        }

        /// <summary>
        /// Exposes the wrapped object so other wrappers, such as the screen-capture source info,
        /// can hand it to the underlying API or test whether this wrapper was disposed.
        /// </summary>
        internal object Instance { get { return _instance; } }
        /// <summary>
        /// Adopts an object handed out by the underlying API. A null instance is rejected here, so
        /// a live wrapper holds an object until it is disposed.
        /// </summary>
        internal RainTencentRTCImageBuffer(object instance) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            if (instance == null) { throw new ArgumentNullException("instance", "Argument is null."); }
            _instance = instance; 
            CurReflectedType = ReflectedType;
        }
        public RainTencentRTCImageBuffer() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            // Needs a public parameterless constructor on the reflected type; otherwise
            // Activator.CreateInstance throws MissingMethodException.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 图片的数据。<br />
        /// Rain.Tencent.TencentRTCImageBuffer.buffer
        /// </summary>
        public byte[] Buffer {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); }
                // The result is cast straight to byte[], so a null buffer on the underlying object
                // comes back as null.
                return (byte[])CurReflectedType.InvokeMember("Buffer", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); } CurReflectedType.InvokeMember("Buffer", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 图片的数据长度。<br />
        /// Rain.Tencent.TencentRTCImageBuffer.length
        /// </summary>
        public uint Length {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); }
                // The value is unboxed as uint, so the underlying property must return exactly
                // that type or the cast throws InvalidCastException.
                return (uint)CurReflectedType.InvokeMember("Length", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); } CurReflectedType.InvokeMember("Length", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 图片的宽 <br />
        /// Rain.Tencent.TencentRTCImageBuffer.width
        /// </summary>
        public uint Width {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); }
                return (uint)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); } CurReflectedType.InvokeMember("Width", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 图片的高 <br />
        /// Rain.Tencent.TencentRTCImageBuffer.height
        /// </summary>
        public uint Height {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); }
                return (uint)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCImageBuffer", "Object is disposed."); } CurReflectedType.InvokeMember("Height", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
    }
}
