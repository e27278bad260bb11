/*
 * Serves two fixed colors from static getters; each Color is built once from RGB floats, with
 * alpha 1.
 */
using UnityEngine;

public class DefaultColor
{
    private static readonly Color ocherColor = new Color(0.545f,0.49f,0.309f);
    private static readonly Color warningRedColor = new Color(0.764f,0f,0f);

    public static Color ocher
    {
        get{
            return ocherColor;
        }
    }
    public static Color warningRed
    {
        get{
            return warningRedColor;
        }
    }

}
