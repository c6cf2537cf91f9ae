/*
 * Wraps an engine object that is loaded by reflection behind the RainRtcEngine interface, using
 * the type named by CLASSNAME. The constructor gets a shared engine instance through a static
 * GetTRTCShareInstance call. Each wrapper method first checks that _instance is still set, then
 * calls the engine method of the same name through InvokeMember. Enums go in as int values, and
 * wrapper objects go in as their Instance. The overrides at the end combine those wrappers:
 * Initialize(string) builds the room parameters and default settings that JoinChannel later fills
 * and sends, so it must run first. They also track the local preview handle, drive screen sharing
 * and turn the engine's BGRA thumbnails into bitmaps.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent
{
    /// <summary>
    /// <see cref="RainRtcEngine"/> 对 腾讯云 的 TencentRTCEngine 的 C# 实现
    /// </summary>
    public class RainTencentRtcCloud : RainRtcEngine
    {
        #region 字段

        /// <summary>
        /// Full type name handed to RainLiveUtils.GetReflectedType. If it cannot be resolved,
        /// ReflectedType is null and the constructor throws NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRtcCloud";
        /// <summary>
        /// Used for every instance-method call on the engine. The static GetTRTCShareInstance call
        /// in the constructor builds its own flags with Static instead of Instance.
        /// </summary>
        private const BindingFlags InvokeFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;

        /// <summary>
        /// Created lazily by GetAudioDeviceManager on top of the shared _deviceManager, and
        /// disposed before that shared manager.
        /// </summary>
        private RainTencentAudioDeviceManager _audioDeviceManager;//音频设备管理对象
        /// <summary>
        /// Created lazily by GetCameraDeviceManager. It shares _deviceManager with the audio
        /// manager.
        /// </summary>
        private RainTencentCameraDeviceManager _videoDeviceManager;//视频设备管理对象
        /// <summary>
        /// Shared by the audio and camera managers and created by whichever getter runs first.
        /// Dispose releases it after both managers.
        /// </summary>
        private RainTencentDeviceManager _deviceManager;//TencentRTC 设备管理对象

        /// <summary>
        /// Null until Initialize(RainTencentRtcCloudCallback) runs. Dispose clears its Engine
        /// back-reference and its events before dropping it.
        /// </summary>
        private RainTencentRtcCloudCallback _trtcCloudCallback;//回调类

        /// <summary>
        /// Created by Initialize(string), filled and sent by JoinChannel, and replaced by whatever
        /// EnterRoom is given. JoinChannel writes to it without a null check, so it must already be
        /// set.
        /// </summary>
        private RainTencentRTCParams _trtcParams;//初始化构造参数
        /// <summary>
        /// Set to the video-call scene by Initialize(string). It only reaches the engine when
        /// EnterRoom is called from JoinChannel.
        /// </summary>
        private TRTCAppScene _scene;//初始化 TRTCAppScene
        /// <summary>
        /// Null means no local preview is active. IntPtr.Zero is a different state: StopPreview
        /// leaves it there while in a channel, so preview checks still see an active preview.
        /// </summary>
        internal IntPtr? _CurLocalPreview;//当前预览窗口句柄

        /// <summary>
        /// Built once by InitSubStreamEncParam and reused as the encoder setting for each screen
        /// capture.
        /// </summary>
        private RainTencentRTCVideoEncParam _subStreamEncParam;//辅流编码参数
        /// <summary>
        /// Built once by InitVideoEncParam and applied to the main stream in Initialize(string).
        /// </summary>
        private RainTencentRTCVideoEncParam _videoEncParam;//大流编码参数
        /// <summary>
        /// Created on the first StartScreenCapture and reused. Only Type and SourceId are
        /// overwritten on each call.
        /// </summary>
        private RainTencentRTCScreenCaptureSourceInfo _screenCaptureSourceInfo;//屏幕共享源对象
        /// <summary>
        /// Created once with a highlight colour. Later screen captures reuse it unchanged.
        /// </summary>
        private RainTencentRTCScreenCaptureProperty _screenCaptureProperty;//屏幕共享配置参数
        /// <summary>
        /// Reused across captures. Its edges are recomputed from the caller's rectangle on each
        /// StartScreenCapture.
        /// </summary>
        private RainTencentRECT _captureRect;//屏幕共享矩形

        /// <summary>
        /// Set only by SetLiveTranscodingConfig. StartPublishing reads AppId and BizId from it and
        /// does nothing while it is null.
        /// </summary>
        private RainTencentRTCTranscodingConfig _transcodingConfig;//混流参数
        /// <summary>
        /// Non-empty only while a CDN push started by StartPublishing is running. StopPublishing
        /// uses it to decide whether to call the engine.
        /// </summary>
        private string _publishingUrl;//当前CDN混流发布地址
        #endregion

        #region 属性

        /// <summary>
        /// TencentRTCEngine 类对的反射类型
        /// </summary>
        internal static Type ReflectedType
        {
            // The type is looked up again on every read rather than kept in a field.
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        #endregion

        #region 成员函数

        /// <summary>
        /// 释放内存，停止使用资源
        /// </summary>
        public override void Dispose()
        {
            // Teardown order: detach the callback, dispose both device managers before their
            // shared _deviceManager, then dispose the engine. An exception in any step ends the
            // sequence and is discarded, and the remaining fields keep their values.
            try
            {
                if (_trtcCloudCallback != null)
                {
                    // Clearing the back-reference and events before dropping the callback cuts the
                    // link between the callback object and this engine.
                    _trtcCloudCallback.Engine = null;
                    _trtcCloudCallback.ClearEvents();
                    _trtcCloudCallback = null;
                }
                if (_audioDeviceManager != null)
                {
                    _audioDeviceManager.Dispose();
                    _audioDeviceManager = null;
                }
                if (_videoDeviceManager != null)
                {
                    _videoDeviceManager.Dispose();
                    _videoDeviceManager = null;
                }
                if (_deviceManager != null)
                {
                    _deviceManager.Dispose();
                    _deviceManager = null;
                }
                // Once _instance is null, every wrapper in the member-function region throws
                // ObjectDisposedException. This makes the object unusable after Dispose.
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", InvokeFlags, null, _instance, new object[0]);
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化 TencentRTCEngine 的实例
        /// </summary>
        public RainTencentRtcCloud()
        {
            // Both the assembly and the named type must resolve; otherwise no engine can be
            // created.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("TRTC is not supported.");
            // Static call with a null target. The returned object becomes _instance, which all
            // later InvokeMember calls target.
            _instance = ReflectedType.InvokeMember("GetTRTCShareInstance", BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Static, null, null, null);
            // Later calls go through CurReflectedType, so it must match the type that produced
            // _instance.
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 音频设备管理对象
        /// </summary>
        /// <returns></returns>
        public RainTencentAudioDeviceManager GetAudioDeviceManager()
        {
            // Same disposed-object guard used by every forwarding method in this region.
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Lazy creation: the audio manager is built once and then returned from the field on
            // later calls.
            if (_audioDeviceManager == null)
            {
                if (_deviceManager == null)
                {
                    _deviceManager = new RainTencentDeviceManager();
                }
                // If the shared manager has no underlying Instance, null is returned and
                // _audioDeviceManager stays null. The next call retries with the same
                // _deviceManager, without creating a new one.
                if (_deviceManager != null && _deviceManager.Instance != null)
                {
                    _audioDeviceManager = new RainTencentAudioDeviceManager(this, _deviceManager);
                }
            }
            return _audioDeviceManager;
        }

        /// <summary>
        /// 视频设备管理对象
        /// </summary>
        /// <returns></returns>
        public RainTencentCameraDeviceManager GetCameraDeviceManager()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Same lazy pattern as the audio getter. Either getter may be the one that creates the
            // shared _deviceManager.
            if (_videoDeviceManager == null)
            {
                if (_deviceManager == null)
                {
                    _deviceManager = new RainTencentDeviceManager();
                }
                if (_deviceManager != null && _deviceManager.Instance != null)
                {
                    _videoDeviceManager = new RainTencentCameraDeviceManager(this, _deviceManager);
                }
            }
            return _videoDeviceManager;
        }

        /// <summary>
        /// 事件回调类
        /// </summary>
        public RainTencentRtcCloudCallback Callback
        {
            // Returns null until Initialize has stored a callback, and null again after Dispose.
            get { return _trtcCloudCallback; }
        }

        /// <summary>
        /// 开启或关闭外部视频数据输入
        /// </summary>
        /// <param name="enable"></param>
        public void EnableCustomVideoCapture(bool enable)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("EnableCustomVideoCapture", InvokeFlags, null, _instance, new object[] { enable });
        }

        /// <summary>
        /// 发送采集的视频数据数据，目前支持 I420 码流
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SendCustomVideoData(byte[] data, uint width, uint height)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The frame buffer and size are passed to the engine as given, with no check here on
            // buffer length against width and height.
            CurReflectedType.InvokeMember("SendCustomVideoData", InvokeFlags, null, _instance, new object[] { data, width, height });
        }

        /// <summary>
        /// 设置回调类，初始化 TencentRTCEngine
        /// </summary>
        /// <param name="trtcCloudCallback"></param>
        public void Initialize(RainTencentRtcCloudCallback trtcCloudCallback)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Both the wrapper and its underlying Instance must exist, because only the Instance
            // is handed to the engine.
            if (trtcCloudCallback == null || trtcCloudCallback.Instance == null)
                throw new ArgumentNullException("trtcCloudCallback", "Argument is null.");

            // The callback is stored and linked to this engine before the engine call. If that
            // call throws, both assignments remain in place.
            _trtcCloudCallback = trtcCloudCallback;
            _trtcCloudCallback.Engine = this;
            CurReflectedType.InvokeMember("Initialize", InvokeFlags, null, _instance, new object[] { trtcCloudCallback.Instance });
        }

        /// <summary>
        /// 进入音视频房间
        /// </summary>
        /// <param name="params"></param>
        /// <param name="scene"></param>
        public void EnterRoom(ref RainTencentRTCParams @params, TRTCAppScene scene)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Room parameters are required here, unlike the encoder setters, which pass null
            // through.
            if (@params == null || @params.Instance == null)
                throw new ArgumentNullException("@params", "Argument is null.");
            var p0 = @params.Instance;
            object[] args = new object[] 
            { 
                p0, 
                (int)scene
            };
            // The engine receives the parameters' Instance and the scene as an int.
            CurReflectedType.InvokeMember("EnterRoom", InvokeFlags, null, _instance, args);
            // Parameters and scene are recorded only after the engine call returns without
            // throwing.
            _trtcParams = @params;
            _scene = scene;
            p0 = args[0];
        }

        /// <summary>
        /// 退出音视频房间
        /// </summary>
        public void ExitRoom()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Does not clear _isJoinedChannel; LeaveChannel does that around this call.
            CurReflectedType.InvokeMember("ExitRoom", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 切换角色
        /// </summary>
        /// <param name="role"></param>
        public void SwitchRole(TRTCRoleType role)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The role enum is passed as its int value.
            CurReflectedType.InvokeMember("SwitchRole", InvokeFlags, null, _instance, new object[] { (int)role });
        }

        /// <summary>
        /// 开启音量大小回调，可获取 当前声音 以及 SDK 检测到的正在说话人员
        /// </summary>
        /// <param name="interval"></param>
        public void EnableAudioVolumeEvaluation(uint interval)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The interval is forwarded unchanged; Initialize(string) passes 2000.
            CurReflectedType.InvokeMember("EnableAudioVolumeEvaluation", InvokeFlags, null, _instance, new object[] { interval });
        }

        /// <summary>
        /// 屏蔽本地视频
        /// </summary>
        /// <param name="mute"></param>
        public void vMuteLocalVideo(bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The engine is muted first. DoMuteLocalVideo runs only if this call does not throw.
            CurReflectedType.InvokeMember("MuteLocalVideo", InvokeFlags, null, _instance, new object[] { mute });
            DoMuteLocalVideo(mute);
        }

        /// <summary>
        /// 屏蔽或取消屏蔽指定远端用户的视频流
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="mute"></param>
        public void MuteRemoteVideoStream(string userId, bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // userId is forwarded as is; no check is made that the user is in the room.
            CurReflectedType.InvokeMember("MuteRemoteVideoStream", InvokeFlags, null, _instance, new object[] { userId, mute });
        }

        /// <summary>
        /// 屏蔽/取消 所有远端视频流
        /// </summary>
        public void MuteAllRemoteVideoStreams(bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("MuteAllRemoteVideoStreams", InvokeFlags, null, _instance, new object[] { mute });
        }

        /// <summary>
        /// 启动本地音频的采集和上行
        /// </summary>
        public void StartLocalAudio()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Starts capture and sending. This is separate from the mute calls, which leave
            // capture running as far as this code is concerned.
            CurReflectedType.InvokeMember("StartLocalAudio", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 关闭本地音频的采集和上行，并释放占用的系统资源。
        /// </summary>
        public void StopLocalAudio()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopLocalAudio", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 屏蔽本地音频
        /// </summary>
        /// <param name="mute"></param>
        public void vMuteLocalAudio(bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Same order as vMuteLocalVideo: engine call first, then DoMuteLocalAudio with the
            // same flag.
            CurReflectedType.InvokeMember("MuteLocalAudio", InvokeFlags, null, _instance, new object[] { mute });
            DoMuteLocalAudio(mute);
        }

        /// <summary>
        /// 屏蔽指定远端用户的音频流
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="mute">true 表示屏蔽该用户的音频，false 表示取消屏蔽。</param>
        public void vMuteRemoteAudio(string userId, bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("MuteRemoteAudio", InvokeFlags, null, _instance, new object[] { userId, mute });
        }

        /// <summary>
        /// 屏蔽/取消 所有音频流
        /// </summary>
        public void vMuteAllRemoteAudio(bool mute)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("MuteAllRemoteAudio", InvokeFlags, null, _instance, new object[] { mute });
        }

        /// <summary>
        /// 显示视频预览画面。
        /// </summary>
        /// <param name="rendHwnd">承载预览画面的控件句柄。</param>
        public void StartLocalPreview(IntPtr rendHwnd)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // A preview on a different handle is stopped before the new one starts. For example,
            // if the preview is on handle A and B is passed, StopLocalPreview runs and then B is
            // started. Passing A again skips the stop and just repeats the start.
            if (_CurLocalPreview != null && _CurLocalPreview.Value != rendHwnd)
            {
                StopLocalPreview();
            }
            CurReflectedType.InvokeMember("StartLocalPreview", InvokeFlags, null, _instance, new object[] { rendHwnd });
            // The handle is recorded even when it is IntPtr.Zero, so the field becomes non-null.
            _CurLocalPreview = rendHwnd;
        }

        /// <summary>
        /// 停止渲染本地的摄像头画面。
        /// </summary>
        public void StopLocalPreview()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopLocalPreview", InvokeFlags, null, _instance, null);
            // Resets the field to null even if no preview had been started.
            _CurLocalPreview = null;
        }

        /// <summary>
        /// 订阅远端用户的视频流并显示。
        /// </summary>
        /// <param name="userId">要订阅的用户 ID</param>
        /// <param name="streamType">要订阅的视频流类型</param>
        /// <param name="rendHwnd">渲染远端画面的控件句柄（支持设置为 NULL，后续可调用 UpdateRemoteView 进行设置）</param>
        public void StartRemoteView(string userId, TRTCVideoStreamType streamType, IntPtr rendHwnd)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The stream type is sent as its int value. SetupRemoteVideo only calls this with a
            // non-zero handle and the big stream.
            CurReflectedType.InvokeMember("StartRemoteView", InvokeFlags, null, _instance, new object[] { userId, (int)streamType, rendHwnd });
        }

        /// <summary>
        /// 停止显示远端画面，同时不再拉取该远端用户的视频流。
        /// </summary>
        /// <param name="userId">要停止订阅的用户 ID</param>
        /// <param name="streamType">要订阅的视频流类型（目前支持主路 TRTCVideoStreamTypeBig 和辅路 TRTCVideoStreamTypeSub）</param>
        public void StopRemoteView(string userId, TRTCVideoStreamType streamType)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // SetupRemoteVideo calls this for the big stream when it is given a zero handle.
            CurReflectedType.InvokeMember("StopRemoteView", InvokeFlags, null, _instance, new object[] { userId, (int)streamType });
        }

        /// <summary>
        /// 设置视频编码器相关参数。
        /// </summary>
        /// <param name="params"></param>
        public void SetVideoEncoderParam(ref RainTencentRTCVideoEncParam @params)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Unlike EnterRoom, a null parameter object or one without an Instance is passed to
            // the engine as null instead of throwing.
            object p0 = null;
            if (@params != null && @params.Instance != null)
            {
                p0 = @params.Instance;
            }
            object[] args = new object[] 
            { 
                p0
            };
            // The reference held by the caller is never replaced; only the wrapper's Instance is
            // handed over.
            CurReflectedType.InvokeMember("SetVideoEncoderParam", InvokeFlags, null, _instance, args);
            p0 = args[0];
        }

        /// <summary>
        /// 设置辅流视频编码器参数
        /// </summary>
        /// <param name="params"></param>
        public void SetSubStreamEncoderParam(ref RainTencentRTCVideoEncParam @params)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Same null handling as SetVideoEncoderParam, applied to the sub-stream encoder.
            object p0 = null;
            if (@params != null && @params.Instance != null)
            {
                p0 = @params.Instance;
            }
            object[] args = new object[] 
            { 
                p0
            };
            CurReflectedType.InvokeMember("SetSubStreamEncoderParam", InvokeFlags, null, _instance, args);
            p0 = args[0];
        }

        /// <summary>
        /// 开始屏幕分享。
        /// </summary>
        /// <param name="rendHwnd"></param>
        /// <param name="type"></param>
        /// <param name="params"></param>
        public void vStartScreenCapture(IntPtr rendHwnd, TRTCVideoStreamType type, RainTencentRTCVideoEncParam @params)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Encoder parameters are optional; null goes to the engine as the third argument.
            object p2 = null;
            if (@params != null && @params.Instance != null)
            {
                p2 = @params.Instance;
            }
            CurReflectedType.InvokeMember("StartScreenCapture", InvokeFlags, null, _instance, new object[] { rendHwnd, (int)type, p2 });
        }

        /// <summary>
        /// 调整屏幕分享的指定源和属性
        /// </summary>
        public void SelectScreenCaptureTarget(ref RainTencentRTCScreenCaptureSourceInfo source,
            ref RainTencentRECT captureRect, ref RainTencentRTCScreenCaptureProperty property)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The source is mandatory, while the rectangle and the property may each be null and
            // go to the engine as null.
            if (source == null || source.Instance == null)
                throw new ArgumentNullException("source", "Argument is null.");
            var p0 = source.Instance;
            object p1 = null;
            if (captureRect != null && captureRect.Instance != null)
            {
                p1 = captureRect.Instance;
            }
            object p2 = null;
            if (property != null && property.Instance != null)
            {
                p2 = property.Instance;
            }
            object[] args = new object[] 
            { 
                p0,
                p1,
                p2
            };
            // Argument order is source, rectangle, property. StartScreenCapture calls this before
            // starting the capture.
            CurReflectedType.InvokeMember("SelectScreenCaptureTarget", InvokeFlags, null, _instance, args);
            p0 = args[0];
            p1 = args[1];
            p2 = args[2];
        }

        /// <summary>
        /// 停止屏幕分享。
        /// </summary>
        public void vStopScreenCapture()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopScreenCapture", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 设置辅流音频混音时，辅流音频信号的音量
        /// </summary>
        /// <param name="volume"></param>
        public void SetSubStreamMixVolume(uint volume)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            if (volume < 0)
                volume = 0;
            else if (volume > 100)
                volume = 100;
            // Volumes above 100 are clamped, so 150 is sent as 100.
            CurReflectedType.InvokeMember("SetSubStreamMixVolume", InvokeFlags, null, _instance, new object[] { volume });
        }

        /// <summary>
        /// 设置系统声音采集的音量
        /// </summary>
        /// <param name="volume"></param>
        public void SetSystemAudioLoopbackVolume(uint volume)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            if (volume < 0)
                volume = 0;
            else if (volume > 100)
                volume = 100;
            // Same clamp as SetSubStreamMixVolume: 250 becomes 100, and 40 passes through.
            CurReflectedType.InvokeMember("SetSystemAudioLoopbackVolume", InvokeFlags, null, _instance, new object[] { volume });
        }

        /// <summary>
        /// 开启系统声音采集（仅支持 Windows 平台）
        /// SDK 支持 伴奏混音 和 耳返 ，把系统声音采集之后送入以上两个通道
        /// </summary>
        /// <param name="path"></param>
        public void StartSystemAudioLoopback(string path)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The path is forwarded unchanged. StartScreenCapture passes null.
            CurReflectedType.InvokeMember("StartSystemAudioLoopback", InvokeFlags, null, _instance, new object[] { path });
        }

        /// <summary>
        /// 停止系统声音采集
        /// </summary>
        public void StopSystemAudioLoopback()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopSystemAudioLoopback", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 获得屏幕分享的目标源
        /// </summary>
        /// <param name="thumbSize">缩略图尺寸</param>
        /// <param name="iconSize">窗口图标尺寸</param>
        public RainTencentRTCScreenCaptureSourceList GetScreenCaptureSources(ref RainTencentSIZE thumbSize, ref RainTencentSIZE iconSize)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // A missing size wrapper is replaced with 120 by 70 for thumbnails and 20 by 20 for
            // icons. Because the parameters are ref, the caller sees the replacement.
            if (thumbSize == null || thumbSize.Instance == null)
            {
                thumbSize = new RainTencentSIZE()
                {
                    CX = 120,
                    CY = 70
                };
            }
            if (iconSize == null || iconSize.Instance == null)
            {
                iconSize = new RainTencentSIZE()
                {
                    CX = 20,
                    CY = 20
                };
            }
            var p0 = thumbSize.Instance;
            var p1 = iconSize.Instance;
            object[] args = new object[] 
            { 
                p0,
                p1
            };
            // The engine receives the two size Instances and returns an opaque list object.
            var ret = CurReflectedType.InvokeMember("GetScreenCaptureSources", InvokeFlags, null, _instance, args);
            p0 = args[0];
            p1 = args[1];

            RainTencentRTCScreenCaptureSourceList result = null;
            // A null engine result gives null, not an empty wrapper. The override below treats
            // null and empty the same way.
            if (ret != null)
            {
                result = new RainTencentRTCScreenCaptureSourceList(ret);
            }
            return result;
        }

        /// <summary>
        /// 开始推流到 CDN
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="bizId"></param>
        /// <param name="url"></param>
        public void StartPublishCDNStream(uint appId, uint bizId, string url)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // The override StartPublishing takes appId and bizId from the stored transcoding
            // config.
            CurReflectedType.InvokeMember("StartPublishCDNStream", InvokeFlags, null, _instance, new object[] { appId, bizId, url });
        }

        /// <summary>
        /// 停止推流到 CDN
        /// </summary>
        public void StopPublishCDNStream()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopPublishCDNStream", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 启动发布任务
        /// </summary>
        /// <param name="streamId"></param>
        /// <param name="type"></param>
        public void StartPublishing(string streamId, TRTCVideoStreamType type)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // Stream-id based publishing with an int stream type. The URL-based override
            // StartPublishing does not use it.
            CurReflectedType.InvokeMember("StartPublishing", InvokeFlags, null, _instance, new object[] { streamId, (int)type });
        }

        /// <summary>
        /// 终止发布任务
        /// </summary>
        public void vStopPublishing()
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            CurReflectedType.InvokeMember("StopPublishing", InvokeFlags, null, _instance, null);
        }

        /// <summary>
        /// 设置转码配置，启动云端画面混合转码
        /// </summary>
        /// <param name="config"></param>
        public void SetMixTranscodingConfig(RainTencentRTCTranscodingConfig config)
        {
            if (_instance == null)
                throw new ObjectDisposedException("RainTencentRtcCloud", "Object is disposed.");
            // A config without an underlying Instance is rejected with ArgumentNullException,
            // since only the Instance reaches the engine.
            if (config == null || config.Instance == null)
                throw new ArgumentNullException("config", "Argument is null.");
            CurReflectedType.InvokeMember("SetMixTranscodingConfig", InvokeFlags, null, _instance, new object[] { config.Instance });
        }
        #endregion

        #region RainRtcEngine 的成员

        /// <summary>
        /// 视频设备管理对象
        /// </summary>
        public override RainVideoDeviceManager VideoDeviceManager
        {
            // Reading this property can create the shared device manager, returns null if it has
            // no Instance, and throws after Dispose.
            get { return GetCameraDeviceManager(); }
        }

        /// <summary>
        /// 音频设备管理对象
        /// </summary>
        public override RainAudioDeviceManager AudioDeviceManager
        {
            get { return GetAudioDeviceManager(); }
        }


        /// <summary>
        /// 初始化音视频引擎
        /// </summary>
        /// <param name="appId">AppId</param>
        /// <returns>true 表示成功初始化，否则为 false</returns>
        public override bool Initialize(string appId)
        {
            // A new callback is created only when none is stored or the stored one has no
            // Instance. An existing working callback is reused.
            if (_trtcCloudCallback == null || _trtcCloudCallback.Instance == null)
            {
                //初始化 回调类
                _trtcCloudCallback = new RainTencentRtcCloudCallback();
            }
            // Throws ArgumentNullException if even the new callback has no Instance. The remaining
            // setup is then skipped.
            Initialize(_trtcCloudCallback);
            bool ret = true;

            // A parameter object from an earlier EnterRoom or Initialize is reused; only SDKAppId
            // and Role are changed here.
            if (_trtcParams == null)
            {
                _trtcParams = new RainTencentRTCParams();
            }
            uint value = 0;
            // For example, "1400000001" sets SDKAppId, while "" or "-5" fail to parse. The result
            // becomes false but the rest of the setup still runs.
            if (uint.TryParse(appId, out value))
            {
                _trtcParams.SDKAppId = value;
            }
            else
            {
                ret = false;
            }
            //初始化参数
            _scene = TRTCAppScene.TRTCAppSceneVideoCall;
            // The role is stored in the room parameters and also sent to the engine right away.
            _trtcParams.Role = TRTCRoleType.TRTCRoleAnchor;
            SwitchRole(TRTCRoleType.TRTCRoleAnchor);
            // Asks for volume updates with an interval of 2000.
            EnableAudioVolumeEvaluation(2000);
            StartLocalAudio();
            // Resets any preview left from earlier use; this also sets _CurLocalPreview to null.
            StopLocalPreview();
            //静音
            vMuteLocalAudio(false);
            // Ends with local audio unmuted and local video muted. Both go through the v-wrappers,
            // so DoMuteLocalAudio and DoMuteLocalVideo are updated too.
            vMuteLocalVideo(true);
            //配置编码参数
            if (_videoEncParam == null)
            {
                InitVideoEncParam();
            }
            // Defaults are built only when no earlier parameters exist, then applied to the main
            // stream and, below, to the sub stream.
            SetVideoEncoderParam(ref _videoEncParam);
            if (_subStreamEncParam == null)
            {
                InitSubStreamEncParam();
            }
            SetSubStreamEncoderParam(ref _subStreamEncParam);
            return ret;
        }


        /// <summary>
        /// 加入频道
        /// </summary>
        /// <param name="token">TokenId，用于验证身份的合法性（若您尚未实现 Token 鉴权方案，请将该参数设置为 NULL）</param>
        /// <param name="channelId">频道的唯一标识</param>
        /// <param name="userId">用户标识，用于标识加入频道的用户</param>
        /// <param name="privateMapKey">房间签名。您可以通过密钥 + 房间号生成，亦可以通过 密钥 + 房间号 + userId 生成，建议采用后一种，以增强安全性。</param>
        /// <returns></returns>
        public override bool JoinChannel(string token, string channelId, string userId, string privateMapKey)
        {
            // Requires _trtcParams from Initialize(string) or an earlier EnterRoom, since it is
            // written to without a null check.
            bool ret = false;
            uint cid = 0;
            // The channel id must parse as a uint. For example, "8001" becomes room 8001, while
            // "room-1" returns false without touching the engine or the join flag.
            if (uint.TryParse(channelId, out cid))
            {
                _trtcParams.UserSig = token;
                _trtcParams.UserId = userId;
                _trtcParams.RoomId = cid;
                // An empty key is stored as null, so the engine sees no key rather than an empty
                // string.
                _trtcParams.PrivateMapKey = string.IsNullOrEmpty(privateMapKey) ? null : privateMapKey;
                // The join flag is set before EnterRoom, so it is already true if EnterRoom
                // throws.
                _isJoinedChannel = true;
                EnterRoom(ref _trtcParams, _scene);
                ret = true;
                // Re-applies the local view if a preview is active on a different handle. For
                // example, after StopPreview moved it to IntPtr.Zero while in a channel, a
                // non-zero _localVideoView is started again.
                if (_CurLocalPreview != null && _CurLocalPreview.Value != _localVideoView)
                {
                    StartLocalPreview(_localVideoView);
                }
            }
            return ret;
        }

        /// <summary>
        /// 离开频道
        /// </summary>
        /// <returns></returns>
        public override bool LeaveChannel()
        {
            // ExitRoom is called only when this object set the join flag. The result is true
            // either way, and the preview is left as it is.
            if(_isJoinedChannel)
            {
                ExitRoom();
                _isJoinedChannel = false;
            }
            return true;
        }

        /// <summary>
        /// 是否加入频道
        /// </summary>
        /// <returns></returns>
        public override bool IsJoined()
        {
            return _isJoinedChannel;
        }

        /// <summary>
        /// 设置远程预览窗口
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        public override bool SetupRemoteVideo(string userId, IntPtr handle)
        {
            // The base result is overwritten: every path below sets true.
            bool ret = base.SetupRemoteVideo(userId, handle);
            // A zero handle means stop viewing, a non-zero handle means start or change the view.
            // Both use the big stream, and an empty userId skips the engine call.
            if (handle == IntPtr.Zero)
            {
                if (!string.IsNullOrEmpty(userId))
                {
                    StopRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                }
                ret = true;
            }
            else
            {
                if (!string.IsNullOrEmpty(userId))
                {
                    StartRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, handle);
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 设置本地预览窗口
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public override bool SetupLocalVideo(IntPtr handle)
        {
            bool ret = base.SetupLocalVideo(handle);
            // The decision uses _localVideoView as it stands after the base call, not the handle
            // argument. Whatever StartPreview or StopPreview returns replaces the base result.
            if (_localVideoView == IntPtr.Zero)
            {
                ret = StopPreview();
            }
            else
            {
                ret = StartPreview();
            }
            return ret;
        }

        /// <summary>
        /// 开启视频预览
        /// </summary>
        /// <returns></returns>
        public override bool StartPreview()
        {
            // Starts the preview on _localVideoView, which may be IntPtr.Zero; StartLocalPreview
            // records that handle either way.
            StartLocalPreview(_localVideoView);
            return true;
        }

        /// <summary>
        /// 停止视频预览
        /// </summary>
        /// <returns></returns>
        public override bool StopPreview()
        {
            // While in a channel with an active preview, the preview is moved to IntPtr.Zero
            // instead of stopped. _CurLocalPreview then stays non-null, which JoinChannel's
            // re-apply check depends on. Outside a channel it is stopped outright.
            if (_isJoinedChannel && _CurLocalPreview != null)
            {
                StartLocalPreview(IntPtr.Zero);
            }
            else
            {
                StopLocalPreview();
            }
            return true;
        }

        /// <summary>
        /// 禁用/启用本地音频
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public override bool EnableLocalAudio(bool enable)
        {
            // Starts or stops audio capture itself, unlike MuteLocalAudio, which only forwards the
            // mute flag.
            if (enable)
            {
                StartLocalAudio();
            }
            else
            {
                StopLocalAudio();
            }
            return true;
        }

        /// <summary>
        /// 禁用/启用本地视频
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public override bool EnableLocalVideo(bool enable)
        {
            // Video is turned on and off here through the local preview. Enabling uses the current
            // _localVideoView.
            if (enable)
            {
                StartLocalPreview(_localVideoView);
            }
            else
            {
                StopLocalPreview();
            }
            return true;
        }

        /// <summary>
        /// 禁用/启用本地音频
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteLocalAudio(bool mute)
        {
            // These override wrappers return true whenever the forwarding call does not throw; the
            // engine gives no result to check.
            vMuteLocalAudio(mute);
            return true;
        }

        /// <summary>
        /// 禁用/启用本地视频
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteLocalVideo(bool mute)
        {
            vMuteLocalVideo(mute);
            return true;
        }

        /// <summary>
        /// 禁用/启用远程用户音频
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteRemoteAudio(string userId, bool mute)
        {
            vMuteRemoteAudio(userId, mute);
            return true;
        }

        /// <summary>
        /// 禁用/启用远程用户视频
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteRemoteVideo(string userId, bool mute)
        {
            MuteRemoteVideoStream(userId, mute);
            return true;
        }

        /// <summary>
        /// 禁用/启用所有人音频
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteAllRemoteAudio(bool mute)
        {
            vMuteAllRemoteAudio(mute);
            return true;
        }

        /// <summary>
        /// 禁用/启用所有人视频
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public override bool MuteAllRemoteVideo(bool mute)
        {
            MuteAllRemoteVideoStreams(mute);
            return true;
        }

        /// <summary>
        /// Sub-stream defaults used for screen capture: 1280x720 landscape, 15 fps, bitrate 1600,
        /// minimum 0, no resolution adjustment. Built only once.
        /// </summary>
        private void InitSubStreamEncParam()
        {
            if (_subStreamEncParam == null)
            {
                _subStreamEncParam = new RainTencentRTCVideoEncParam();
                _subStreamEncParam.VideoResolution = TRTCVideoResolution.TRTCVideoResolution_1280_720;
                _subStreamEncParam.ResMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape;
                _subStreamEncParam.VideoFps = 15;
                _subStreamEncParam.VideoBitrate = 1600;
                _subStreamEncParam.MinVideoBitrate = 0;
                _subStreamEncParam.EnableAdjustRes = false;
            }
        }

        /// <summary>
        /// Main-stream defaults: 640x360 landscape, 15 fps, bitrate 550, minimum 0, no resolution
        /// adjustment. Built only once and applied by Initialize(string).
        /// </summary>
        private void InitVideoEncParam()
        {
            if (_videoEncParam == null)
            {
                _videoEncParam = new RainTencentRTCVideoEncParam();
                _videoEncParam.VideoResolution = TRTCVideoResolution.TRTCVideoResolution_640_360;
                _videoEncParam.ResMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape;
                _videoEncParam.VideoFps = 15;
                _videoEncParam.VideoBitrate = 550;
                _videoEncParam.MinVideoBitrate = 0;
                _videoEncParam.EnableAdjustRes = false;
            }
        }

        /// <summary>
        /// 开始屏幕共享
        /// </summary>
        /// <param name="rendHwnd">用于渲染采集画面的窗口句柄。</param>
        /// <param name="source">其中 type 无主流流类型之分，既可以用于主流、也可以用于辅流；</param>
        /// <param name="regionRect">指定画面的共享区域，仅在 type 为 SCREEN 时生效。</param>
        /// <param name="sysAudioLoopback">是否将音频输出设备的声音采集进来，用于老师在上课场景下教学</param>
        /// <returns></returns>
        public override bool StartScreenCapture(IntPtr rendHwnd, RainRtcScreenCaptureSourceInfo source, RainRectangle regionRect, bool sysAudioLoopback)
        {
            // The source is required. Its Type is cast directly, so its int value must match a
            // TRTCScreenCaptureSourceType member.
            if (source == null)
                throw new ArgumentNullException("source", "Argument is null");
            if (_screenCaptureSourceInfo == null)
            {
                _screenCaptureSourceInfo = new RainTencentRTCScreenCaptureSourceInfo();
            }
            _screenCaptureSourceInfo.Type = (TRTCScreenCaptureSourceType)source.Type;
            _screenCaptureSourceInfo.SourceId = source.SourceId;
            if (_screenCaptureProperty == null)
            {
                // The highlight colour is set only here, when the property object is first
                // created.
                _screenCaptureProperty = new RainTencentRTCScreenCaptureProperty()
                {
                    HighLightColor = 0xF34848
                };
            }
            if (_captureRect == null)
            {
                _captureRect = new RainTencentRECT(0, 0, 0, 0);
            }
            // Converts x/y/width/height into edges. For example, X 10, Y 20, Width 300, Height 200
            // gives Left 10, Top 20, Right 310, Bottom 220.
            _captureRect.Left = regionRect.X;
            _captureRect.Top = regionRect.Y;
            _captureRect.Right = regionRect.X + regionRect.Width;
            _captureRect.Bottom = regionRect.Y + regionRect.Height;

            // The target must be selected before vStartScreenCapture below, which only starts
            // capture with the chosen encoder parameters.
            SelectScreenCaptureTarget(ref _screenCaptureSourceInfo, ref _captureRect, ref _screenCaptureProperty);
            // Ensures the sub-stream encoder parameters exist even if Initialize(string) never
            // ran.
            if (_subStreamEncParam == null)
            {
                InitSubStreamEncParam();
            }
            if (rendHwnd != IntPtr.Zero)
            {//与主预览窗口一致则先关闭预览
                // If capture renders into the window used for the local preview, the preview is
                // stopped first. A zero render handle skips this check.
                if (rendHwnd == _localVideoView)
                    StopPreview();
            }
            // System audio capture is turned on or off to match the flag on each call, so a
            // capture without loopback also stops any earlier loopback.
            if (sysAudioLoopback)
            {
                StartSystemAudioLoopback(null);
            }
            else
            {
                StopSystemAudioLoopback();
            }
            // Screen sharing is always sent on the sub stream with the sub-stream encoder
            // parameters.
            vStartScreenCapture(rendHwnd, TRTCVideoStreamType.TRTCVideoStreamTypeSub, _subStreamEncParam);
            return true;
        }

        /// <summary>
        /// 停止屏幕共享
        /// </summary>
        /// <returns></returns>
        public override bool StopScreenCapture()
        {
            // Loopback is stopped before the capture, mirroring the order in which
            // StartScreenCapture set them up.
            StopSystemAudioLoopback();
            vStopScreenCapture();
            return true;
        }

        /// <summary>
        /// 获取 屏幕分享或窗口 共享列表
        /// </summary>
        /// <param name="exclude"></param>
        /// <param name="thumbSize">缩略图尺寸</param>
        /// <param name="iconSize">窗口图标尺寸</param>
        /// <returns></returns>
        public override System.Collections.Generic.List<RainRtcScreenCaptureSourceInfo> GetScreenCaptureSources(System.Collections.Generic.List<IntPtr> exclude, ref RainSize thumbSize, ref RainSize iconSize)
        {
            // A size with a zero or negative side is replaced: thumbnails with 120x70, icons with
            // 20x20. Because the parameters are ref, the caller sees the sizes that were used.
            if (thumbSize.CX <= 0 || thumbSize.CY <= 0)
            {
                thumbSize = new RainSize(120, 70);
            }
            if (iconSize.CX <= 0 || iconSize.CY <= 0)
            {
                iconSize = new RainSize(20, 20);
            }
            // A null exclusion list is treated as empty so Contains below can be called.
            if (exclude == null)
            {
                exclude = new System.Collections.Generic.List<IntPtr>();
            }
            RainTencentSIZE tthumbSize = new RainTencentSIZE(thumbSize.CX, thumbSize.CY);
            RainTencentSIZE ticonSize = new RainTencentSIZE(iconSize.CX, iconSize.CY);
            // The engine-level overload fills in its own defaults only when the wrappers lack an
            // Instance. The sizes here are already valid.
            var list = GetScreenCaptureSources(ref tthumbSize, ref ticonSize);
            // Stays null when the engine returns no list or an empty one, so callers must handle
            // null as well as an empty list.
            System.Collections.Generic.List<RainRtcScreenCaptureSourceInfo> result = null;
            try
            {
                if (list != null && list.Count > 0)
                {
                    result = new System.Collections.Generic.List<RainRtcScreenCaptureSourceInfo>();
                    RainRtcScreenCaptureSourceInfo resultInfo = null;
                    for (int i = 0; i < list.Count; i++)
                    {
                        var info = list.GetSourceInfo(i);
                        // Excluded ids are skipped only for non-screen sources, so whole screens
                        // are always listed even if their id is in the list.
                        if (exclude.Contains(info.SourceId) && info.Type != TRTCScreenCaptureSourceType.TRTCScreenCaptureSourceTypeScreen)
                        {//排除已共享窗口
                            continue;
                        }
                        string title;
                        // Engine names Screen1 to Screen5 are shown as numbered display labels.
                        // Any other name, including Screen6, is kept as it is.
                        if (info.SourceName.Equals("Screen1"))
                        {
                            title = "显示器-1";
                        }
                        else if (info.SourceName.Equals("Screen2"))
                        {
                            title = "显示器-2";
                        }
                        else if (info.SourceName.Equals("Screen3"))
                        {
                            title = "显示器-3";
                        }
                        else if (info.SourceName.Equals("Screen4"))
                        {
                            title = "显示器-4";
                        }
                        else if (info.SourceName.Equals("Screen5"))
                        {
                            title = "显示器-5";
                        }
                        else
                        {
                            title = info.SourceName;
                        }
                        // Sources with an empty name end up with an empty title and are left out
                        // of the result.
                        if (!string.IsNullOrEmpty(title))
                        {

                            resultInfo = new RainRtcScreenCaptureSourceInfo();
                            resultInfo.Type = (int)info.Type;
                            resultInfo.SourceId = info.SourceId;
                            resultInfo.Title = title;
                            // The bounds are a fixed 1280x720 rectangle for every source; they are
                            // not read from the engine.
                            resultInfo.Bounds = new RainRectangle(0, 0, 1280, 720);

                            int bmpWidth = thumbSize.CX;
                            int bmpHeight = thumbSize.CY;

                            // The bitmap is sized from thumbSize, the same size requested from the
                            // engine. The copy below assumes the engine's BGRA buffer matches it.
                            var thumbBmp = new System.Drawing.Bitmap(bmpWidth, bmpHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                            // An empty thumbnail buffer gives a white bitmap of the requested size
                            // instead of raw pixels.
                            if (info.ThumbBGRA.Length > 0)
                            {
                                #region 图片字节数据
                                System.Drawing.Imaging.BitmapData bmpData = thumbBmp.LockBits(
                                new System.Drawing.Rectangle(0, 0, bmpWidth, bmpHeight),
                                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                                int bmpStride = bmpData.Stride;
                                System.IntPtr destBytes = bmpData.Scan0;
                                // Destination size is stride times height. For example, a 120x70
                                // thumbnail at 4 bytes per pixel has stride 480, giving 33600
                                // bytes.
                                int destLen = bmpStride * bmpHeight;
                                var desBuffer = new byte[destLen];
                                int desIdx = 0, srcIdx = 0;
                                // BGRA bytes are copied one for one into a buffer laid out like
                                // the locked bitmap. In Format32bppRgb the fourth byte of each
                                // pixel is the unused byte.
                                for (int j = 0; j < info.ThumbBGRA.Buffer.Length; j++)
                                {
                                    desBuffer[desIdx++] = info.ThumbBGRA.Buffer[srcIdx++];
                                }
                                // Copies the whole staging buffer into the locked pixels. Bytes
                                // beyond the engine's data stay zero, which shows as black.
                                System.Runtime.InteropServices.Marshal.Copy(desBuffer, 0, destBytes, destLen); //复制图像内容

                                // Unlocking writes the pixels back; the bitmap must not be used
                                // while it is locked.
                                thumbBmp.UnlockBits(bmpData);
                                #endregion
                            }
                            else
                            {
                                using (var g = System.Drawing.Graphics.FromImage(thumbBmp))
                                {
                                    g.Clear(System.Drawing.Color.White);
                                }
                            }

                            resultInfo.ThumbPic = thumbBmp; //缩略图

                            // Icons follow the same steps at iconSize. For example, 20x20 gives
                            // stride 80 and 1600 bytes.
                            bmpWidth = iconSize.CX;
                            bmpHeight = iconSize.CY;
                            var iconBmp = new System.Drawing.Bitmap(bmpWidth, bmpHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                            if (info.IconBGRA.Length > 0)
                            {
                                #region 图片字节数据
                                System.Drawing.Imaging.BitmapData bmpData = iconBmp.LockBits(
                                new System.Drawing.Rectangle(0, 0, bmpWidth, bmpHeight),
                                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                                int bmpStride = bmpData.Stride;
                                System.IntPtr destBytes = bmpData.Scan0;
                                int destLen = bmpStride * bmpHeight;
                                var desBuffer = new byte[destLen];
                                int desIdx = 0, srcIdx = 0;
                                for (int j = 0; j < info.IconBGRA.Buffer.Length; j++)
                                {
                                    desBuffer[desIdx++] = info.IconBGRA.Buffer[srcIdx++];
                                }
                                System.Runtime.InteropServices.Marshal.Copy(desBuffer, 0, destBytes, destLen); //复制图像内容

                                iconBmp.UnlockBits(bmpData);
                                #endregion
                            }
                            else
                            {
                                using (var g = System.Drawing.Graphics.FromImage(iconBmp))
                                {
                                    g.Clear(System.Drawing.Color.White);
                                }
                            }

                            resultInfo.IconPic = iconBmp; //图标
                            // Each kept source carries newly created bitmaps, which belong to the
                            // result list from here on.
                            result.Add(resultInfo);
                        }
                    }
                }
            }
            finally
            {
                // The engine list is disposed even if building a bitmap throws. The returned
                // entries hold copies of the pixel data, not references into the list.
                if (list != null)
                    list.Dispose();
            }
            return result;
        }

        /// <summary>
        /// 设置旁路转推参数，开始推添加混流参数
        /// </summary>
        /// <param name="transcoding"></param>
        /// <returns></returns>
        public override bool SetLiveTranscodingConfig(RainRtcTranscoding transcoding)
        {
            // Only the Tencent-specific config type is accepted. Any other subclass, or null,
            // returns false and leaves the stored config unchanged.
            bool ret = false;
            if (transcoding is RainTencentRTCTranscodingConfig)
            {
                _transcodingConfig = transcoding as RainTencentRTCTranscodingConfig;
                ret = true;
            }

            bool result = false;
            if (ret)
            {
                // Throws ArgumentNullException if the accepted config has no Instance, after it
                // has already been stored.
                SetMixTranscodingConfig(_transcodingConfig);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 开始旁路转推
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public override bool StartPublishing(string url)
        {
            // An earlier push is stopped before starting a new one, even if this call then returns
            // false because no config is stored.
            if(!string.IsNullOrEmpty(_publishingUrl))
            {
                StopPublishing();
            }
            bool ret = false;
            // The CDN push takes its app and business ids from the stored transcoding config, so
            // SetLiveTranscodingConfig must run first.
            if (_transcodingConfig != null)
            {
                StartPublishCDNStream(_transcodingConfig.AppId, _transcodingConfig.BizId, url);
                _publishingUrl = url;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 停止旁路转推
        /// </summary>
        /// <returns></returns>
        public override bool StopPublishing()
        {
            // The engine is told to stop only when a URL was recorded. It returns true either way,
            // and the record is cleared so a second call does nothing.
            if (!string.IsNullOrEmpty(_publishingUrl))
            {
                StopPublishCDNStream();
                _publishingUrl = null;
            }
            return true;
        }
        #endregion
    }
}
