/*
 * Abstract contract for an engine's audio device manager. It lists, selects by id string, tests
 * and sets the volume of microphones and speakers. The SDK object and its reflected type are kept
 * here for the subclass that fills them in. Nothing in this class reads or sets the two testing
 * flags; they are left to subclasses.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live
{
    /// <summary>
    /// Microphones and speakers of an engine.
    /// </summary>
    public abstract class RainAudioDeviceManager : IDisposable
    {
        protected object _instance;
        /// <summary>
        /// The setter is internal, so a backend in this assembly assigns it together with
        /// _instance.
        /// </summary>
        internal Type CurReflectedType { get; set; }
        protected bool _TestingMicDevice;
        protected bool _TestingSpeakerDevice;

        public abstract void Dispose();
        public abstract List<DeviceInfo> GetSpeakerDevices();
        public abstract List<DeviceInfo> GetMicDevices();
        public abstract bool SetSpeakerDevice(string speakerId);
        public abstract string GetSpeakerDevice();
        public abstract bool StartSpeakerDeviceTest(string testAudioFilePath);
        public abstract bool StopSpeakerDeviceTest();
        public abstract bool SetSpeakerDeviceVolume(int volume);
        public abstract int GetSpeakerDeviceVolume();
        public abstract bool SetMicDevice(string micId);
        public abstract string GetMicDevice();
        public abstract bool StartMicDeviceTest(int interval);
        public abstract bool StopMicDeviceTest();
        public abstract bool SetMicDeviceVolume(int volume);
        public abstract int GetMicDeviceVolume();
    }
}
