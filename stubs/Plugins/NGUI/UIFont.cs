// Stand-in for NGUI's UIFont: a bitmap font that labels refer to; nothing is drawn with it.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
