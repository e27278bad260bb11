/// <summary>
/// The socket server of one region; SocketConfig picks one by the app language.
/// </summary>
interface SocketConfigHost {
    string Host { get; }
}
