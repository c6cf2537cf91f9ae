/*
 * Wraps one image object whose type is looked up by name at run time, and exposes its Url,
 * position and size through reflection. Each property checks that the wrapped object is still held
 * and then forwards to the same-named member with Type.InvokeMember, storing nothing locally. The
 * public constructors create the object with Activator.CreateInstance, and this wrapper then owns
 * it. The internal constructor accepts an existing object with an explicit ownership flag.
 * Instance hands the wrapped object to RainAgoraLiveTranscoding for SetWatermark and
 * SetBackgroundImage.
 */
using System;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Agora 水印和背景图片
    /// </summary>
    public class RainAgoraRtcImage:IDisposable
    {
        #region 变量

        // 类名
        private const string CLASSNAME = "Rain.Agora.AgoraRtcImage";

        // 实例
        private object _instance;

        #endregion

        #region 静态属性

        /// <summary>
        /// 类型
        /// </summary>
        internal static Type ReflectedType
        {
            // Looked up again on every read. A null result makes every constructor throw
            // NotSupportedException.
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// 类型
        /// </summary>
        internal Type CurReflectedType { get; }

        #endregion

        #region 构造和析构

        /// <summary>
        /// 释放当前管理的资源
        /// </summary>
        public void Dispose()
        {
            // Disposes the wrapped object only when owned, then clears the reference so the
            // properties throw ObjectDisposedException. Exceptions are swallowed, and a repeated
            // call does nothing.
            try
            {
                if (_instance != null)
                {
                    if (this._needRelease)
                    {
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    }
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// 实例
        /// </summary>
        internal object Instance
        {
            // Returns null after Dispose. RainAgoraLiveTranscoding checks for that and passes null
            // on instead.
            get { return this._instance; }
        }

        /// <summary>
        /// 是否需要释放
        /// </summary>
        private bool _needRelease = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="instance">图片实例</param>
        /// <param name="needRelease">是否释放</param>
        internal RainAgoraRtcImage(object instance, bool needRelease)
        {
            // Wraps an existing image object. needRelease false leaves its disposal to whoever
            // supplied it.
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RainAgoraRtcImage()
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // Uses the reflected type's public parameterless constructor; the new object is owned
            // and disposed with this wrapper.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <param name="x">坐标X</param>
        /// <param name="y">坐标Y</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public RainAgoraRtcImage(string url, int x, int y, int width, int height)
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // Activator picks the reflected constructor that matches these five arguments in this
            // order (string, int, int, int, int). If there is none, the call throws and no wrapper
            // is made.
            _instance = Activator.CreateInstance(ReflectedType, new object[] { url, x, y, width, height });
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }

        #endregion

        #region Url、X、Y、Width和Height

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Url
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                // The (string) cast passes a null Url through as null.
                return (string)CurReflectedType.InvokeMember("Url", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                // No check is made here, so null or any string is handed directly to the wrapped
                // object.
                CurReflectedType.InvokeMember("Url", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// X坐标
        /// </summary>
        public int X
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                // X, Y, Width and Height are all unboxed straight to int. None of their setters
                // check ranges or signs.
                return (int)CurReflectedType.InvokeMember("X", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("X", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        public int Y
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Y", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Y", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public int Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Width", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        public int Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRtcImage", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Height", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        #endregion
    }
}
