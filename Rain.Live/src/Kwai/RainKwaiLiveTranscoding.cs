/*
 * Wraps an object of a type looked up by name through RainLiveUtils and exposes its mix-stream
 * settings through the RainRtcTranscoding members. Every get, set and call is forwarded to that
 * object by reflection. Both constructors first check that the reflected assembly and type
 * resolve, then store the inner object and its type. The public constructor creates the inner
 * object itself, while the internal one adopts an existing object and records whether Dispose
 * should release it. Once Dispose clears the inner reference, every property and method throws
 * ObjectDisposedException. Enum values cross the boundary as plain ints, and layout lists are
 * rebuilt in both directions between RainKwaiVideoLayout wrappers and a generic list of the
 * reflected layout type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Class that describes the layout of multiple host videos in a cohosting veido.
    /// </summary>
    public class RainKwaiLiveTranscoding : RainRtcTranscoding
    {
        /// <summary>
        /// Full name of the wrapped type, resolved by RainLiveUtils.GetReflectedType; a null result
        /// makes both constructors throw NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiLiveTranscoding";

        internal static Type ReflectedType
        {
            get
            {
                // Looked up on every access rather than stored in this class.
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #region IDispose Members
        /// <summary>
        /// Releases all resource used by the <see cref="RainKwaiLiveTranscoding"/> object.
        /// </summary>
        public override void Dispose()
        {
            // If the reflected Dispose call throws, the exception is swallowed before _instance is
            // cleared, so the wrapper stays usable and a later Dispose tries again.
            try
            {
                if (_instance != null)
                {
                    // When the wrapper does not own the inner object (needRelease false in the
                    // internal constructor), the inner Dispose is skipped and only the reference
                    // is dropped.
                    if (_needRelease)
                    {
                        CurReflectedType.InvokeMember(
                            "Dispose",
                            BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                            null,
                            _instance,
                            new object[] {  });
                    }

                    // Clearing the reference is what marks the wrapper disposed: every property
                    // and method checks it and throws ObjectDisposedException, and a second
                    // Dispose call does nothing.
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Whether release inner unmanaged object when dispose the instance. Default is true.
        /// </summary>
        private bool _needRelease = true;
        /// <summary>
        /// Adopts an inner object obtained elsewhere, and needRelease decides whether Dispose also
        /// disposes it. The support check runs before the null check, so on an unsupported runtime
        /// a null argument still yields NotSupportedException.
        /// </summary>
        internal RainKwaiLiveTranscoding(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }

            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }

            _instance = instance;
            // Fixed here so that all later reflection calls target the type resolved at
            // construction.
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }
        #endregion

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="RainKwaiLiveTranscoding"/> object.
        /// </summary>
        public RainKwaiLiveTranscoding()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }

            // Requires the reflected type to have a public parameterless constructor. This wrapper
            // owns the new object, and _needRelease keeps its default true so Dispose releases it.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region Public methods.
        /// <summary>
        /// 可选。直播合流的宽度，默认为360，单位为像素。
        /// </summary>
        public int Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // The boxed result is unboxed straight to int, so the inner property must return
                // an int or an InvalidCastException follows. Reflection errors such as a missing
                // property are not caught here, unlike in Dispose.
                return (int)CurReflectedType.InvokeMember(
                    "Width",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // No range check happens in the wrapper; the value reaches the inner setter
                // unchanged.
                CurReflectedType.InvokeMember(
                    "Width",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }
        /// <summary>
        /// See <see cref="Width"/>
        /// </summary>
        public override int VideoWidth
        {
            get
            {
                // VideoWidth and VideoHeight are the base-class names and route through Width and
                // Height, so the disposed check and the reflection call happen there.
                return Width;
            }
            set
            {
                Width = value;
            }
        }

        /// <summary>
        /// 可选。直播合流的高度，默认为640，单位为像素。
        /// </summary>
        public int Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember(
                    "Height",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                CurReflectedType.InvokeMember(
                    "Height",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }
        /// <summary>
        /// See <see cref="Height"/>
        /// </summary>
        public override int VideoHeight
        {
            get
            {
                return Height;
            }
            set
            {
                Height = value;
            }
        }

        /// <summary>
        /// 可选。直播合流的视频码率，范围为[50, 5000]，单位为kbps，默认值为500。
        /// </summary>
        public override int VideoBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember(
                    "VideoBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // The range in the description is not enforced here; a value such as 8000 is
                // handed to the inner setter as is.
                CurReflectedType.InvokeMember(
                    "VideoBitrate",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }

        /// <summary>
        /// 可选。直播合流的视频帧率，范围为[5, 30]，单位为fps，默认为15。
        /// </summary>
        public override int VideoFrameRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember(
                    "VideoFrameRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // Passed through unchecked, like VideoBitrate; the [5, 30] range is left to the
                // inner object.
                CurReflectedType.InvokeMember(
                    "VideoFrameRate",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }

        /// <summary>
        /// 可选。直播合流的视频关键帧间隔，范围为[0, 4]，单位为秒，默认为2。
        /// </summary>
        public override int VideoGop
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember(
                    "VideoGop",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // Passed through unchecked; the [0, 4] range is left to the inner object.
                CurReflectedType.InvokeMember(
                    "VideoGop",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }

        /// <summary>
        /// 可选。直播合流的视频编码 profile，详见 VIDEO_CODEC_PROFILE_TYPE，默认值为 VIDEO_CODEC_PROFILE_MAIN（主流app模板）。
        /// </summary>
        public VideoCodecProfile VideoCodecProfile
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // The inner value is unboxed as int and then cast to VideoCodecProfile by number,
                // so the two enums correspond only where their numeric values are equal. A raw 2,
                // for example, becomes the VideoCodecProfile member equal to 2, or an unnamed
                // value if no member has it.
                return (VideoCodecProfile)(int)CurReflectedType.InvokeMember(
                    "VideoCodecProfile",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // The enum is sent as its int value, the same form the getter reads back.
                CurReflectedType.InvokeMember(
                    "VideoCodecProfile",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { (int)value });
            }
        }

        /// <summary>
        /// 可选。直播合流的背景颜色，以RGB格式表示，默认为0x000000，即黑色。
        /// </summary>
        public override uint BackgroundColor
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
        /// 可选。直播合流的音频采样率，详见 AUDIO_SAMPLE_RATE_TYPE，默认值为 AUDIO_SAMPLE_RATE_48000（48k）。
        /// </summary>
        public AudioSampleRate AAudioSampleRate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // Reads the inner property named AudioSampleRate; this wrapper's property cannot
                // take that name because the override below already uses it.
                return (AudioSampleRate)(int)CurReflectedType.InvokeMember(
                    "AudioSampleRate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                CurReflectedType.InvokeMember(
                    "AudioSampleRate",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { (int)value });
            }
        }
        /// <summary>
        /// See <see cref="AAudioSampleRate"/>
        /// </summary>
        public override AudioSampleRateType AudioSampleRate
        {
            get
            {
                // Converts between AudioSampleRateType and AudioSampleRate by numeric value only;
                // the getter and setter both go through AAudioSampleRate and its disposed check.
                return (AudioSampleRateType)(AAudioSampleRate);
            }
            set
            {
                AAudioSampleRate = (AudioSampleRate)value;
            }
        }

        /// <summary>
        /// 可选。直播合流的音频码率，范围为[32, 128]，单位为kbps，默认值为64。
        /// </summary>
        public override int AudioBitrate
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember(
                    "AudioBitrate",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                CurReflectedType.InvokeMember(
                    "AudioBitrate",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }

        /// <summary>
        /// 可选。直播合流的音频声道数，范围为[0, 2]，0和1均表示单声道，2表示双声道，默认为0。
        /// </summary>
        public int KAudioChannels
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // Reads the inner property named AudioChannels and returns the raw number
                // unchanged, so 0 and 1 are not merged even though both mean mono.
                return (int)CurReflectedType.InvokeMember(
                    "AudioChannels",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                CurReflectedType.InvokeMember(
                    "AudioChannels",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { value });
            }
        }
        /// <summary>
        /// See <see cref="KAudioChannels"/>
        /// </summary>
        public override AudioChannels AudioChannels
        {
            get
            {
                // The raw int is cast by number, so an inner 0 and an inner 1 yield two different
                // AudioChannels values.
                return (AudioChannels)(KAudioChannels);
            }

            set
            {
                KAudioChannels = (int)value;
            }
        }

        /// <summary>
        /// 可选。直播合流的音频编码 profile，详见 AUDIO_CODEC_PROFILE_TYPE，默认值为 AUDIO_CODEC_PROFILE_LC_AAC（低复杂度的AAC格式）。
        /// </summary>
        public AudioCodecProfile AudioCodecProfile
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                // Same int round trip as VideoCodecProfile, so the inner and outer enum values
                // must match by number.
                return (AudioCodecProfile)(int)CurReflectedType.InvokeMember(
                    "AudioCodecProfile",
                    BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
            }

            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
                }

                CurReflectedType.InvokeMember(
                    "AudioCodecProfile",
                    BindingFlags.SetProperty,
                    null,
                    _instance,
                    new object[] { (int)value });
            }
        }

        /// <summary>
        /// 设置直播合流中各主播的布局。如果不对直播合流进行自定义设置，不用调用此函数。
        /// 注意：由于直播合流会进行一定的转码处理，合流的时间和品质会随着参与直播合流主播的人数和布局而变化。
        /// 开发者应尽量避免进行频繁的自定义布局操作或进行较为极端且耗时的自定义布局设置，从而避免造成合流失败或品质下降的情况。
        /// </summary>
        public void SetTranscodingUsers(List<RainKwaiVideoLayout> users)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
            }

            // Stays null when users is null or empty, so the inner method then receives null
            // rather than an empty list.
            object nArr = null;

            if (users != null && users.Count > 0)
            {
                // Builds a List<T> whose T is the reflected layout type, so the list holds the
                // inner layout objects rather than the wrappers.
                nArr = Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] { RainKwaiVideoLayout.ReflectedType }));

                // Add is looked up once on the constructed list type and reused for every element.
                var nAdd = nArr.GetType().GetMethod("Add");

                foreach (RainKwaiVideoLayout nUser in users)
                {
                    // Each wrapper contributes its inner object; a null element in users throws
                    // NullReferenceException here.
                    nAdd.Invoke(nArr, new object[] { nUser.Instance });
                }
            }

            // Exceptions from the inner method come back wrapped in TargetInvocationException and
            // are not caught here.
            this.CurReflectedType.InvokeMember(
                    "SetTranscodingUsers",
                    BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                    null,
                    this._instance,
                    new object[] { nArr });
        }

        /// <summary>
        /// 获取直播合流中各主播的流布局属性。如果不对直播合流进行自定义设置，不用关注本回调函数。
        /// </summary>
        public List<RainKwaiVideoLayout> GetTranscodingUsers()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiLiveTranscoding", "Object is disposed.");
            }

            var nArr = this.CurReflectedType.InvokeMember(
                    "GetTranscodingUsers",
                    BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                    null,
                    this._instance,
                    null);

            // Remains null, not an empty list, when the inner method returns null, reports zero
            // items, or its list type has no Item indexer.
            List<RainKwaiVideoLayout> nList = null;

            if (nArr != null)
            {
                // Count and the Item indexer are read by reflection because the element type of
                // the returned list is known only at run time.
                var nCount = (int)nArr.GetType().InvokeMember("Count",
                                        BindingFlags.GetProperty,
                                        null,
                                        nArr,
                                        null);

                var nItem = nArr.GetType().GetProperty("Item");

                if (nCount > 0 && nItem != null)
                {
                    nList = new List<RainKwaiVideoLayout>();

                    for (int i = 0; i < nCount; i++)
                    {
                        // Reads element i through the indexer. Null elements are skipped, so the
                        // result can be shorter than Count; for example, 3 items with one null
                        // give a list of 2.
                        var nUser = nItem.GetValue(nArr, new object[] { i });

                        if (nUser != null)
                        {
                            // A new wrapper is made on every call, so two calls return distinct
                            // RainKwaiVideoLayout objects around the inner items.
                            nList.Add(new RainKwaiVideoLayout(nUser, true));
                        }
                    }
                }
            }

            return nList;
        }

        /// <summary>
        /// 设置直播合流中各主播的布局。如果不对直播合流进行自定义设置，不用调用此函数。
        /// 注意：由于直播合流会进行一定的转码处理，合流的时间和品质会随着参与直播合流主播的人数和布局而变化。
        /// 开发者应尽量避免进行频繁的自定义布局操作或进行较为极端且耗时的自定义布局设置，从而避免造成合流失败或品质下降的情况。
        /// </summary>
        public override void SetUsers(List<RainRtcTranscodingUser> users)
        {
            // Null or empty input leaves nUsers null, which SetTranscodingUsers forwards as null.
            List<RainKwaiVideoLayout> nUsers = null;

            if (users != null && users.Count > 0)
            { 
                nUsers = new List<RainKwaiVideoLayout>();
                // Only entries that are RainKwaiVideoLayout and have a non-null Instance are kept,
                // and others are dropped without error. For example, two layouts plus one other
                // RainRtcTranscodingUser yield a list of two. If none qualify, the empty list
                // makes SetTranscodingUsers pass null.
                for (int i = 0; i < users.Count; i++)
                {
                    if (users[i] is RainKwaiVideoLayout && users[i].Instance != null)
                    {
                        nUsers.Add(users[i] as RainKwaiVideoLayout);
                    }
                }
            }

            this.SetTranscodingUsers(nUsers);
        }

        /// <summary>
        /// 获取直播合流中各主播的流布局属性。如果不对直播合流进行自定义设置，不用关注本回调函数。
        /// </summary>
        public override List<RainRtcTranscodingUser> GetUsers()
        {
            List<RainRtcTranscodingUser> nList = null;

            var nUsers = this.GetTranscodingUsers();

            if (nUsers != null && nUsers.Count > 0)
            {
                // Copies the layouts into a base-typed list; a null or empty result from
                // GetTranscodingUsers gives null.
                nList = new List<RainRtcTranscodingUser>(nUsers);
            }

            return nList;
        }

        /// <summary>
        /// 未能实现。
        /// </summary>
        public override void SetBackgroundImage(object image)
        {
     
        }

        /// <summary>
        /// 未能实现。
        /// </summary>
        public override object GetBackgroundImage()
        {
            return null;
        }

        #endregion
    }
}
