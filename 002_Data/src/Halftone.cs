/*
 * Forwards clicks to OnClicked only while this component is enabled; IsEnabled switches it and its
 * button sound together.
 */
using System;
using UnityEngine;

public class Halftone : BaseUI
{
    public Action OnClicked;
    public UIButtonSe buttonSe;

    public void OnClick()
    {
        if (!enabled) {
            return;
        }
        if (OnClicked != null) {
            OnClicked();
        }
    }

    public bool IsEnabled
    {
        get { return enabled; }
        set {
            enabled = value;
            buttonSe.enabled = value;
        }
    }
}
