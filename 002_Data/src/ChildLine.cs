/*
 * Draws a horizontal line sprite between start.x and endX, at start.y plus verticalOffset.
 */
using UnityEngine;

public class ChildLine : MonoBehaviour
{
    [SerializeField] private int lineWidth;
    [SerializeField] private int verticalOffset;
    [SerializeField] private UISprite sprite;

    public void Layout(Vector2 start, float endX)
    {
        var halfLineWidth = lineWidth / 2;
        if (endX <= start.x)
        {
            transform.localPosition = new Vector2(endX - halfLineWidth, start.y + verticalOffset);
            sprite.width = Mathf.RoundToInt(start.x - endX + lineWidth);
        }
        else
        {
            // For lines running right, the sprite is mirrored so it grows leftwards from endX. For
            // example, lineWidth 4, start.x 40 and endX 100 give position 102 and width 64.
            transform.localScale = new Vector3(-1, 1, 1);

            transform.localPosition = new Vector2(endX + lineWidth - halfLineWidth, start.y + verticalOffset);
            sprite.width = Mathf.RoundToInt(endX - start.x + lineWidth);
        }
    }
}
