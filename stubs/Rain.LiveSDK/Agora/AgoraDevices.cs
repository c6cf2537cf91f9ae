// Stand-in for the vendor SDK wrapper: Agora's device lists (Rain.Agora.AgoraAudioDevices, AgoraVideoDevices)
// and their entries (Rain.Agora.AgoraDeviceInfo), over the virtual devices.
using System;
using System.Runtime.CompilerServices;
using Rain.LiveSDK;

namespace Rain.Agora
{
    public class AgoraDeviceInfo : IDisposable
    {
        internal AgoraDeviceInfo(VirtualDevice device)
        {
            Id = device.Id;
            Name = device.Name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }

        public void Dispose() { }
    }

    public class AgoraAudioDevices : IDisposable
    {
        private readonly VirtualDevice[] _devices;

        internal AgoraAudioDevices(VirtualDevice[] devices)
        {
            _devices = devices;
        }

        public int Count { get { return _devices.Length; } }

        [IndexerName("item")]
        public AgoraDeviceInfo this[int index] { get { return new AgoraDeviceInfo(_devices[index]); } }

        public void Dispose() { }
    }

    public class AgoraVideoDevices : IDisposable
    {
        private readonly VirtualDevice[] _devices;

        internal AgoraVideoDevices(VirtualDevice[] devices)
        {
            _devices = devices;
        }

        public int Count { get { return _devices.Length; } }

        [IndexerName("item")]
        public AgoraDeviceInfo this[int index] { get { return new AgoraDeviceInfo(_devices[index]); } }

        public void Dispose() { }
    }
}
