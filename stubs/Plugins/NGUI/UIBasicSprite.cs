// Stand-in for NGUI's UIBasicSprite: the common base of the sprite and texture widgets.
public abstract class UIBasicSprite : UIWidget
{
}
