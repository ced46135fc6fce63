namespace CareWorker.Utils
{
    /// <summary>
    /// Picture file formats; the name is the file extension.
    /// </summary>
    public enum FileFormat_Enum
    {
        JPEG
    }
}
