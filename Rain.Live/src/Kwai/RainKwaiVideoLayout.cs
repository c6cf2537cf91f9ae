/*
 * Presents a reflected video layout object through the RainRtcTranscodingUser base class. The
 * target's numeric user id, X, Y, W and H, and its screen-sharing and mute flags are forwarded
 * through Type.InvokeMember, each after a disposal check. The base class's virtual members are
 * built on top of these: UserId converts between string and ulong, Rectangle composes X, Y, W and
 * H, and PureAudio maps onto IsMuted. The wrapper either creates its own target or wraps one
 * handed in, and _needRelease decides whether Dispose forwards to the target's Dispose.
 */
#region Using Directives

using System;
using System.Reflection;
using Rain;

#endregion

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Rain.Kwai.KwaiVideoLayout
    /// </summary>
    public class RainKwaiVideoLayout : RainRtcTranscodingUser
    {
        #region Constants

        /// <summary>
        /// Lookup key for RainLiveUtils.GetReflectedType; both constructors reject a null result
        /// with NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiVideoLayout";

        #endregion

        #region Static Fiels

        /// <summary>
        /// 反射类型 Rain.Kwai.KwaiVideoLayout 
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
        /// Stays true for targets created here; when an existing target is wrapped, it comes from
        /// the constructor argument, and false leaves that target undisposed.
        /// </summary>
        private bool _needRelease = true;

        #endregion

        #region Properties

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    if (_needRelease)
                    {
                        // Only owned targets are disposed; an exception is swallowed, and
                        // _instance then stays set.
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new Object[] {});
                    }
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///  内部构造函数
        /// </summary>
        /// <param name="instance">注入目标实例</param>
        /// <param name="needRelease">是否需要释放对象</param>
        internal RainKwaiVideoLayout(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // A null target is rejected only after the support check, so an unsupported host
            // reports NotSupportedException first.
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }

        /// <summary>
        ///  无参构造函数
        /// </summary>
        public RainKwaiVideoLayout()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // Needs a public parameterless constructor on the target type; an object made here
            // always belongs to this wrapper, hence _needRelease = true.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 目标类的注入属性 public ulong UserId { get; set; }
        /// </summary>
        public UInt64 KUserId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                // Unboxing needs a boxed ulong from the target; any other boxed type throws
                // InvalidCastException.
                return (ulong)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("UserId", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 虚拟属性 public string UserId { get; set; }
        /// </summary>
        public override string UserId
        {
            get
            {
                // Formats the numeric id in decimal, so 42 reads as "42"; after Dispose this
                // throws ObjectDisposedException through KUserId.
                return this.KUserId.ToString();
            }
            set
            {
                UInt64 uv;
                // TryParse means a null, empty, negative, non-numeric or too-large string (above
                // 18446744073709551615) is ignored and the previous id stays; "42" sets 42.
                if (UInt64.TryParse(value, out uv))
                {
                    KUserId = uv;
                }
            }
        }

        /// <summary>
        /// 目标类的注入属性 public int X { get; set; }
        /// </summary>
        public Int32 X
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                // Each coordinate read is a separate reflective call with its own disposal check.
                return (int)CurReflectedType.InvokeMember("X", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("X", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public int Y { get; set; }
        /// </summary>
        public Int32 Y
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Y", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Y", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public int W { get; set; }
        /// </summary>
        public Int32 W
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("W", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("W", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public int H { get; set; }
        /// </summary>
        public Int32 H
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("H", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("H", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 虚拟属性 public RainRectangle Rectangle { get; set; }
        /// </summary>
        public override RainRectangle Rectangle
        {
            get
            {
                // Four separate reflective reads build the rectangle as (X, Y, W, H), with W and H
                // as its width and height.
                return new RainRectangle(X, Y, W, H);
            }
            set
            {
                // Written in the order X, Y, W, H; if one setter throws, the earlier ones have
                // already been applied to the target.
                X = value.X;
                Y = value.Y;
                W = value.Width;
                H = value.Height;
            }
        }

        /// <summary>
        /// 虚拟属性 public int ZOrder { get; set; }
        /// </summary>
        public override Int32 ZOrder
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// 目标类的注入属性 public bool IsScreenSharing { get; set; }
        /// </summary>
        public Boolean IsScreenSharing
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                // Unboxing needs a boxed bool; a null result throws instead of reading as false.
                return (bool)CurReflectedType.InvokeMember("IsScreenSharing", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("IsScreenSharing", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 目标类的注入属性 public bool IsMuted { get; set; }
        /// </summary>
        public Boolean IsMuted
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                return (bool)CurReflectedType.InvokeMember("IsMuted", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiVideoLayout", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("IsMuted", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 虚拟属性 public bool PureAudio { get; set; }
        /// </summary>
        public override bool PureAudio
        {
            get
            {
                // PureAudio has no state of its own, so setting either property changes both;
                // PureAudio = true sets IsMuted to true.
                return IsMuted;
            }
            set
            {
                IsMuted = value;
            }
        }

        #endregion
    }
}
