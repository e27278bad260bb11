// Stand-in for NGUI's UIScrollBar: the bar that shows and sets how far a scroll view is scrolled, as a value from 0 to 1.
public class UIScrollBar : UISlider
{
}
