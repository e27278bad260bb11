/*
 * A transition that adds nothing to what TransitionBase provides.
 */
using UnityEngine;

public class ScreenTransition : TransitionBase {

}
