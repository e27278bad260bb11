/*
 * Cut-in window that plays the avatar's CityParty happy animation and closes itself once
 * closeSeconds have passed, counting from Start. Input is locked with the transparent lock type
 * while it is shown and unlocked when it disappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CityPartyCutinWindow : WindowUI
{
    [SerializeField]
    private UIAvatarView avatarView;
    [SerializeField]
    private float closeSeconds;

    public void Initialize(AvatarModel avatar)
    {
        this.avatarView.Load(avatar);
        this.avatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Happy("CityParty"));
    }

    void Start()
    {
        StartCoroutine(StartCloseTimer());
    }

    IEnumerator StartCloseTimer()
    {
        yield return new WaitForSeconds(closeSeconds);
        Close();
    }

    protected override void OnAppear()
    {
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
        base.OnAppear();
    }

    protected override void OnDisappear()
    {
        // This unlock pairs with the lock taken in OnAppear.
        SingletonBehaviour<UIManager>.Instance.Unlock();
        base.OnDisappear();
    }
}
