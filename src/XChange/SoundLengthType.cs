namespace XChange
{
    /// <summary>
    /// Sound groups: background music or effects.
    /// </summary>
    public enum SoundLengthType
    {
        Music,
        Sound,
    }
}
