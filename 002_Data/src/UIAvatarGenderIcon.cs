/*
 * Shows the male or female icon that matches Gender; the setter updates both icons, so at most one
 * is active and any other gender value hides both.
 */
using UnityEngine;

public class UIAvatarGenderIcon : MonoBehaviour 
{
    [SerializeField]
    private GameObject maleIcon;

    [SerializeField]
    private GameObject femaleIcon;

    private AvatarModel.Gender gender;
    public AvatarModel.Gender Gender 
    {
        get { return gender; }
        set 
        {
            gender = value;
            this.maleIcon.SetActive( this.gender == AvatarModel.Gender.Male );
            this.femaleIcon.SetActive( this.gender == AvatarModel.Gender.Female );
        }
    }
}
