/*
 * Wraps an audio device manager object loaded by reflection and exposes it through the
 * RainAudioDeviceManager overrides. The k-prefixed and test methods forward each call by name to
 * the wrapped instance and return its integer status, with 0 taken as success. Device listing,
 * current-device and set-device queries answer asynchronously. For these, the override subscribes
 * a handler to an engine context event, clears a shared result field and issues the call. It then
 * polls that field every 100 ms for up to 3 seconds before unsubscribing. After Dispose, every
 * forwarding call throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

namespace Rain.Live.Kwai
{
	public class RainKwaiAudioDeviceManager : RainAudioDeviceManager
	{
		#region 声明
		
		private const string CLASSNAME	= "Rain.Kwai.KwaiAudioDeviceManager";
		/// <summary>
		/// Resolves the wrapped type by its full name through RainLiveUtils on each access; a null
		/// result makes the constructors throw NotSupportedException.
		/// </summary>
		static internal Type ReflectedType
		{
			get
			{
				return RainLiveUtils.GetReflectedType(CLASSNAME);
			}
		}
		/// <summary>
		/// Forwards Dispose to the wrapped object only when this wrapper owns it, then drops the
		/// reference so later calls throw ObjectDisposedException; a second call does nothing, and
		/// any exception from the wrapped Dispose is swallowed.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (_instance != null)
				{
					if (_needRelease)
					{
						CurReflectedType.InvokeMember("Dispose",
							BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
							null,_instance,new object[]{});
					}
					_instance = null;
				}
			}
			catch
			{
			}
		}

		

		/// <summary>
		/// Whether this wrapper owns the wrapped instance and must dispose it.
		/// </summary>
		private bool _needRelease = true;
		private RainKwaiAudioDeviceManager()
		{
			if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
			{
				throw new NotSupportedException("Kwai is not supported.");
			}
			CurReflectedType = ReflectedType;
		}

		/// <summary>
		/// Both engine and instance are required; needRelease is false when the instance is owned
		/// elsewhere, so Dispose leaves it alive. The engine is kept for its EngineContext events
		/// and its testing flags.
		/// </summary>
		internal RainKwaiAudioDeviceManager(RainKwaiRtcEngine engine,object instance,bool needRelease)
		{
			if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
			{
				throw new NotSupportedException("Kwai is not supported.");
			}
			if (engine == null)
			{
				throw new ArgumentNullException("engine", "Argument is null.");
			}
			if (instance == null)
			{
				throw new ArgumentNullException("instance", "Argument is null.");
			}
			_engine = engine;
			_instance = instance;
			CurReflectedType = ReflectedType;
			_needRelease = needRelease;
		}

		#endregion

		#region 访问函数

		//动态库中，枚举音频播放设备
		public int kGetPlaybackDevices()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// Only starts enumeration: a 0 status means the list arrives later through the engine
			// context OnGetDevices event, which GetSpeakerDevices waits for.
			return (int)CurReflectedType.InvokeMember("GetPlaybackDevices",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		//动态库中，枚举音频录制设备
		public int kGetRecordingDevices()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("GetRecordingDevices",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		//动态库中，设置音频播放设备.
		public int kSetPlaybackDevice(string deviceId)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("SetPlaybackDevice",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{deviceId});
		}

		//动态库中，设置音频播放设备.
		public int kSetPlaybackDeviceWithResult(string deviceId)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// Unlike kSetPlaybackDevice, the outcome is reported later through the OnSetDevice
			// event; the returned status only says whether the request was accepted.
			return (int)CurReflectedType.InvokeMember("SetPlaybackDeviceWithResult",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{deviceId});
		}


		//动态库中，获取当前设置设备.
		public int kGetPlaybackDevice()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// The current device id comes back through the OnGetDevices event, not the return
			// value; GetSpeakerDevice collects it.
			return (int)CurReflectedType.InvokeMember("GetPlaybackDevice",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		//动态库中，开始音频播放设备测试.
		//这个方法播放一段指定的音频文件，用于测试播放设备是否正常工作。
		public int StartPlaybackDeviceTest(string  testAudioFilePath)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("StartPlaybackDeviceTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{testAudioFilePath});
		}

		//动态库中，停止音频播放设备测试.
		//这个方法停止测试音频播放设备.
		public int StopPlaybackDeviceTest()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("StopPlaybackDeviceTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		//动态库中，调整音频播放音量
		public int kAdjustSpeakerVolume(int volume_percent)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("AdjustSpeakerVolume",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{volume_percent});
		}

		//动态库中，获取当前音频播放音量
		public int kGetSpeakerVolume(out int volume)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// The wrapped call returns the volume itself when non-negative and an error code when
			// negative; this splits it into the out value and a status, e.g. 65 gives volume 65
			// and returns 0, while -3 gives volume 0 and returns -3.
			int res = (int)CurReflectedType.InvokeMember("GetSpeakerVolume",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
			if (res >= 0)
			{
				volume = res;
				res = 0;
			}
			else
			{
				volume = 0;
			}
			return res;
		}

		//动态库中，动态库中，设置音频录制设备.
		public int kSetRecordingDevice(string deviceId)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("SetRecordingDevice",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{deviceId});
		}

		//动态库中，动态库中，设置音频录制设备.
		public int kSetRecordingDeviceWithResult(string deviceId)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("SetRecordingDeviceWithResult",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{deviceId});
		}

		//动态库中，获取当前录制设备.
		public int kGetRecordingDevice()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("GetRecordingDevice",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		//动态库中，开始音频录制设置测试.
		//这个方法启用录音设备测试.
		public int StartRecordingDeviceTest(int indicationInterval)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("StartRecordingDeviceTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{indicationInterval});

		}

		//动态库中，停止音频录制设备测试.//这个方法停止音频录制设备测试.
		public int StopRecordingDeviceTest()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("StopRecordingDeviceTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);


		}

		//动态库中，调整音频录制音量.
		public int kAdjustMicrophoneVolume(int volume_percent)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("AdjustMicrophoneVolume",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{volume_percent});
		}

		//动态库中，获取当前音频录制音量.
		public int kGetMicrophoneVolume(out int volume)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// Same split as kGetSpeakerVolume: a non-negative result is the volume and the status
			// becomes 0, a negative one is returned as the error with volume 0.
			int res = (int)CurReflectedType.InvokeMember("GetMicrophoneVolume",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
			if (res >= 0)
			{
				volume = res;
				res = 0;
			}
			else
			{
				volume = 0;
			}
			return res;
		}

		//动态库中，开始音频设备回路测试.
		//这个方法启用同时具有录制和播放功能的音频设备（如声卡）的回路测试.
		public int StartAudioDeviceLoopbackTest(int indicationInterval)
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			// StartMicDeviceTest uses this loopback test for the mic, so both recording and
			// playback run.
			return (int)CurReflectedType.InvokeMember("StartAudioDeviceLoopbackTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,new object[]{indicationInterval});

		}

		//动态库中，停止音频设备回路测试.
		//这个方法停止音频设备回路测试.
		public int StopAudioDeviceLoopbackTest()
		{
			if (_instance == null)
			{
				throw new ObjectDisposedException("RainKwaiAudioDeviceManager", "Object is disposed.");
			}
			return (int)CurReflectedType.InvokeMember("StopAudioDeviceLoopbackTest",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,_instance,null);
		}

		#endregion
		
		#region 继承重载

		/// <summary>
		/// Shared by GetSpeakerDevices and GetMicDevices; copies Id and Name into DeviceInfo items
		/// and publishes them in _deviceInfos, which ends their polling loops. A null or empty
		/// array leaves _deviceInfos null, so the waiting caller keeps polling until timeout.
		/// </summary>
		private void EngineContext_OnGetDevices(RainKwaiDeviceInfo[] deviceInfos)
		{
			if (deviceInfos != null && deviceInfos.Length > 0)
			{
				List<DeviceInfo> devices = new List<DeviceInfo>();
				for (int i = 0; i < deviceInfos.Length; i++)
				{
					devices.Add(new DeviceInfo(deviceInfos[i].Id, deviceInfos[i].Name));
				}
				_deviceInfos = devices;
			}
		}

		public override List<DeviceInfo> GetSpeakerDevices()
		{
			List<DeviceInfo> ret = null;
			if (_engine != null && _engine.EngineContext != null)
			{
				// Subscribing before the call and clearing _deviceInfos first means a callback
				// raised during or right after kGetPlaybackDevices is not missed and a list from
				// an earlier query is not returned.
				_engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
				_deviceInfos = null;
				try
				{
					if (kGetPlaybackDevices() == 0)
					{
						// Polls in 100 ms steps until the callback fills _deviceInfos or 3000 ms
						// pass, at most 30 sleeps, blocking the calling thread meanwhile. When the
						// start call returns nonzero there is no wait.
						int loopTime = 3000;
						while (_deviceInfos == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					// Unsubscribes in finally so the handler does not stay attached if the
					// reflected call throws.
					_engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
				}
				// Returns a copy, or null on timeout, a nonzero start status, no engine context or
				// an empty list.
				if (_deviceInfos != null && _deviceInfos.Count > 0)
				{
					ret = new List<DeviceInfo>(_deviceInfos);
				}
			}
			return ret;
		}

		/// <summary>
		/// Same subscribe, poll and copy sequence as GetSpeakerDevices, started with
		/// kGetRecordingDevices instead.
		/// </summary>
		public override List<DeviceInfo> GetMicDevices()
		{
			List<DeviceInfo> ret = null;
			if (_engine != null && _engine.EngineContext != null)
			{
				_engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
				_deviceInfos = null;
				try
				{
					if (kGetRecordingDevices() == 0)
					{
						int loopTime = 3000;
						while (_deviceInfos == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					_engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
				}
				if (_deviceInfos != null && _deviceInfos.Count > 0)
				{
					ret = new List<DeviceInfo>(_deviceInfos);
				}
			}
			return ret;
		}

		/// <summary>
		/// Records the reported outcome for SetSpeakerDevice and SetMicDevice; deviceId and errCode
		/// are not read, so any OnSetDevice event raised while subscribed ends the wait.
		/// </summary>
		private void EngineContext_OnSetDevice(string deviceId, bool success, int errCode)
		{
			_setDeviceSuccess = success;
		}

		/// <summary>
		/// Takes the Id of the first entry whose Id is non-empty; if none qualifies, _curDeviceId
		/// stays null and GetSpeakerDevice or GetMicDevice keeps waiting.
		/// </summary>
		private void EngineContext_OnGetDevice(RainKwaiDeviceInfo[] deviceInfos)
		{
			if (deviceInfos != null && deviceInfos.Length > 0)
			{
				for (int i = 0; i < deviceInfos.Length; i++)
				{
					if (!string.IsNullOrEmpty(deviceInfos[i].Id))
					{
						_curDeviceId = deviceInfos[i].Id;
						break;
					}
				}
			}
		}

		/// <summary>
		/// With an engine context, waits up to 3 seconds for the OnSetDevice result; a rejected
		/// request or a timeout leaves _setDeviceSuccess null and the method returns false. Without
		/// one it uses kSetPlaybackDevice, which reports no later outcome, and treats status 0 as
		/// success.
		/// </summary>
		public override bool SetSpeakerDevice(string speakerId)
		{
			bool ret = false;
			if (_engine != null && _engine.EngineContext != null)
			{
				_engine.EngineContext.OnSetDevice += new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
				_setDeviceSuccess = null;
				try
				{
					if (kSetPlaybackDeviceWithResult(speakerId) == 0)
					{
						int loopTime = 3000;
						while (_setDeviceSuccess == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					_engine.EngineContext.OnSetDevice -= new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
				}
				if (_setDeviceSuccess != null)
				{
					ret = _setDeviceSuccess.Value;
				}
			}
			else
			{
				ret = (kSetPlaybackDevice(speakerId) == 0);
			}
			return ret;
		}

		public override string GetSpeakerDevice()
		{
			string ret = null;
			if (_engine != null && _engine.EngineContext != null)
			{
				// Listens on OnGetDevices with EngineContext_OnGetDevice, which keeps a single id,
				// instead of the list handler.
				_engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
				_curDeviceId = null;
				try
				{
					if (kGetPlaybackDevice() == 0)
					{
						int loopTime = 3000;
						while (_curDeviceId == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					_engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
				}
				// An empty or missing id, a timeout or no engine context all yield null.
				if (!string.IsNullOrEmpty(_curDeviceId))
				{
					ret = _curDeviceId;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns true without starting the wrapped test again while a speaker test is already
		/// running. The flags here and on the engine are set only when an engine is present and the
		/// start returned 0.
		/// </summary>
		public override bool StartSpeakerDeviceTest(string testAudioFilePath)
		{
			if (!_TestingSpeakerDevice)
			{
				int ret = StartPlaybackDeviceTest(testAudioFilePath);
				if (_engine != null && ret == 0)
				{
					_engine._TestingSpeaker = true;
					_TestingSpeakerDevice = true;
				}
				return (ret == 0);
			}
			return true;
		}

		/// <summary>
		/// Always forwards the stop, even when no test is running; the flags are cleared only on
		/// status 0 with an engine present.
		/// </summary>
		public override bool StopSpeakerDeviceTest()
		{
			int ret = StopPlaybackDeviceTest();
			if (_engine != null && ret == 0)
			{
				_engine._TestingSpeaker = false;
				_TestingSpeakerDevice = false;
			}
			return (ret == 0);
		}

		/// <summary>
		/// Clamps to 0..100 before forwarding, e.g. -5 becomes 0 and 150 becomes 100.
		/// </summary>
		public override bool SetSpeakerDeviceVolume(int volume)
		{
			if (volume < 0)
			{
				volume = 0;
			}
			else if (volume > 100)
			{
				volume = 100;
			}
			return (kAdjustSpeakerVolume(volume) == 0);
		}

		/// <summary>
		/// The status is discarded; a failed read reports volume 0.
		/// </summary>
		public override int GetSpeakerDeviceVolume()
		{
			int volume = 0;
			this.kGetSpeakerVolume(out volume);
			return volume;
		}

		/// <summary>
		/// Same flow as SetSpeakerDevice, using the recording-device calls.
		/// </summary>
		public override bool SetMicDevice(string micId)
		{
			bool ret = false;
			if (_engine != null && _engine.EngineContext != null)
			{
				_engine.EngineContext.OnSetDevice += new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
				_setDeviceSuccess = null;
				try
				{
					if (kSetRecordingDeviceWithResult(micId) == 0)
					{
						int loopTime = 3000;
						while (_setDeviceSuccess == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					_engine.EngineContext.OnSetDevice -= new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
				}
				if (_setDeviceSuccess != null)
				{
					ret = _setDeviceSuccess.Value;
				}
			}
			else
			{
				ret = (kSetRecordingDevice(micId) == 0);
			}
			return ret;
		}

		/// <summary>
		/// Same flow as GetSpeakerDevice, started with kGetRecordingDevice.
		/// </summary>
		public override string GetMicDevice()
		{
			string ret = null;
			if (_engine != null && _engine.EngineContext != null)
			{
				_engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
				_curDeviceId = null;
				try
				{
					if (kGetRecordingDevice() == 0)
					{
						int loopTime = 3000;
						while (_curDeviceId == null && loopTime > 0)
						{
							loopTime -= 100;
							System.Threading.Thread.Sleep(100);
						}
					}
				}
				finally
				{
					_engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
				}
				if (!string.IsNullOrEmpty(_curDeviceId))
				{
					ret = _curDeviceId;
				}
			}
			return ret;


		}

		/// <summary>
		/// Because the loopback test plays as well as records, both the engine's mic and speaker
		/// testing flags are set. Returns true without restarting while a mic test is running.
		/// </summary>
		public override bool StartMicDeviceTest(int interval)
		{
			if (!_TestingMicDevice)
			{
				int ret = StartAudioDeviceLoopbackTest(interval);
				if (_engine != null && ret == 0)
				{
					_engine._TestingMic = true;
					_engine._TestingSpeaker = true;
					_TestingMicDevice = true;
				}
				return (ret == 0);
			}
			return true;
		}

		/// <summary>
		/// Clears both engine flags set by StartMicDeviceTest, only on status 0.
		/// </summary>
		public override bool StopMicDeviceTest()
		{
			int ret = StopAudioDeviceLoopbackTest();
			if (_engine != null && ret == 0)
			{
				_engine._TestingMic = false;
				_engine._TestingSpeaker = false;
				_TestingMicDevice = false;
			}
			return (ret == 0);
		}

		/// <summary>
		/// Clamps to 0..100 like SetSpeakerDeviceVolume.
		/// </summary>
		public override bool SetMicDeviceVolume(int volume)
		{
			if (volume < 0)
			{
				volume = 0;
			}
			else if (volume > 100)
			{
				volume = 100;
			}

			return (kAdjustMicrophoneVolume(volume) == 0);
		}

		/// <summary>
		/// Reports 0 when the read fails.
		/// </summary>
		public override int GetMicDeviceVolume()
		{
			int volume = 0;
			this.kGetMicrophoneVolume(out volume);
			return volume;
		}

		#endregion

		private RainKwaiRtcEngine _engine;
		/// <summary>
		/// _deviceInfos, _setDeviceSuccess and _curDeviceId are result slots filled by event
		/// handlers and polled by the waiting methods; each query resets its slot to null before
		/// starting, and null means no answer yet.
		/// </summary>
		private List<DeviceInfo> _deviceInfos;
		private bool? _setDeviceSuccess;
		private string _curDeviceId;
	}
}
