namespace ZaldeTia
{
    /// <summary>
    /// Content types of the HTTP traffic, as HTTPHelper maps them from extensions and headers.
    /// </summary>
    public enum MimeTypes
    {
        Undefined,
        Html,
        Json,
        MsgPack,
        Text,
    }
}
