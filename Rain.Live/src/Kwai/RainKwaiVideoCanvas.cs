/*
 * Creates its own object of the reflected canvas type through Activator.CreateInstance, using one
 * of three constructor shapes. It exposes five of the target's properties as read-write wrappers,
 * each of which checks for disposal and then goes through Type.InvokeMember. Every constructor
 * here builds a fresh target, so Dispose always forwards to the target's Dispose. RenderScaleMode
 * crosses to the target as a plain int, both in the constructor and in the setter.
 */
#region Using Directives

using System;
using System.Reflection;
using Rain;

#endregion

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Rain.Kwai.KwaiVideoCanvas
    /// </summary>
    public class RainKwaiVideoCanvas : IDisposable
    {
        #region Constants

        /// <summary>
        /// Lookup key for RainLiveUtils.GetReflectedType; each constructor refuses to build a
        /// canvas when the lookup yields null.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiVideoCanvas";

        #endregion

        #region Static Fiels

        /// <summary>
        /// 反射类型 Rain.Kwai.KwaiVideoCanvas 
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #endregion

        #region Fiels

        /// <summary>
        /// The created target; it stays non-null until Dispose, and every accessor treats null as
        /// disposed.
        /// </summary>
        private object _instance;

        #endregion

        #region Properties

        /// <summary>
        /// 注入目标反射类型
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            // Exceptions from the forwarded Dispose are dropped; in that case _instance is not
            // cleared.
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new Object[] {});
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 对象实例
        /// </summary>
        internal object Instance { get { return _instance; } }

        #endregion

        #region Constructors

        /// <summary>
        ///  无参构造函数
        /// </summary>
        public RainKwaiVideoCanvas()
        {
            // Support is checked before creation, so no target is built on a host without the
            // reflected assembly.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // Needs a public parameterless constructor on the target type; otherwise
            // Activator.CreateInstance throws MissingMethodException.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        ///  目标类的构造函数 public KwaiVideoCanvas(IntPtr? hwnd, RenderScaleMode renderMode, bool mirror, String channelId, ulong userId)
        /// </summary>
        /// <param name="hwnd">传入参数</param>
        /// <param name="renderMode">传入参数</param>
        /// <param name="mirror">传入参数</param>
        /// <param name="channelId">传入参数</param>
        /// <param name="userId">传入参数</param>
        public RainKwaiVideoCanvas(IntPtr? hwnd, RenderScaleMode renderMode, bool mirror, String channelId, UInt64 userId)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // The argument order must match the target constructor. renderMode is passed as its
            // numeric value, so the local enum and the target's enum are matched by number, not by
            // name. A null hwnd boxes to null.
            _instance = Activator.CreateInstance(ReflectedType, new object[] { hwnd, (int)renderMode, mirror, channelId, userId });
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        ///  目标类的构造函数 public KwaiVideoCanvas(IntPtr? hwnd, String channelId, ulong userId)
        /// </summary>
        /// <param name="hwnd">传入参数</param>
        /// <param name="channelId">传入参数</param>
        /// <param name="userId">传入参数</param>
        public RainKwaiVideoCanvas(IntPtr? hwnd, String channelId, UInt64 userId)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // In this shape no render mode or mirror flag is passed to the target.
            _instance = Activator.CreateInstance(ReflectedType, new object[] { hwnd, channelId, userId });
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 目标类的注入属性 public IntPtr? View { get; set; }
        /// </summary>
        public IntPtr? View
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // A boxed IntPtr unboxes to a non-null IntPtr? and a null result to null, so a
                // canvas without a view reads as null rather than throwing.
                return (IntPtr?)CurReflectedType.InvokeMember("View", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // The nullable is boxed on the way in, so setting View to null hands null to the
                // target setter.
                CurReflectedType.InvokeMember("View", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 RenderScaleMode RenderScaleMode { get; set; }
        ///</summary>
        public RenderScaleMode RenderScaleMode
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // Unboxing succeeds only when the boxed value's underlying type matches
                // RenderScaleMode's; any other boxed type throws InvalidCastException.
                return (RenderScaleMode)CurReflectedType.InvokeMember("RenderScaleMode", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // Sent as int, as in the constructor; for example, a mode whose value is 1 reaches
                // the target as 1, whatever it is called on the target side.
                CurReflectedType.InvokeMember("RenderScaleMode", BindingFlags.SetProperty, null, _instance, new object[] { (int)value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public bool Mirror { get; set; }
        /// </summary>
        public Boolean Mirror
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // Unboxing needs a boxed bool; a null result throws rather than reading as false.
                return (bool)CurReflectedType.InvokeMember("Mirror", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Mirror", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public string ChannelId { get; set; }
        /// </summary>
        public String ChannelId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                return (string)CurReflectedType.InvokeMember("ChannelId", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // A null channel id is passed through unchanged; this wrapper does no validation
                // of its own.
                CurReflectedType.InvokeMember("ChannelId", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public ulong UserId { get; set; }
        /// </summary>
        public UInt64 UserId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                // The ulong is unboxed on read and boxed unchanged on write, so ids above
                // Int64.MaxValue survive the round trip.
                return (ulong)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoCanvas", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("UserId", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }
        #endregion
    }
}
