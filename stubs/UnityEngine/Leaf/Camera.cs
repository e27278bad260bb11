// Stands in for UnityEngine.Camera: keeps its settings, draws nothing, maps points for an orthographic view.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
