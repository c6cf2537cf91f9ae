// Stand-in for the vendor SDK wrapper: the cloud side shared by every engine of one process,
// one table of channels per vendor, so that engines in the same channel see each other.
using System.Collections.Generic;

namespace Rain.LiveSDK
{
    /// <summary>
    /// A user in a channel: told when the others arrive, leave, or change their audio or video.
    /// </summary>
    internal abstract class ChannelMember
    {
        internal string UserId { get; set; }
        internal bool AudioMuted { get; set; }
        internal bool VideoMuted { get; set; }

        internal abstract void PeerJoined(ChannelMember peer);
        internal abstract void PeerLeft(ChannelMember peer);
        internal abstract void PeerAudioChanged(ChannelMember peer);
        internal abstract void PeerVideoChanged(ChannelMember peer);
    }

    internal sealed class ChannelTable
    {
        internal static readonly ChannelTable Agora = new ChannelTable();
        internal static readonly ChannelTable Kwai = new ChannelTable();
        internal static readonly ChannelTable Tencent = new ChannelTable();

        private readonly Dictionary<string, List<ChannelMember>> _channels = new Dictionary<string, List<ChannelMember>>();

        /// <summary>
        /// Adds member to the channel: it sees those already there arrive, and they see it.
        /// False when its user id is in the channel already.
        /// </summary>
        internal bool Join(string channel, ChannelMember member)
        {
            ChannelMember[] others;
            lock (_channels)
            {
                List<ChannelMember> members;
                if (!_channels.TryGetValue(channel, out members))
                {
                    members = new List<ChannelMember>();
                    _channels[channel] = members;
                }
                if (members.Exists(m => m.UserId == member.UserId))
                {
                    return false;
                }
                others = members.ToArray();
                members.Add(member);
            }
            foreach (ChannelMember other in others)
            {
                other.PeerJoined(member);
                member.PeerJoined(other);
            }
            return true;
        }

        /// <summary>
        /// Removes member from the channel; the others see it leave. False when it was not there.
        /// </summary>
        internal bool Leave(string channel, ChannelMember member)
        {
            ChannelMember[] others;
            lock (_channels)
            {
                List<ChannelMember> members;
                if (!_channels.TryGetValue(channel, out members) || !members.Remove(member))
                {
                    return false;
                }
                if (members.Count == 0)
                {
                    _channels.Remove(channel);
                }
                others = members.ToArray();
            }
            foreach (ChannelMember other in others)
            {
                other.PeerLeft(member);
            }
            return true;
        }

        /// <summary>
        /// Tells the others in the channel that member's AudioMuted changed.
        /// </summary>
        internal void AudioChanged(string channel, ChannelMember member)
        {
            foreach (ChannelMember other in Others(channel, member))
            {
                other.PeerAudioChanged(member);
            }
        }

        /// <summary>
        /// Tells the others in the channel that member's VideoMuted changed.
        /// </summary>
        internal void VideoChanged(string channel, ChannelMember member)
        {
            foreach (ChannelMember other in Others(channel, member))
            {
                other.PeerVideoChanged(member);
            }
        }

        /// <summary>
        /// The members of the channel but member.
        /// </summary>
        internal ChannelMember[] Others(string channel, ChannelMember member)
        {
            lock (_channels)
            {
                List<ChannelMember> members;
                if (!_channels.TryGetValue(channel, out members))
                {
                    return new ChannelMember[0];
                }
                return members.FindAll(m => m != member).ToArray();
            }
        }
    }
}
