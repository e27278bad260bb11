/*
 * Represents one tappable avatar entry in an appointment list, showing a generated NGUI avatar, an
 * optional isOb icon, a selection cursor and an appointment marker; taps are reported to the list
 * through onTap.
 */
using System;
using UnityEngine;

public class BusinessAppointmentListItem : MonoBehaviour
{
  [SerializeField]
  private UISprite selectCursor;
  [SerializeField]
  private SpriteRenderer obIcon;
  [SerializeField]
  private GameObject appointmentObj;
  [SerializeField]
  private NGUIAvatarIcon nguiAvatarIcon;
  [SerializeField]
  private GameObject nguiAvatarPos;

  private bool isOb;
  public bool IsOb { get { return isOb; } }

  private int reasonablePersent;
  public int ReasonablePersent { get { return reasonablePersent; } set{ reasonablePersent = value; } }

  public AvatarModel Avatar { get; set; }

  public Action<BusinessAppointmentListItem> onTap;

  public void Initialize(AvatarModel avatar, AnimationRequest animRequest, bool isOb = false)
  {
    Avatar = avatar;

    // Old children are deleted first, so re-initializing a reused item does not leave a previous
    // avatar behind.
    Util.DeleteAllChildren( nguiAvatarPos.transform);
    var control = AvatarManager.Avatars.GenerateNGUIControl( avatar, nguiAvatarPos);
    control.transform.localPosition = Vector3.zero;
    nguiAvatarIcon.SetNGUIAvatar( control);

    control.ChangeAnimation( animRequest);

    obIcon.gameObject.SetActive( isOb);

    this.isOb = isOb;
  }

  public void SetActiveCursor(bool isActive)
  {
    selectCursor.gameObject.SetActive( isActive);
  }

  public void SetActiveAppointmentObj(bool isActive)
  {
    appointmentObj.SetActive( isActive);
  }

  public void OnTap()
  {
    // The cursor is shown before the callback runs; this method never hides it, and a null onTap
    // just skips the notification.
    SetActiveCursor( true);
    if (onTap != null)
      onTap( this);
  }
}
