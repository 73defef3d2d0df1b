namespace ConverterProject
{
    /// <summary>
    /// The device that a device tile in MainWindow converts for. ConvertProcess maps each value
    /// to its AppleVideoFormat.
    /// </summary>
    public enum AppleDevice
    {
        iPad,
        iPhone4,
        iPhone3,
        AppleTv,
        iPodC,
        iPodT,
        iPodT1,
        iPod5
    }
}
