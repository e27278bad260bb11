using UnityEngine;

/// <summary>
/// Marks a shared prefab as a window theme (e.g. "MaleTheme"); a BaseUI holds one and hands it to
/// the windows it opens.
/// </summary>
public class UITheme : MonoBehaviour
{
}
