/*
 * Adds nothing to IconEffect; it only gives the effect its own component type.
 */
using UnityEngine;

public class FallIcon : IconEffect {
}
