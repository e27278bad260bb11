/*
 * Holds one sort choice: the order, the target, and the skill or ability subtype used when the
 * target is Skill or Ability. None in either enum means no choice has been made yet.
 */
using UnityEngine;

public class SortConfig
{
    public enum OrderType
    {
        None,
        Ascend,
        Descend,
    }

    public enum SortTarget
    {
        None,
        Skill,
        Ability,
        DressCode,
    }

    public OrderType orderType;
    public SortTarget sortTarget;
    public Skill.Type skillType;
    public AvatarModel.Ability.Type abilityType;
}

//歯車ボタンで呼ばれるアバターリストの並び替え用ウィンドウ
//  委任画面　　　　　で起動
//  アバター一覧ボタン画で起動
