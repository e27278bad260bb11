/*
 * Maps an NPC relationship value to its localized label, using keys under the BringFriendWindow
 * prefix.
 */
using UnityEngine;

public class BringFriendDecorator
{
	public BringFriendDecorator()
	{
	}

	/// <summary>
	/// Each of the nine relationship values has its own key. Any other value logs a warning and
	/// returns an empty string, so callers always get a string back.
	/// </summary>
	public static string GetRelationshipString(NpcAvatarModel.Relationship relation)
	{
		switch (relation)
		{
			case NpcAvatarModel.Relationship.dreamboat:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Dreamboat");
			}
			case NpcAvatarModel.Relationship.weirdo:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Weirdo");
			}
			case NpcAvatarModel.Relationship.attractive:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Attractive");
			}
			case NpcAvatarModel.Relationship.pleasing:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Pleasing");
			}
			case NpcAvatarModel.Relationship.unsavory:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Unsavory");
			}
			case NpcAvatarModel.Relationship.newComer:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.NewComer");
			}
			case NpcAvatarModel.Relationship.intelligent:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Intelligent");
			}
			case NpcAvatarModel.Relationship.vital:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Vital");
			}
			case NpcAvatarModel.Relationship.charming:
			{
				return Localization.Get("BringFriendWindow.ReturnRelationshipString.Charming");
			}
		}
		Debug.LogWarning("Err relation");
		return string.Empty;
	}
}
