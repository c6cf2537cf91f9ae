/*
 * Wraps a transcoding-settings object whose type is looked up by name at run time, and exposes its
 * video, audio, layout, watermark and background settings through the RainRtcTranscoding base.
 * Each instance property and method other than Dispose first checks that the wrapped object is
 * still held. It then forwards to the same-named member through Type.InvokeMember on
 * CurReflectedType, so the wrapper stores no setting values of its own. Users and images pass
 * between the two sides as RainAgoraTranscodingUser and RainAgoraRtcImage wrappers. Setters unwrap
 * them to their Instance objects, and getters wrap each returned object in a new wrapper. After
 * Dispose, every forwarding member throws ObjectDisposedException.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Agora 音视频参数类
    /// </summary>
    public class RainAgoraLiveTranscoding : RainRtcTranscoding
    {
        #region Private 变量

        // 类名
        private const string CLASSNAME = "Rain.Agora.AgoraLiveTranscoding";

        // 释放实例
        private bool _needRelease = true;

        #endregion

        #region 私有属性

        /// <summary>
        /// 类型
        /// </summary>
        internal static Type ReflectedType
        {
            // Calls RainLiveUtils.GetReflectedType with CLASSNAME on every read. Both constructors
            // treat a null result, or a null ReflectedAssembly, as not supported and refuse to
            // build the wrapper.
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        #endregion
        
        #region 构造和析构

        /// <summary>
        /// 释放当前管理的资源
        /// </summary>
        public override void Dispose()
        {
            // Calls Dispose on the wrapped object only when this wrapper owns it (_needRelease),
            // then drops the reference so later member access throws ObjectDisposedException. A
            // second call finds _instance null and does nothing.
            try
            {
                if (_instance != null)
                {
                    if (this._needRelease)
                    {
                        // The empty catch swallows any exception from the reflected Dispose. In
                        // that case _instance is not cleared, because this line throws before the
                        // assignment below runs.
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
        /// <param name="instance">转码实例</param>
        /// <param name="needRelease">是否释放</param>
        internal RainAgoraLiveTranscoding(object instance, bool needRelease)
        {
            // Wraps an object that already exists, and needRelease decides whether this wrapper's
            // Dispose also disposes it. Both checks run before anything is stored, so a failed
            // construction leaves nothing half set.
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
            // CurReflectedType is fixed here and is the type used for every later InvokeMember
            // call on _instance.
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RainAgoraLiveTranscoding()
        {
            // Creates a new object of the reflected type through its public parameterless
            // constructor. _needRelease keeps its default of true, so Dispose also disposes that
            // object.
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        #endregion
        
        #region 视频分辨率、编码、帧率、关键帧
        
        /// <summary>
        /// 视频分辨率 - 宽
        /// </summary>
        public int Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // The boxed result is unboxed straight to int, so the reflected Width has to
                // return an int.
                return (int)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // The value is boxed and passed as the single SetProperty argument. No range check
                // is made here, so any validation is left to the wrapped object.
                CurReflectedType.InvokeMember("Width", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }
        
        /// <summary>
        /// 视频分辨率 - 宽
        /// </summary>
        public override int VideoWidth
        {
            // VideoWidth maps the base-class name onto Width, so both names read and write the
            // same reflected member.
            get { return Width; }
            set { Width = value; }
        }

        /// <summary>
        /// 视频分辨率 - 高
        /// </summary>
        public int Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Height", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频分辨率 - 高
        /// </summary>
        public override int VideoHeight
        {
            // VideoHeight maps onto Height in the same way that VideoWidth maps onto Width.
            get { return Height; }
            set { Height = value; }
        }

        /// <summary>
        /// 视频码率(Kbps)
        /// </summary>
        public override int VideoBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("VideoBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("VideoBitrate", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频帧率(FPS)
        /// </summary>
        public override int VideoFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("VideoFrameRate", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("VideoFrameRate", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频关键帧间隔(GOP)
        /// </summary>
        public override int VideoGop
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("VideoGop", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("VideoGop", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 视频编码 Profile
        /// </summary>
        public VideoCodecProfileType VideoCodecProfile
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // The boxed result is unboxed directly into VideoCodecProfileType, while the
                // setter below hands the enum over as a plain int.
                return (VideoCodecProfileType)CurReflectedType.InvokeMember("VideoCodecProfile", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("VideoCodecProfile", BindingFlags.SetProperty, null, _instance, new object[] { (int)value });
            }
        }

        /// <summary>
        /// 设置视频背景填充颜色。
        /// </summary>
        public override uint BackgroundColor
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // Unboxed to uint, so the reflected BackgroundColor has to return a uint.
                return (uint)CurReflectedType.InvokeMember("BackgroundColor", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("BackgroundColor", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        #endregion

        #region 额外参数设置

        /// <summary>
        /// 转码需要的额外参数
        /// </summary>
        public string TranscodingExtraInfo
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // The (string) cast lets a null from the wrapped object come back as null instead
                // of throwing.
                return (string)CurReflectedType.InvokeMember("TranscodingExtraInfo", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("TranscodingExtraInfo", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        #endregion

        #region 音频频率、码率、声道

        /// <summary>
        /// 音频频率，单位Hz
        /// </summary>
        public AudioSampleRateType AAudioSampleRate
        {
            // AAudioSampleRate reads and writes the reflected member named AudioSampleRate. The
            // AudioSampleRate override further down only forwards here.
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (AudioSampleRateType)CurReflectedType.InvokeMember("AudioSampleRate", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // The enum is passed as its int value, the same way as the codec profiles.
                CurReflectedType.InvokeMember("AudioSampleRate", BindingFlags.SetProperty, null, _instance, new object[] { (int)value });
            }
        }

        /// <summary>
        /// 音频频率，单位Hz
        /// </summary>
        public override Rain.Live.AudioSampleRateType AudioSampleRate
        {
            get { return AAudioSampleRate; }
            set { AAudioSampleRate = value; }
        }

        /// <summary>
        /// 音频码率(Kbps)
        /// </summary>
        public override int AudioBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("AudioBitrate", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("AudioBitrate", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 音频声道数
        /// </summary>
        public int AAudioChannels
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("AudioChannels", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("AudioChannels", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        /// <summary>
        /// 音频声道数
        /// </summary>
        public override AudioChannels AudioChannels
        {
            // Converts between the AudioChannels enum and the int held by AAudioChannels with
            // plain casts. No value is checked against the enum's defined members in either
            // direction.
            get { return (AudioChannels)AAudioChannels; }
            set { AAudioChannels = (int)value; }
        }

        /// <summary>
        /// 音频编码 Profile
        /// </summary>
        public AudioCodecProfileType AudioCodecProfile
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                // Follows the same pattern as VideoCodecProfile: the result is unboxed into the
                // enum, and the setter passes (int)value.
                return (AudioCodecProfileType)CurReflectedType.InvokeMember("AudioCodecProfile", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("AudioCodecProfile", BindingFlags.SetProperty, null, _instance, new object[] { (int)value });
            }
        }

        #endregion

        #region 用户布局管理

        /// <summary>
        /// 设置转码用户布局
        /// </summary>
        /// <param name="users">用户列表</param>
        public void SetTranscodingUsers(List<RainAgoraTranscodingUser> users)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            // list stays null when users is null or empty, so the wrapped SetTranscodingUsers
            // receives null rather than an empty list.
            object list = null;
            if (users != null && users.Count > 0)
            {
                // Builds a List<T> whose T is the run-time user type, so the list holds the
                // wrapped user objects rather than these wrappers.
                list = Activator.CreateInstance(typeof(List<>).MakeGenericType(RainAgoraTranscodingUser.ReflectedType));
                // The Add method is looked up once and reused for every element.
                MethodInfo func_add = list.GetType().GetMethod("Add");
                foreach (RainAgoraTranscodingUser item in users)
                {
                    // Each element must be non-null, because item.Instance is read without a
                    // check. A disposed wrapper adds a null Instance. Elements keep the order they
                    // have in users; for example, three users give a three-element list in the
                    // same order.
                    func_add.Invoke(list, new object[] { item.Instance });
                }
            }

            // The built list, or null, is the only argument. This wrapper keeps no copy of the
            // users it passed on.
            CurReflectedType.InvokeMember("SetTranscodingUsers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { list });
        }

        /// <summary>
        /// 返回转码用户布局
        /// </summary>
        /// <returns>用户列表</returns>
        public List<RainAgoraTranscodingUser> GetTranscodingUsers()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            // The result is a list of wrapped user objects, or null.
            object list = CurReflectedType.InvokeMember("GetTranscodingUsers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
            List<RainAgoraTranscodingUser> users = null;
            if (list != null)
            {
                // Count and the Item indexer are read through reflection, because the list's
                // element type is only known at run time. If there is no Item indexer, the method
                // returns null.
                int count = (int)list.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, list, null);
                PropertyInfo func_Item = list.GetType().GetProperty("Item");
                if (count > 0 && func_Item != null)
                {
                    users = new List<RainAgoraTranscodingUser>();
                    for (int i = 0; i < count; i++)
                    {
                        // Null elements are skipped, so the result can be shorter than count. For
                        // example, a list of 3 with one null element gives 2 wrappers, and a list
                        // holding only nulls gives an empty list.
                        object item = func_Item.GetValue(list, new object[] { i });
                        if (item != null)
                        {
                            // Each call builds new wrappers with needRelease true. Disposing one
                            // of them therefore calls Dispose on the object read from the list.
                            users.Add(new RainAgoraTranscodingUser(item, true));
                        }
                    }
                }
            }
            return users;
        }

        /// <summary>
        /// 设置转码用户布局
        /// </summary>
        /// <param name="users">用户列表</param>
        public override void SetUsers(List<RainRtcTranscodingUser> users)
        {
            // Keeps only elements that are RainAgoraTranscodingUser and still hold an Instance;
            // others are dropped without notice. For example, an Agora user, a user of another
            // kind and a disposed Agora user yield a one-element list. If nothing survives, the
            // empty list reaches SetTranscodingUsers, which sends null.
            List<RainAgoraTranscodingUser> ulist = null;
            if (users != null && users.Count > 0)
            {
                ulist = new List<RainAgoraTranscodingUser>();
                for (int i = 0; i < users.Count; i++)
                {
                    if (users[i] is RainAgoraTranscodingUser &&
                        users[i].Instance != null)
                    {
                        ulist.Add(users[i] as RainAgoraTranscodingUser);
                    }
                }
            }
            SetTranscodingUsers(ulist);
        }

        /// <summary>
        /// 返回转码用户布局
        /// </summary>
        /// <returns>用户列表</returns>
        public override List<RainRtcTranscodingUser> GetUsers()
        {
            // Returns null instead of an empty list, including when GetTranscodingUsers skipped
            // every element as null.
            List<RainRtcTranscodingUser> ulist = null;
            List<RainAgoraTranscodingUser> users = GetTranscodingUsers();
            if (users != null && users.Count > 0)
            {
                // The new list holds the same wrapper references, typed as the base class.
                ulist = new List<RainRtcTranscodingUser>(users);
            }
            return ulist;
        }

        #endregion

        #region Water Mark 和 BackGround

        /// <summary>
        /// 设置水印数据
        /// </summary>
        /// <param name="watermark">水印数据</param>
        public void SetWatermark(RainAgoraRtcImage watermark)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            // A null watermark, or one whose Instance is gone after Dispose, sends null to the
            // wrapped SetWatermark.
            if (watermark != null && watermark.Instance != null)
            {
                CurReflectedType.InvokeMember("SetWatermark", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { watermark.Instance });
            }
            else
            {
                CurReflectedType.InvokeMember("SetWatermark", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { null });
            }
        }

        /// <summary>
        /// 返回水印数据
        /// </summary>
        /// <returns>如果没有返回null，否则返回对象</returns>
        public RainAgoraRtcImage GetWatermark()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            object image = CurReflectedType.InvokeMember("GetWatermark", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
            RainAgoraRtcImage watermark = null;
            if (image != null)
            {
                // A fresh wrapper with needRelease true is built on every call, so disposing it
                // disposes the returned image object.
                watermark = new RainAgoraRtcImage(image, true);
            }
            return watermark;
        }

        /// <summary>
        /// 设置背景图
        /// </summary>
        /// <param name="image">背景数据</param>
        public override void SetBackgroundImage(object image)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            // Any argument that is not a RainAgoraRtcImage, null included, fails the as-cast and
            // is sent as null, the same as a disposed image.
            RainAgoraRtcImage im = image as RainAgoraRtcImage;
            if (im != null && im.Instance != null)
            {
                CurReflectedType.InvokeMember("SetBackgroundImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { im.Instance });
            }
            else
            {
                CurReflectedType.InvokeMember("SetBackgroundImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { null });
            }
        }

        /// <summary>
        /// 返回背景图
        /// </summary>
        /// <returns>如果没有返回null，否则返回对象</returns>
        public override object GetBackgroundImage()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainAgoraLiveTranscoding", "Object is disposed.");
            }
            object image = CurReflectedType.InvokeMember("GetBackgroundImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
            RainAgoraRtcImage bgImage = null;
            if (image != null)
            {
                // Returned typed as object, so callers cast it back to RainAgoraRtcImage. Each
                // call creates a new wrapper that owns what it wraps.
                bgImage = new RainAgoraRtcImage(image, true);
            }
            return bgImage;
        }

        #endregion
    }
}
