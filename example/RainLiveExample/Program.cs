// Example: how a caller uses Rain.Live.dll through the neutral RainRtcEngine API.
// Usage: RainLiveExample <agora|kwai|tencent> <app id> <channel> <user id>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rain.Live;
using Rain.Live.Agora;
using Rain.Live.Kwai;
using Rain.Live.Tencent;

class Program
{
    static int Main(string[] args)
    {
        // All four arguments are required; with fewer, the program prints its usage and exits with
        // 1.
        if (args.Length < 4)
        {
            Console.WriteLine("usage: RainLiveExample <agora|kwai|tencent> <app id> <channel> <user id>");
            return 1;
        }
        string vendor = args[0], appId = args[1], channel = args[2], userId = args[3];

        RainRtcEngine engine;
        try
        {
            // The engine is built inside the try, so a vendor whose engine throws
            // NotSupportedException ends the program with exit code 2 instead of an unhandled
            // exception.
            switch (vendor)
            {
                case "agora": engine = new RainAgoraRtcEngine(); break;
                case "kwai":
                    var kwai = new RainKwaiRtcEngine();
                    // The Kwai engine gets these parameters before Initialize, which is called
                    // only after the switch.
                    kwai.SetParamsBeforeInit("RainLiveExample", "1.0", userId);
                    engine = kwai;
                    break;
                case "tencent": engine = new RainTencentRtcCloud(); break;
                // An unknown vendor name exits with 1, the same code as missing arguments.
                default: Console.WriteLine("unknown vendor: " + vendor); return 1;
            }
        }
        catch (NotSupportedException ex)
        {
            Console.WriteLine(ex.Message);
            return 2;
        }

        // The using block disposes the engine when the block ends, even if a call inside it
        // throws.
        using (engine)
        {
            // The result code of Initialize is printed but not checked, so the program lists
            // devices and joins whether or not it succeeded.
            Console.WriteLine("Initialize: " + engine.Initialize(appId));
            Print("Microphones", engine.AudioDeviceManager.GetMicDevices());
            Print("Speakers", engine.AudioDeviceManager.GetSpeakerDevices());
            Print("Cameras", engine.VideoDeviceManager.GetVideoDevices());

            // Handlers are added before JoinChannel so that any event raised during the join, or
            // during the wait that follows, has a subscriber.
            engine.OnJoinChannelSuccess += () => Console.WriteLine("event: joined the channel");
            engine.OnLeaveChannel += () => Console.WriteLine("event: left the channel");
            engine.OnUserJoined += user => Console.WriteLine("event: user {0} joined", user);
            engine.OnUserOffline += (user, reason) => Console.WriteLine("event: user {0} left ({1})", user, reason);
            engine.OnError += (code, msg) => Console.WriteLine("event: error {0} {1}", code, msg);
            engine.OnWarning += (code, msg) => Console.WriteLine("event: warning {0} {1}", code, msg);
            engine.OnMuteLocalAudio += muted => Console.WriteLine("event: local audio {0}", muted ? "muted" : "on");
            engine.OnMuteLocalVideo += muted => Console.WriteLine("event: local video {0}", muted ? "muted" : "on");
            // A speaker with a null UserId is printed as "me".
            engine.OnAudioVolumeIndication += (speakers, count, total) =>
                Console.WriteLine("event: volume {0}, speakers: {1}", total, string.Join(", ", speakers.Select(s => (s.UserId ?? "me") + "=" + s.Volume)));

            // No token is passed, and the last argument is null.
            Console.WriteLine("JoinChannel: " + engine.JoinChannel(null, channel, userId, null));
            // The program stays in the channel for five seconds so that events can arrive before
            // LeaveChannel.
            Thread.Sleep(5000);
            Console.WriteLine("LeaveChannel: " + engine.LeaveChannel());
        }
        return 0;
    }

    static void Print(string title, List<DeviceInfo> devices)
    {
        Console.WriteLine(title + ":");
        // A null device list prints only the title.
        foreach (DeviceInfo device in devices ?? new List<DeviceInfo>())
            Console.WriteLine("  {0} ({1})", device.Name, device.Id);
    }
}
