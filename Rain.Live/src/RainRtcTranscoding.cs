/*
 * Abstract holders for a CDN mix. RainRtcTranscoding carries the output video and audio settings
 * and a list of RainRtcTranscodingUser. Each user gives an id, a rectangle, a stacking order and
 * an audio-only flag. Each class keeps an SDK object and its reflected type for a backend
 * subclass, which implements the properties against them, and
 * RainRtcEngine.SetLiveTranscodingConfig receives the result.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live
{
    /// <summary>
    /// The layout and encoding of the stream mixed for the CDN.
    /// </summary>
    public abstract class RainRtcTranscoding : IDisposable
    {
        #region SDK object
        /// <summary>
        /// Assigned only by a backend subclass. Engines read it through Instance.
        /// </summary>
        internal object _instance;
        internal Type CurReflectedType { get; set; }
        internal object Instance { get { return _instance; } }
        #endregion

        public abstract void Dispose();
        public abstract int VideoWidth { get; set; }
        public abstract int VideoHeight { get; set; }
        public abstract int VideoBitrate { get; set; }
        public abstract int VideoFrameRate { get; set; }
        public abstract int VideoGop { get; set; }
        /// <summary>
        /// The colour is kept as a raw uint; any format conversion is left to the backend.
        /// </summary>
        public abstract uint BackgroundColor { get; set; }
        public abstract AudioSampleRateType AudioSampleRate { get; set; }
        public abstract int AudioBitrate { get; set; }
        public abstract AudioChannels AudioChannels { get; set; }
        /// <summary>
        /// Whether the list is copied or kept is the implementation's choice, so do not rely on
        /// later edits to the list showing up.
        /// </summary>
        public abstract void SetUsers(List<RainRtcTranscodingUser> users);
        public abstract List<RainRtcTranscodingUser> GetUsers();
        /// <summary>
        /// Typed as object, so each backend decides which image types it accepts.
        /// </summary>
        public abstract void SetBackgroundImage(object image);
        public abstract object GetBackgroundImage();
    }

    /// <summary>
    /// One user's place in the mixed stream.
    /// </summary>
    public abstract class RainRtcTranscodingUser : IDisposable
    {
        #region SDK object
        /// <summary>
        /// Same pattern as the transcoding holder: the backend subclass sets both members.
        /// </summary>
        internal object _instance;
        internal Type CurReflectedType { get; set; }
        internal object Instance { get { return _instance; } }
        #endregion

        public abstract void Dispose();
        public abstract string UserId { get; set; }
        public abstract RainRectangle Rectangle { get; set; }
        public abstract int ZOrder { get; set; }
        /// <summary>
        /// When true, only audio from this user is mixed, so Rectangle carries no picture.
        /// </summary>
        public abstract bool PureAudio { get; set; }

        /// <summary>
        /// Whether the user's main stream, not the sub (screen) stream, is mixed.
        /// </summary>
        public virtual bool IsMainStream { get; set; } = true;
    }
}
