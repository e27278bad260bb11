/*
 * Base for result rows that switches which serialized sub-objects are visible from a ResultType.
 * CommonInitialize records the type, shows either the text panel or the numeric diff panel, then
 * hides the money, durability and fuel tags and re-enables only the one matching the type.
 * Subclasses call it before filling their labels.
 */
using UnityEngine;


public abstract class TradeEventResultElementBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject textResult = null;
    [SerializeField]
    protected GameObject diffResult = null;
    [SerializeField]
    protected GameObject durabilityResult = null;
    [SerializeField]
    protected GameObject moneyResult = null;
    [SerializeField]
    protected GameObject fuelResult = null;
    [SerializeField]
    protected UILabel textLabel = null;
    [SerializeField]
    protected UILabel diffLabel = null;
    [SerializeField]
    protected UILabel currentLabel = null;

    /// <summary>
    /// Defaults to a text type, so isTextType is true until CommonInitialize sets the real type.
    /// </summary>
    protected ResultType resultType = ResultType.ContainerText;

    public enum ResultType
    {
        Money,          // 所持金
        Durability,     // 耐久値
        EventText,      // テキストイベント
        ContainerText,  // 容器ロストのあれ
        Fuel,           // 燃料
    }

    protected bool isTextType
    {
        get
        {
            // EventText and ContainerText use textLabel; Money, Durability and Fuel use the diff
            // and current labels.
            return (resultType == ResultType.EventText) || (resultType == ResultType.ContainerText);
        }
    }

    protected void CommonInitialize(ResultType type)
    {
        resultType = type;
        SwitchTextOrDifference();

        // リザルト情報の切り替え
        SwitchTag();
    }

    protected void SwitchTag()
    {
        // All three tags are hidden first so only one can stay active; text types end with none
        // active.
        moneyResult.SetActive(false);
        durabilityResult.SetActive(false);
        fuelResult.SetActive(false);

        switch (resultType) {
            case ResultType.Money:       moneyResult.SetActive(true); break;
            case ResultType.Durability:  durabilityResult.SetActive(true); break;
            case ResultType.Fuel:        fuelResult.SetActive(true); break;
        }
    }

    // テキスト表示かその他表示を切り替え
    protected void SwitchTextOrDifference()
    {
        textResult.SetActive(isTextType);
        diffResult.SetActive(!isTextType);
    }
}
