// Stands in for Unity namespaces that the game imports but takes no names from, so that its `using` lines resolve.
namespace UnityEngine.Assertions { static class NamespaceMarker { } }
namespace UnityEngine.Events { static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { static class NamespaceMarker { } }
namespace UnityEngine.Networking { static class NamespaceMarker { } }
namespace UnityEngine.WSA { static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.Impl { static class NamespaceMarker { } }
