/*
 * Derives from UILocalize and adds nothing, so it behaves as its base.
 */
using UnityEngine;

public class UILocalizeExpansion : UILocalize
{
}
