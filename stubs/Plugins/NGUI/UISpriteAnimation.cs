// Stand-in for NGUI's UISpriteAnimation: plays the frames of a sprite; nothing is drawn here, so it has no frames to play.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
}
