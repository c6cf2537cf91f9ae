/*
 * Wraps an object of a type found by name at runtime and exposes its connection parameters as
 * typed properties, so callers compile without a direct reference to that type's assembly. The
 * constructor resolves the type through RainLiveUtils, creates one instance and records the type
 * in CurReflectedType. Every property accessor then reads or writes the same-named public property
 * on that instance with Type.InvokeMember. Dispose forwards to the instance's own Dispose and
 * clears the reference, after which every accessor throws ObjectDisposedException. Enum values
 * cross the boundary as int, other values as they are.
 */
using System;
using System.Reflection;


namespace Rain.Live.Tencent
{
    public class RainTencentRTCParams
    {
        /// <summary>
        /// Fully qualified name of the wrapped type, looked up in the reflected assembly. The
        /// constructor instantiates whatever type this names, and every property name used below
        /// must exist on it as a public instance property.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCParams";

        #region private variables.
        /// <summary>
        /// The wrapped object. It is set only by the constructor and cleared by Dispose, and each
        /// accessor tests it for null to detect the disposed state.
        /// </summary>
        private Object _instance = null;

        #endregion

        #region Reflection Stuff.
        /// <summary>
        /// Resolved by name on each access rather than stored here. A null result means the type is
        /// not available, which the constructor reports as NotSupportedException.
        /// </summary>
        internal static System.Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// Captured once in the constructor so every later InvokeMember targets the type the
        /// instance was created from, without another name lookup.
        /// </summary>
        internal System.Type CurReflectedType { get; }

        /// <summary>
        /// Calls the wrapped object's public Dispose and then drops the reference, so a second call
        /// does nothing. Exceptions are swallowed; when the reflected Dispose throws, _instance
        /// stays set, the accessors keep working and a later Dispose tries again.
        /// </summary>
        public void Dispose()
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

        /// <summary>
        /// Gives code in this assembly the raw wrapped object so it can be passed as an argument to
        /// other reflected calls; it is null after Dispose.
        /// </summary>
        internal Object Instance
        {
            get { return _instance; }
        }

        #endregion

        public RainTencentRTCParams()
        {
            // Both checks run before creation, so a missing assembly or type surfaces as
            // NotSupportedException rather than as an error from Activator.
            if ((RainLiveUtils.ReflectedAssembly == null) || (ReflectedType == null))
            {
                throw new NotSupportedException("Tencent is not supported.");
            }
            // Activator.CreateInstance needs a public parameterless constructor on the reflected
            // type.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// //您可以登录腾讯云账号【视立方】-【应用管理】创建应用（如果还没有应用）。
        /// 成功创建以后，您可以在控制台看到【SDKAppID】、【密钥】等参数。
        /// </summary>
        public UInt32 SDKAppId
        {
            // Each accessor in this class follows the same steps: it fails with
            // ObjectDisposedException once disposed, then gets or sets the public instance
            // property of the same name through InvokeMember.
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // The cast unboxes, so the reflected property must return a boxed UInt32; any
                // other boxed type throws InvalidCastException.
                return (UInt32)CurReflectedType.InvokeMember("SDKAppId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // The value is boxed into a one-element argument array, which is how InvokeMember
                // hands the new value to a property setter.
                CurReflectedType.InvokeMember("SDKAppId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //用户ID用于标识用户身份，您可以将您的账号系统中的已有的UserID赋值给signature参数。
        public String UserId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // A null from the reflected property passes through the cast as null; a non-string
                // result throws InvalidCastException.
                return (String)CurReflectedType.InvokeMember("UserId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("UserId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //userSig是基于userid计算的身份校验签名，请参见：https://www.qcloud.com/document/product/647/17275
        public String UserSig
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("UserSig", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("UserSig", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //设置直播间号。房间号是数值类型，您选择的房间号必须是数值。
        //考虑到字符型的 roomid 更容易被大家接受，我们提供了 strRoomId 供您使用，这两者是相同的设置效果。
        //strRoomId 整数类型可以防止客户端破解房间号，请根据您的客户类型选择不同的房间号输入类型。
        //不管数值还是字符的房间号，由您的业务自行管理房间号防止重复。因为 TRTC 的后台没有记录机制，因此您必须确保不同的直播间的ID是有区分的。
        public UInt32 RoomId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("RoomId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("RoomId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //直播场景下的角色，主播或观众，缺省是观众。角色仅在直播场景（TRTCSceneLIVE）生效
        public TRTCRoleType Role
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // The result is unboxed as int and then converted, so TRTCRoleType members are
                // matched to the reflected enum purely by numeric value. A number with no local
                // member still converts without error.
                return (TRTCRoleType)(int)CurReflectedType.InvokeMember("Role", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // The enum is sent as its int value, keeping the same numeric mapping as the
                // getter.
                CurReflectedType.InvokeMember("Role", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (int)value });
            }
        }

        //设置流id属性，每个用户推送自己视频和音频的自己自定义的StreamId。如果设置为空字符串，会使用系统默认的StreamId。强烈建议显式设置此字段，每个用户指定
        public String StreamId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("StreamId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("StreamId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //云端录制时使用，请自行保证上传到云端的直播录制文件名的唯一性，防止被覆盖。长度限制60字节
        public String UserDefineRecordId
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("UserDefineRecordId", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                // No length check happens here; the string reaches the reflected property as
                // given, so the caller has to keep the limit stated above.
                CurReflectedType.InvokeMember("UserDefineRecordId", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //用于权限控制其他用户是否可以进入当前直播间。长度限制32字节
        public String PrivateMapKey
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("PrivateMapKey", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("PrivateMapKey", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        //业务数据。长度限制32字节
        public String BusinessInfo
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                return (String)CurReflectedType.InvokeMember("BusinessInfo", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCParams", "Object is disposed.");
                CurReflectedType.InvokeMember("BusinessInfo", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }
    }
}
