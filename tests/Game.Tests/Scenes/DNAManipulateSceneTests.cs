using System.Linq;
using UnityEngine;
using Xunit;

public class DNAManipulateSceneTests : SceneTest
{
	[Fact]
	public void ABabysEditedFaceIsSavedAndCharged()
	{
		ReadyIngame();
		// The user taps the house, closes the tips of its first visit, and picks the baby, Flora, from its list.
		SingletonBehaviour<FacilityManager>.Instance.MyHouse.OnTap(true);
		AvatarListItem flora = null;
		RunUntil(() =>
		{
			CloseTips();
			flora = Object.FindObjectsOfType<AvatarListItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Flora"));
			return flora != null;
		}, "the house lists Flora");
		flora.AvatarListItemsTap();
		// Her view's future button opens a popup that moves on to the DNAManipulate scene.
		((AvatarOperationMyHouseWidget)Object.FindObjectOfType(typeof(AvatarOperationMyHouseWidget))).OnFutureButtonClick();
		((DNAManipulateConfirm)Object.FindObjectOfType(typeof(DNAManipulateConfirm))).OnManipulate();
		RunUntil(() => SceneController.Current is DNAManipulateController && SceneController.Current.Loaded, "the DNAManipulate scene is loaded", 30);

		// She has face 1; the user picks face 2, decides, and pays.
		var face = Object.FindObjectsOfType<DNATrait>().Single(t => t.MstData.Id == 2);
		face.OnClicked();
		((DNAManipulate)SingletonBehaviour<DNACommon>.Instance).OnDecidedButton();
		var crystal = Game.User.Crystal;
		((DNAManipulateConfirmWindow)Object.FindObjectOfType(typeof(DNAManipulateConfirmWindow))).OnOKButtonClicked();

		// The save sends her traits with face 2 first; once it is answered, the crystal is charged.
		RunUntil(() => Game.User.Crystal < crystal, "the edit is saved and charged");
		var saved = Requests.Last(r => r.StartsWith("Patch /api/avatars/501/traits/manipulate"));
		Assert.StartsWith("trait[]=2&", saved.Split('?')[1]);
		// One part edited: one edit's price.
		Assert.Equal(crystal - CrystalCalculator.ManipulateTrait, Game.User.Crystal);
		Assert.Empty(Exceptions);
	}
}
