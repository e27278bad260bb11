/*
 * Shows a work efficiency value on a slider whose fill covers the fractional part. When the value
 * is above 1, a background sprite is chosen by the whole part. The component also forwards an
 * avatar icon and can show or hide a thumb.
 */
using UnityEngine;

public class AvatarWorkEfficiencySlider : MonoBehaviour
{
    [SerializeField]
    private UISlider        slider;
    [SerializeField]
    private GameObject      thumb;
    [SerializeField]
    private SpriteRenderer  sliderBackgoundSprite;
    [SerializeField]
    private Sprite[]        sliderSprites;
    [SerializeField]
    private NGUIAvatarIcon  nguiAvatarIcon;

    #region public methods
    public void SetNGUIAvatar(NGUIAvatarBase ngui)
    {
        nguiAvatarIcon.SetNGUIAvatar(ngui);
    }

    public void SetWorkEfficiency(float workEfficiency)
    {
        // Falls back to a UISlider on the same object when none is assigned.
        if (slider == null)
        {
            slider = gameObject.GetComponent<UISlider>();
        }

        // Above 1, the slider shows only the remainder: 2.3 fills to 0.3 and uses background index
        // 1. Exactly 1.0 takes the else branch and fills the slider completely.
        if (workEfficiency > 1.0f)
        {
            slider.value = workEfficiency % 1.0f;
            ShowSliderBackgroundSprite(workEfficiency);
        }
        else
        {
            slider.value = workEfficiency;
            HideSliderBackgroundSprite();
        }
    }

    public void SetThumb(bool valid)
    {
        thumb.SetActive(valid);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        // Hiding also turns the thumb off.
        SetThumb(false);
    }
    #endregion

    #region private methods
    private void ShowSliderBackgroundSprite(float value)
    {
        // The whole part picks the sprite one below it: 1.x uses sliderSprites[0] and 2.x uses
        // sliderSprites[1]. A whole part at or above the array length hides the background
        // instead.
        int backgroundSpriteIndex = Mathf.FloorToInt(value);
        if (backgroundSpriteIndex < sliderSprites.Length && backgroundSpriteIndex > 0)
        {
            sliderBackgoundSprite.gameObject.SetActive(true);
            sliderBackgoundSprite.sprite = sliderSprites[backgroundSpriteIndex - 1];
        }
        else
        {
            sliderBackgoundSprite.gameObject.SetActive(false);
        }
    }

    private void HideSliderBackgroundSprite()
    {
        sliderBackgoundSprite.gameObject.SetActive(false);
    }
    #endregion
}
