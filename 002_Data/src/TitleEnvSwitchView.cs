/*
 * Plain UI class with no members of its own; all behavior comes from BaseUI.
 */
using UnityEngine;

public class TitleEnvSwitchView : BaseUI {

}
