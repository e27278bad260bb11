/*
 * Filter that applies its copied material unchanged, with no extra parameters.
 */
using UnityEngine;

public class SimpleFilter : FilterBase {

}
