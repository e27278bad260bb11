namespace ZaldeTia
{
    /// <summary>
    /// HTTP status codes the client tells apart, with their numbers. ConnectionTimeout stands for a
    /// request that got no response at all; 0 for no status.
    /// </summary>
    public enum HTTPStatusCodes
    {
        NotModified = 304,
        Unauthorized = 401,
        NotAcceptable = 406,
        Conflict = 409,
        ImATeapot = 418,
        AuthenticationTimeout = 419,
        Locked = 423,
        UpgradeRequired = 426,
        MaintenanceCode = 503,
        ConnectionTimeout = 599,
    }
}
