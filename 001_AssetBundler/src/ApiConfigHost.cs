/// <summary>
/// The API server settings of one region; ApiConfig picks one by the app language.
/// </summary>
interface ApiConfigHost {
    string BaseUrl { get; }
    string SharedSecret { get; }
}
