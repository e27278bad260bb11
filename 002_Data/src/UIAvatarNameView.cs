/*
 * Shows an avatar's gender icon, name and age text. Initialize stores the model and fills the
 * labels once, so later changes to the model only appear after Initialize is called again.
 */
using UnityEngine;

public class UIAvatarNameView : MonoBehaviour
{
    [SerializeField]
    private UIAvatarGenderIcon genderIcon;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel ageLabel;

    [SerializeField]
    private bool selfAgeTextLabel;

    private AvatarModel model;
    public AvatarModel Model
    {
        get { return model; }
    }

    public void Initialize( AvatarModel model )
    {
        this.model = model;

        UpdateView();
    }

    private void UpdateView()
    {
        genderIcon.Gender = model.gender;

        nameLabel.text = model.name;

        // The serialized flag is inverted before it is passed to AgeText.
        ageLabel.text = AvatarDecorator.AgeText(model, !selfAgeTextLabel);
    }

	public void SetActive( bool active )
	{
		genderIcon.gameObject.SetActive(active);
		nameLabel.gameObject.SetActive(active);
		ageLabel.gameObject.SetActive(active);
	}
}
