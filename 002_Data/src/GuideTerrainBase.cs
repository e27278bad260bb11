/*
 * Empty abstract MonoBehaviour base with no members of its own; PathWithDirection derives from it.
 */
using UnityEngine;

public abstract class GuideTerrainBase : MonoBehaviour
{
}
