namespace ZaldeTia
{
    /// <summary>
    /// Request methods; HTTPRequest casts them to BestHTTP's, so the order follows BestHTTP.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
    }
}
