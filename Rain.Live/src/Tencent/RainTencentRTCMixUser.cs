/*
 * Represents one user placed in a cloud mixed stream, implementing the RainRtcTranscodingUser
 * members by forwarding them to an object of a type resolved by name through RainLiveUtils. The
 * left/top/right/bottom Rect is cached as a RainTencentRECT wrapper. The generic Rectangle and
 * IsMainStream members are computed from Rect and StreamType rather than stored separately.
 * Whether Dispose also disposes the wrapped object depends on the needRelease flag given at
 * construction.
 */
using System;
using System.Reflection;
using System.Drawing;

namespace Rain.Live.Tencent {
    /// <summary>
    /// 云端混流指定的用户信息类。 Rain.Tencent.TencentRTCMixUser。
    /// </summary>
    public class RainTencentRTCMixUser : RainRtcTranscodingUser {
        private const string CLASSNAME = "Rain.Tencent.TencentRTCMixUser";
        /// <summary>
        /// 缓存的混流用户信息。
        /// </summary>
        private RainTencentRECT _rtRect;
        /// <summary>
        /// Declared new to hide the inherited ReflectedType, so members of this class resolve this
        /// file's CLASSNAME.
        /// </summary>
        internal new static Type ReflectedType {
            get {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        /// <summary>
        /// 释放本对象所使用的所有资源。
        /// </summary>
        public override void Dispose() {
            try {
                if (_instance != null) {
                    // When _needRelease is false, the wrapped object is only dropped and not
                    // disposed, which leaves its lifetime to whoever passed it in. _instance is
                    // still cleared, so accessors report disposal afterwards.
                    if (_needRelease) {
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, _instance, null);
                    }
                    _instance = null;
                }
            } catch { }
        }

        #region 构造接口
        /// <summary>
        /// Defaults to true, so objects created by the parameterless constructor are disposed
        /// together with this wrapper.
        /// </summary>
        private bool _needRelease = true;
        /// <summary>
        /// Adopts an existing object. Pass needRelease as false when something else is responsible
        /// for disposing it.
        /// </summary>
        public RainTencentRTCMixUser(object instance, bool needRelease) {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            if (instance == null) { throw new ArgumentNullException("instance", "Argument is null."); }
            _instance = instance; 
            _needRelease = needRelease;
            CurReflectedType = ReflectedType;
        }

        public RainTencentRTCMixUser() {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null) { throw new NotSupportedException("Tencent is not supported."); }
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }
        #endregion

        #region IRainRtcMixUser
        /// <summary>
        /// 指定的 RTC 用户的 userId，支持数字和字母，长度不超过64字节。<br />
        /// Rain.Tencent.TencentRTCMixUser.userId
        /// </summary>
        public override string UserId {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                return (string)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); } CurReflectedType.InvokeMember("UserId", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 指定的 RTC 房间 roomId，支持数字和字母，长度不超过64字节。<br />
        /// Rain.Tencent.TencentRTCMixUser.roomId
        /// </summary>
        public string RoomId {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                return (string)CurReflectedType.InvokeMember("RoomId", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); } CurReflectedType.InvokeMember("RoomId", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 用户在面板中的显示位置。<br />
        /// Rain.Tencent.TencentRTCMixUser.rect
        /// </summary>
        public RainTencentRECT Rect {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                // The wrapper is built on the first successful read and reused after that; later
                // reads return the cached wrapper without asking the underlying object again.
                // While the underlying Rect is null, each read queries it again.
                if (_rtRect == null) {
                    object o = CurReflectedType.InvokeMember("Rect", BindingFlags.GetProperty, null, _instance, null);
                    if (o != null) { _rtRect = new RainTencentRECT(o); }
                }
                return _rtRect;
            }
            set {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                if (value == null) { throw new ArgumentNullException("value", "Argument is null."); }
                // Reading Rect first fills the cache from the underlying object if it already has
                // a rectangle, so an existing RECT is updated in place rather than replaced.
                if (_rtRect == null) { _rtRect = Rect; }
                if (_rtRect == null) {
                    // A copy of value is built and its Instance is assigned, so the caller's value
                    // is never stored and later changes to it do not reach this user.
                    _rtRect = new RainTencentRECT(value.Left, value.Top, value.Right, value.Bottom);
                    CurReflectedType.InvokeMember("Rect", BindingFlags.SetProperty, null, _instance, new object[] { _rtRect.Instance });
                } else {
                    // Copies each edge into the cached wrapper; value itself stays unreferenced.
                    _rtRect.Left = value.Left;
                    _rtRect.Top = value.Top;
                    _rtRect.Right = value.Right;
                    _rtRect.Bottom = value.Bottom;
                }
            }
        }
        public override RainRectangle Rectangle {
            get {
                // Converts edges to a position and a size. For example, left 10, top 20, right
                // 110, bottom 70 gives X 10, Y 20, width 100, height 50. With no rectangle yet, a
                // default RainRectangle is returned instead of throwing.
                if (_rtRect == null) { _rtRect = Rect; }
                if (_rtRect != null) { return new RainRectangle(_rtRect.Left, _rtRect.Top, _rtRect.Right - _rtRect.Left, _rtRect.Bottom - _rtRect.Top); }
                return new RainRectangle();
            }
            // The reverse conversion adds width and height back to the origin, so X 10, Y 20,
            // width 100, height 50 becomes right 110, bottom 70. The result then goes through the
            // Rect setter's copy-in-place logic.
            set { Rect = new RainTencentRECT(value.X, value.Y, value.X + value.Width, value.Y + value.Height); }
        }
        /// <summary>
        /// 用户显示的层次 <br />
        /// Rain.Tencent.TencentRTCMixUser.zOrder
        /// </summary>
        public override int ZOrder {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                return (int)CurReflectedType.InvokeMember("ZOrder", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); } CurReflectedType.InvokeMember("ZOrder", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }
        /// <summary>
        /// 是否为纯音频流。<br />
        /// 该参数为 true 时，表示该被混流的用户只有音频流。<br />
        /// 该参数为 false 时，表示该被混流的用户既有音频流，也有视频流。<br />
        /// Rain.Tencent.TencentRTCMixUser.pureAudio
        /// </summary>
        public override bool PureAudio {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                return (bool)CurReflectedType.InvokeMember("PureAudio", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); } CurReflectedType.InvokeMember("PureAudio", BindingFlags.SetProperty, null, _instance, new object[] { value }); }
        }

        public TRTCVideoStreamType StreamType {
            get {
                if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); }
                // The stream type travels as an int in both directions: it is unboxed as int on
                // reads and passed as int on writes.
                return (TRTCVideoStreamType)(int)CurReflectedType.InvokeMember("StreamType", BindingFlags.GetProperty, null, _instance, null);
            }
            set { if (_instance == null) { throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed."); } CurReflectedType.InvokeMember("StreamType", BindingFlags.SetProperty, null, _instance, new object[] { (int)value }); }
        }
        public override bool IsMainStream {
            // Only the Big stream type counts as main, so any other value reads as false.
            // Assigning false always selects Sub.
            get { return StreamType == TRTCVideoStreamType.TRTCVideoStreamTypeBig; }
            set { StreamType = value ? TRTCVideoStreamType.TRTCVideoStreamTypeBig : TRTCVideoStreamType.TRTCVideoStreamTypeSub; }
        }
        #endregion
    }
}
