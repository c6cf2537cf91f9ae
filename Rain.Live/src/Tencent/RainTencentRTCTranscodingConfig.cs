/*
 * Wraps an object of a type found by name at runtime that holds settings for mixing several users'
 * streams into one output, and adapts it to the RainRtcTranscoding base so shared code can
 * configure it. The constructor creates the instance and records its type, and each property
 * forwards to the same-named public property through InvokeMember after a disposed check.
 * Base-facing overrides convert between Int32 and the reflected UInt32 values, and between local
 * and reflected enums by numeric value, some by delegating to a typed sibling property. The user
 * layout crosses the boundary as a List of the reflected mix-user type, built and read back by
 * reflection, with null sent in place of an empty list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Rain.Live.Tencent
{
    public class RainTencentRTCTranscodingConfig : RainRtcTranscoding
    {
        /// <summary>
        /// Name of the wrapped type. The property names used below must exist on it as public
        /// instance properties, and GetMixUsersArray and SetMixUsersArray must exist on it as
        /// public instance methods.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCTranscodingConfig";

        #region Reflection Stuff.
        /// <summary>
        /// Looked up by name on each access; a null result makes the constructor throw
        /// NotSupportedException.
        /// </summary>
        internal static System.Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// Forwards to the wrapped object's public Dispose and clears _instance, so later accessors
        /// throw ObjectDisposedException. A second call does nothing. Any exception is swallowed,
        /// and _instance stays set if the reflected call failed.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", (BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public), null, _instance, null);
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Sets the _instance and CurReflectedType members used throughout this class. The support
        /// check runs first, so a missing type fails with NotSupportedException instead of failing
        /// inside Activator.
        /// </summary>
        public RainTencentRTCTranscodingConfig()
        {
            if ((RainLiveUtils.ReflectedAssembly == null) || (ReflectedType == null))
            {
                throw new NotSupportedException("Tencent is not supported.");
            }
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        //合流布局模式：默认值为TRTCTranscodingConfigMode_Manual。旁路直播时仅在主播端设置一次即可
        //自动模式下不需要调用setMixUsersArray设置每一路的小画面信息，TRTC会自动将通话中的所有主播的画面进行等分铺满画布
        //不过自动模式仍然可以调用setMixUsersArray来设置每一路画面的属性值（如果已经设置过自动模式下不需要调用）
        public TRTCTranscodingConfigMode Mode
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // Unboxed as int and converted, so TRTCTranscodingConfigMode matches the reflected
                // enum by numeric value only; the setter sends the int back the same way.
                return (TRTCTranscodingConfigMode)(int)CurReflectedType.InvokeMember("Mode", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("Mode", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (int)value });
            }
        }

        //是混流转码任务号（这里可以理解为一个无状态的转码模板），当 混流参数无效 且 Mode 等于 TRTCTranscodingConfigModeManual 混流模式时启用。
        //mixStreams 的参数由 TencentRTCTranscodingConfig 中的参数决定。
        public UInt32 AppId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("AppId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("AppId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //指定混流转码时的 bizId
        public UInt32 BizId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("BizId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("BizId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //混合后画面的宽度，如果填0，将由TRTC后台起结合所有主播的画面拼接而成
        public override Int32 VideoWidth
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // The reflected value is unboxed as UInt32 and then converted to Int32 to fit the
                // base signature. In the default unchecked context a stored 3000000000 reads back
                // as -1294967296.
                return (Int32)(UInt32)CurReflectedType.InvokeMember("VideoWidth", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // The reverse conversion is also unchecked, so setting -1 stores 4294967295. Zero
                // passes through as zero, which the comment above gives as the automatic case.
                CurReflectedType.InvokeMember("VideoWidth", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)value });
            }
        }

        //混合后画面的高度，如果填0，将由TRTC后台起结合所有主播的画面拼接而成
        public override Int32 VideoHeight
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (Int32)(UInt32)CurReflectedType.InvokeMember("VideoHeight", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoHeight", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)value });
            }
        }

        //混合后主路画面的码率，单位kbps，如果填0，TRTC后台会根据 videoWidth 和 videoHeight 计算一个值
        public override Int32 VideoBitrate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // Uses the same Int32/UInt32 round trip as VideoWidth, with the value in kbps.
                return (Int32)(UInt32)CurReflectedType.InvokeMember("VideoBitrate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoBitrate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)value });
            }
        }

        //混合后画面的帧率（不建议修改帧率。如果要修改一定要 >= 15帧/s），如果填0，由TRTC后台计算一个值
        public UInt32 VideoFramerate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // Typed accessor on the reflected UInt32; VideoFrameRate below exposes it to the
                // base class.
                return (UInt32)CurReflectedType.InvokeMember("VideoFramerate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoFramerate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //同上
        public override Int32 VideoFrameRate
        {
            get
            {
                // Has no disposed check of its own, because VideoFramerate raises
                // ObjectDisposedException. The int/uint conversion wraps the same way as in
                // VideoWidth, so -1 becomes 4294967295.
                return (Int32)VideoFramerate;
            }

            set
            {
                VideoFramerate = (UInt32)value;
            }
        }

        //混合后画面的GOP大小 (单位 秒)，如果填0，由TRTC后台计算一个值
        public UInt32 VideoGOP
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("VideoGOP", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoGOP", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //同上
        public override Int32 VideoGop
        {
            get
            {
                // Delegates to VideoGOP in the same way VideoFrameRate delegates to
                // VideoFramerate, with the same disposed check and unchecked conversion.
                return (Int32)VideoGOP;

            }

            set
            {
                VideoGOP = (UInt32)value;
            }
        }

        //背景颜色。RGB格式，直播旁路默认为黑色
        public override UInt32 BackgroundColor
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // The UInt32 passes through unchanged in both directions, so its packing is
                // whatever the reflected property expects.
                return (UInt32)CurReflectedType.InvokeMember("BackgroundColor", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("BackgroundColor", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //背景图片，会被缩放到 videoWidth * videoHeight 的尺寸，直播旁路默认无背景图片
        public String BackgroundImage
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("BackgroundImage", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("BackgroundImage", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //同上
        public override void SetBackgroundImage(object image)
        {
            if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
            // The as cast turns any non-string argument into null, so passing another object type
            // clears the background image instead of throwing.
            CurReflectedType.InvokeMember("BackgroundImage", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { image as String });
        }

        public override object GetBackgroundImage()
        {
            if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
            // Returns the same string that BackgroundImage reads, typed as object to fit the base
            // signature.
            return (String)CurReflectedType.InvokeMember("BackgroundImage", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
        }


        //混合后主路音频的采样率，默认48000
        public TRTCAudioSampleRate TAudioSampleRate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // The reflected property holds a UInt32, so the value is unboxed as UInt32,
                // narrowed to int and then cast to TRTCAudioSampleRate. A stored 48000 becomes the
                // member whose value is 48000, or an unnamed value if no member has it.
                return (TRTCAudioSampleRate)(int)((UInt32)CurReflectedType.InvokeMember("AudioSampleRate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null));
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // Reverses the getter's chain and sends the enum's numeric value as a UInt32.
                CurReflectedType.InvokeMember("AudioSampleRate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)(int)value });
            }
        }

        //同上
        public override AudioSampleRateType AudioSampleRate
        {
            get
            {
                // Converts between AudioSampleRateType and TRTCAudioSampleRate by numeric value
                // only, so a rate keeps its meaning across the two enums only where both use the
                // same number.
                return (AudioSampleRateType)TAudioSampleRate;
            }

            set
            {
                TAudioSampleRate = (TRTCAudioSampleRate)value;
            }
        }

        //混合后主路音频的码率，单位kbps，默认64kbps 。如果是纯音频通话场景，可以适当调低。
        public override Int32 AudioBitrate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                return (Int32)(UInt32)CurReflectedType.InvokeMember("AudioBitrate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("AudioBitrate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)value });
            }
        }

        //混合后主路音频的声道数。 1为单声道，2为双声道。默认1
        public AudioChannels TAudioChannels
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                // Stored as UInt32 on the reflected side and exposed as the enum by numeric value,
                // so a stored 1 or 2 becomes the member with that value.
                return (AudioChannels)(int)((UInt32)CurReflectedType.InvokeMember("AudioChannels", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null));
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
                CurReflectedType.InvokeMember("AudioChannels", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (UInt32)(int)value });
            }
        }

        //同上
        public override Rain.Live.AudioChannels AudioChannels
        {
            get
            {
                // Exposes TAudioChannels to the base class. Both properties have the same type, so
                // no conversion happens here.
                return TAudioChannels;
            }

            set
            {
                TAudioChannels = value;
            }
        }

        //混图布局参数，会包含每一路音视频和自定义消息的渲染参数。设置为 nil ，房间内所有开启摄像头的画面会被等分平铺为网格状布局（等同自动布局模式）
        //位置信息（left，top，right，bottom定义的位置）引用 RainTencentRTCMixUser 中的参数
        //位置信息可以引用 TencentRTCMixUser 中的参数.
        public System.Collections.Generic.List<RainTencentRTCMixUser> GetMixUsersArray()
        {
            // Returns null rather than an empty list when the reflected call returns null, when
            // the count is zero or when the collection has no Item indexer; callers must check for
            // null.
            if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
            object lUsers = CurReflectedType.InvokeMember("GetMixUsersArray", (BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public), null, _instance, null);
            System.Collections.Generic.List<RainTencentRTCMixUser> mixUsers = null;
            if (lUsers != null)
            {
                // Count and the Item indexer are read by reflection because the element type is
                // only known at runtime.
                int lCount = (int)lUsers.GetType().InvokeMember("Count", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, lUsers, null);
                System.Reflection.PropertyInfo propItem = lUsers.GetType().GetProperty("Item");
                if ((lCount > 0) && (propItem != null))
                {
                    mixUsers = new System.Collections.Generic.List<RainTencentRTCMixUser>();
                    for (int i = 0; i < lCount; i++)
                    {
                        // Elements are read by index in order. Null elements are skipped, so the
                        // result can be shorter than Count.
                        object lUser = propItem.GetValue(lUsers, new object[] { i });
                        if (lUser != null)
                        {
                            // Each element becomes a new RainTencentRTCMixUser around the existing
                            // reflected object.
                            mixUsers.Add(new RainTencentRTCMixUser(lUser, true));
                        }
                    }
                }
            }
            return mixUsers;
        }

        //设置混流时每一路主播画面的位置和大小，以及对应的音频和自定义消息内容。结果会替代 setVideoMuteImage 设置的画面
        //设置为 null 启用房间时，房间内所有开启摄像头的画面会被等分平铺为网格状布局。混合流中仅包含第一路 AVStream 音视频流，并将其他音视频流作为该路的子画面叠加。
        public void SetMixUsersArray(System.Collections.Generic.List<RainTencentRTCMixUser> mixUsers)
        {
            // A null or empty list sends null to the reflected method rather than an empty
            // collection. Otherwise a List of the reflected mix-user type is built, so the
            // reflected method receives the wrapped objects instead of the wrappers.
            if (_instance == null) throw new ObjectDisposedException("RainTencentRTCTranscodingConfig", "Object is disposed.");
            object lUsers = null;
            if ((mixUsers != null) && (mixUsers.Count > 0))
            {
                lUsers = Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(RainTencentRTCMixUser.ReflectedType));
                System.Reflection.MethodInfo lAdd = lUsers.GetType().GetMethod("Add");
                foreach (var user in mixUsers)
                {
                    // Order is preserved, and each wrapper's Instance is added as it is, with no
                    // null check here.
                    lAdd.Invoke(lUsers, new object[] { user.Instance });
                }
            }
            CurReflectedType.InvokeMember("SetMixUsersArray", (BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public), null, _instance, new object[] { lUsers });
        }

        /// <summary>
        /// Keeps only entries that are RainTencentRTCMixUser with a non-null Instance and drops the
        /// rest silently. For example, one such user plus one other RainRtcTranscodingUser sends a
        /// one-element layout; if every entry is dropped, the empty list makes SetMixUsersArray
        /// send null. The disposed check happens inside SetMixUsersArray.
        /// </summary>
        public override void SetUsers(System.Collections.Generic.List<RainRtcTranscodingUser> users)
        {
            System.Collections.Generic.List<RainTencentRTCMixUser> mixUsers = null;
            if ((users != null) && (users.Count > 0))
            {
                mixUsers = new System.Collections.Generic.List<RainTencentRTCMixUser>();
                for (int i = 0; i < users.Count; i++)
                {
                    if ((users[i] is RainTencentRTCMixUser) && (users[i].Instance != null))
                        mixUsers.Add(users[i] as RainTencentRTCMixUser);
                }
            }
            SetMixUsersArray(mixUsers);
        }

        //获取混流时每一路主播画面的位置和大小，以及对应的音频绑定和自定义消息内容（如果之前有设置过）
        public override System.Collections.Generic.List<RainRtcTranscodingUser> GetUsers()
        {
            // Reads the layout through GetMixUsersArray and copies it into a base-typed list. It
            // returns null when there is no layout, never an empty list.
            System.Collections.Generic.List<RainRtcTranscodingUser> result = null;
            System.Collections.Generic.List<RainTencentRTCMixUser> mixUsers = GetMixUsersArray();
            if ((mixUsers != null) && (mixUsers.Count > 0))
            {
                result = new System.Collections.Generic.List<RainRtcTranscodingUser>(mixUsers);
            }
            return result;
        }
    }
}
