/*
 * Wraps one per-user layout entry whose type is looked up by name at run time, giving it the
 * RainRtcTranscodingUser shape that RainAgoraLiveTranscoding.SetUsers accepts. Most properties
 * check that the wrapped object is still held and forward through Type.InvokeMember to the
 * same-named reflected member. A few are built on top of those. UserId converts between the
 * numeric UId and a string, and Rectangle reads or writes X, Y, Width and Height as four separate
 * calls. PureAudio hides the video by moving it past the left edge, remembering the old X in
 * _lastViewX so it can be put back.
 */
using System;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Agora 单个用户的合图布局类
    /// </summary>
    public class RainAgoraTranscodingUser : RainRtcTranscodingUser
    {
        #region 变量定义

        // 类名
        private const string CLASSNAME = "Rain.Agora.AgoraTranscodingUser";

        // 释放实例
        private bool _needRelease = true;
        
        // 隐藏画面前的X坐标
        private int _lastViewX;

        #endregion

        #region 静态属性

        /// <summary>
        /// 类型
        /// </summary>
        internal static Type ReflectedType
        {
            // Looked up again on every read. A null result makes both constructors throw
            // NotSupportedException.
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        #endregion

        #region 构造和析构

        /// <summary>
        /// 释放当前管理的资源
        /// </summary>
        public override void Dispose()
        {
            // Disposes the wrapped object only when owned, then clears the reference; exceptions
            // are swallowed. Wrappers from RainAgoraLiveTranscoding.GetTranscodingUsers are owned,
            // so disposing them disposes the objects they read.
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
        /// 构造函数
        /// </summary>
        /// <param name="instance">用户实例</param>
        /// <param name="needRelease">是否释放</param>
        internal RainAgoraTranscodingUser(object instance, bool needRelease)
        {
            // Wraps an existing user object, and needRelease decides whether Dispose also disposes
            // it.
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
        public RainAgoraTranscodingUser()
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // Creates a new owned object through the reflected type's public parameterless
            // constructor.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }

        #endregion

        #region 布局属性

        /// <summary>
        /// 用户id
        /// </summary>
        public uint UId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                // The boxed result is unboxed to uint, so the reflected UId has to return a uint.
                return (uint)CurReflectedType.InvokeMember("UId", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("UId", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 用户id
        /// </summary>
        public override string UserId
        {
            get
            {
                // UserId is the decimal text of UId; for example, 42 becomes "42".
                return this.UId.ToString();
            }
            set
            {
                uint outValue;
                // Text that uint.TryParse rejects leaves UId unchanged with no error. This covers
                // "abc", "-1", null and "4294967296", which is one past uint.MaxValue.
                if (uint.TryParse(value, out outValue))
                {
                    this.UId = outValue;
                }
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
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("X", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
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
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Y", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Y", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频宽度
        /// </summary>
        public int Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Width", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频高度
        /// </summary>
        public int Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Height", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 设置区域
        /// </summary>
        public override RainRectangle Rectangle
        {
            get
            {
                // Each of the four reads goes through reflection separately, and each throws
                // ObjectDisposedException after Dispose.
                return new RainRectangle(this.X, this.Y, this.Width, this.Height);
            }
            set
            {
                // The members are set one at a time, so if a later one throws, the earlier ones
                // have already changed. Setting X here does not update _lastViewX.
                this.X = value.X;
                this.Y = value.Y;
                this.Width = value.Width;
                this.Height = value.Height;
            }
        }

        /// <summary>
        /// 图层叠加顺序
        /// </summary>
        public override int ZOrder
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("ZOrder", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("ZOrder", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频透明度
        /// </summary>
        public double Alpha
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                return Convert.ToDouble(CurReflectedType.InvokeMember("Alpha", BindingFlags.GetProperty, null, _instance, null));
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                // The setter passes a boxed double to the reflected Alpha as it is, with no range
                // check.
                CurReflectedType.InvokeMember("Alpha", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }
        
        /// <summary>
        /// 控制是否是使用单音频播放(使图片消失, 不显示直播画面图片)，单音频指播放时只有声音，没有图像
        /// </summary>
        public override bool PureAudio
        {
            get
            {
                // The view counts as hidden when its right edge X + Width is at or left of 0, or
                // when Y + Height is at most 0. For example, X = -201 and Width = 200 give -1, so
                // the result is true.
                return this.X + this.Width <= 0 || !(this.Y + this.Height > 0);
            }
            set
            {
                int right = this.X + this.Width;
                if (value)
                {
                    // Hiding shifts X left by right + 1 so the right edge lands at -1. For
                    // example, X = 100 and Width = 200 give right = 300, then _lastViewX = 100 and
                    // X = 100 - 301 = -201. If right is already 0 or less, nothing moves and the
                    // saved X is kept, so setting true twice does not lose it.
                    if (right > 0)
                    {
                        this._lastViewX = this.X;
                        this.X -= (right + 1);
                    }
                }
                else
                {
                    // Showing restores the saved X only when the view is past the left edge; a
                    // view hidden only through Y stays as it is. _lastViewX starts at 0, so
                    // showing a view that this setter never hid puts it at X = 0.
                    if (right <= 0)
                    {
                        this.X = this._lastViewX;
                    }
                }
            }
        }

        /// <summary>
        /// 音频声道
        /// </summary>
        public int AudioChannel
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                // AudioChannel is a plain int passed in both directions, with no check against any
                // set of allowed values.
                return (int)CurReflectedType.InvokeMember("AudioChannel", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraTranscodingUser", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("AudioChannel", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        #endregion
    }
}
