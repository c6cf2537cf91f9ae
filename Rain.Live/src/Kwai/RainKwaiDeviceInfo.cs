/*
 * Wraps a device description object loaded by reflection, reading its Id, Name, Type and State by
 * property name from the wrapped instance. The audio device manager's event handlers receive
 * arrays of these and copy Id and Name out of them. Dispose releases the wrapped object only when
 * this wrapper owns it, after which every property throws ObjectDisposedException.
 */
using System;
using System.Reflection;

namespace Rain.Live.Kwai
{
	public class RainKwaiDeviceInfo : IDisposable
	{		
		#region 声明
		
		private const string CLASSNAME	= "Rain.Kwai.DeviceInfo";
		private object _instance;
		static internal Type ReflectedType
		{
			get
			{
				return RainLiveUtils.GetReflectedType(CLASSNAME);
			}
		}
		internal Type CurReflectedType
		{
			get;
		}
		/// <summary>
		/// Swallows any exception from the wrapped Dispose; a second call does nothing.
		/// </summary>
		public void Dispose()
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
		/// Gives other code in the assembly the wrapped object; null after Dispose.
		/// </summary>
		internal object Instance
		{
			get
			{
				return _instance;
			}
		}

		private bool _needRelease = true;
		private RainKwaiDeviceInfo()
		{
			if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
			{
				throw new NotSupportedException("Kwai is not supported.");
			}
			_instance = null;
			CurReflectedType = ReflectedType;
			_needRelease = true;
		}

		/// <summary>
		/// needRelease false means the wrapped object is owned elsewhere and Dispose only drops the
		/// reference.
		/// </summary>
		internal RainKwaiDeviceInfo(object instance,bool needRelease)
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
			CurReflectedType = ReflectedType;
			_needRelease = needRelease;
		}

		#endregion

		#region 属性

		//动态库中，设备ID.
		public string Id
		{
			get
			{
				if (_instance == null)
				{
					throw new ObjectDisposedException("RainKwaiDeviceInfo", "Object is disposed.");
				}
				return (string)CurReflectedType.InvokeMember("Id",
					BindingFlags.GetProperty, null, _instance, null);
			}
		}

		//动态库中，设备名
		public string Name
		{
			get
			{
				if (_instance == null)
				{
					throw new ObjectDisposedException("RainKwaiDeviceInfo", "Object is disposed.");
				}
				return (string)CurReflectedType.InvokeMember("Name",
					BindingFlags.GetProperty, null, _instance, null);
			}
		}

		//动态库中，设备类型
		public MediaDeviceType Type
		{
			get
			{
				if (_instance == null)
				{
					throw new ObjectDisposedException("RainKwaiDeviceInfo", "Object is disposed.");
				}
				// The wrapped value is read as an int and cast to MediaDeviceType without a range
				// check, so an unknown number becomes an undefined enum value rather than an
				// error.
				int ret = (int)CurReflectedType.InvokeMember("Type",
					BindingFlags.GetProperty, null, _instance, null);
				return (MediaDeviceType)ret;
			}

		}

		//动态库中，设备状态.
		public MediaDeviceState State
		{
			get
			{
				if (_instance == null)
				{
					throw new ObjectDisposedException("RainKwaiDeviceInfo", "Object is disposed.");
				}
				// Same int-to-enum cast as Type, with no check against MediaDeviceState's defined
				// values.
				int ret = (int)CurReflectedType.InvokeMember("State",
					BindingFlags.GetProperty, null, _instance, null);
				return (MediaDeviceState)ret;
			}
		}

		#endregion

	}
}
