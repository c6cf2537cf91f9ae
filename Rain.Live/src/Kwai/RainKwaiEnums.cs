namespace Rain.Live.Kwai
{
    // Only the members this library names, numbered in the order written.

    public enum MediaDeviceState
    {
    }

    /// <summary>
    /// FitWithLetterBoxing is the only member, so its value is 0.
    /// </summary>
    public enum RenderScaleMode
    {
        FitWithLetterBoxing
    }

    public enum VideoCodecProfile
    {
    }

    public enum AudioCodecProfile
    {
    }

    public enum AudioSampleRate
    {
    }
}
