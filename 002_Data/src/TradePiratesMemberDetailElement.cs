/*
 * Shows a pirate member's name and four stats on serialized labels; Initialize copies each value
 * as text, so a null member or unassigned label throws.
 */
using UnityEngine;

// メンバー情報
public class TradePiratesMemberDetailElement : MonoBehaviour
{
    [SerializeField]
    private UILabel nameLabel = null;
    [SerializeField]
    private UILabel vitalityLabel = null;
    [SerializeField]
    private UILabel intelligenceLabel = null;
    [SerializeField]
    private UILabel charmLabel = null;
    [SerializeField]
    private UILabel personalityLabel = null;

    // 初期化処理
    public void Initialize(Model.MstPirateMember member)
    {
        this.nameLabel.text = member.Name;
        this.vitalityLabel.text = member.Vitality.ToString();
        this.intelligenceLabel.text = member.Intelligence.ToString();
        this.charmLabel.text = member.Charm.ToString();
        this.personalityLabel.text = member.Personality.ToString();
    }
}
