using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs of the children: a baby, retiring and inheriting, the nursery, school and university, and the gene reference,
/// each from its entry.
/// </summary>
public class ChildrenTests : SceneTest
{
	static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	[Fact]
	public void GeneReferenceShowsEachTabsTraits()
	{
		// The settings' gene button moves on to the DNAReference scene, which opens on the face tab.
		ReadyIngame();
		Find<IngameMenuWidget>().OnSettingButtonClicked();
		RunUntil(() => Find<SettingView>() != null, "the settings are shown");
		Find<SettingView>().OnDnaButtonClicked();
		RunUntil(() => SceneController.Current is DNAReferenceController && SceneController.Current.Loaded, "the DNAReference scene is loaded", 30);
		System.Func<Model.MstAvatarTrait.Categories[]> shown = () => Object.FindObjectsOfType<DNATrait>().Select(t => t.MstData.Category).Distinct().ToArray();
		Assert.Equal(new[] { Model.MstAvatarTrait.Categories.Face }, shown());

		// The mouth tab, then the eye tab, each shows its own category's traits.
		var reference = Find<DNAReference>();
		foreach (var tab in new[] { Model.MstAvatarTrait.Categories.Mouth, Model.MstAvatarTrait.Categories.Eye })
		{
			var field = typeof(DNACommon).GetField(tab.ToString().ToLower() + "Button", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			((DNATabButton)field.GetValue(reference)).OnSelect();
			Engine.Frame();
			Assert.Equal(new[] { tab }, shown());
		}
		Assert.Empty(Exceptions);
	}
}
