// Stand-in for UniRx.Diagnostics and UniRx.Async.Triggers: the game imports them but calls nothing in them.
namespace UniRx.Diagnostics
{
	internal static class NamespaceMarker
	{
	}
}

namespace UniRx.Async.Triggers
{
	internal static class NamespaceMarker
	{
	}
}
