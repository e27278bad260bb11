/*
 * Shows one skill row in the retire window: the skill's name plus a before star display and an
 * after star display, each built from the shared SkillStars prefab.
 */
using UnityEngine;

/// <summary>
/// 退職-スキルアイテム
/// </summary>
public class RetireSkillItem : MonoBehaviour
{
	#region Inspector Defines

	[SerializeField] UILabel label;
	[SerializeField] GameObject beforeSkillPos;
	[SerializeField] GameObject afterSkillPos;

	#endregion

	/// <summary>
	/// 設定受取
	/// </summary>
	/// <param name="type">スキルタイプ</param>
	/// <param name="beforeLevel">退職前レベル</param>
	/// <param name="afterLevel">退職後レベル</param>
	public void ReceiveSettings(Skill.Type type, int beforeLevel, int afterLevel)
	{
		label.text = type.SkillText();
		// Every call creates new star objects under each position, with the same false option for
		// before and after.
		var beforeStars = GenerateStars(beforeSkillPos);
		beforeStars.ReceiveSettings(beforeLevel, false);
		var afterStars = GenerateStars(afterSkillPos);
		afterStars.ReceiveSettings(afterLevel, false);
	}

	/// <summary>
	/// スキルの星を生成
	/// </summary>
	/// <param name="skillPos">スキルの表示場所</param>
	/// <returns>SkillStarsオブジェクト</returns>
	private SkillStars GenerateStars(GameObject skillPos)
	{
		var obj = Util.InstantiateTo<SkillStars>(skillPos, SharedPrefab.Find("SkillStars"));
		return obj;
	}
}
