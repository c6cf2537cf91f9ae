// Stand-in for the vendor SDK wrapper: the machine's media devices, two virtual ones of each kind.
namespace Rain.LiveSDK
{
    internal sealed class VirtualDevice
    {
        internal VirtualDevice(string id, string name)
        {
            Id = id;
            Name = name;
        }

        internal string Id { get; private set; }
        internal string Name { get; private set; }
    }

    internal static class VirtualDevices
    {
        internal static readonly VirtualDevice[] Cameras =
        {
            new VirtualDevice("camera-1", "Virtual Camera 1"),
            new VirtualDevice("camera-2", "Virtual Camera 2")
        };

        internal static readonly VirtualDevice[] Microphones =
        {
            new VirtualDevice("microphone-1", "Virtual Microphone 1"),
            new VirtualDevice("microphone-2", "Virtual Microphone 2")
        };

        internal static readonly VirtualDevice[] Speakers =
        {
            new VirtualDevice("speaker-1", "Virtual Speaker 1"),
            new VirtualDevice("speaker-2", "Virtual Speaker 2")
        };

        /// <summary>
        /// The device of that id among devices, or null.
        /// </summary>
        internal static VirtualDevice Find(VirtualDevice[] devices, string id)
        {
            return System.Array.Find(devices, d => d.Id == id);
        }
    }
}
