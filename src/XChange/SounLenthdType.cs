namespace XChange
{
    /// <summary>
    /// Sound groups: background music or effects.
    /// </summary>
    public enum SounLenthdType
    {
        Music,
        Sound,
    }
}
