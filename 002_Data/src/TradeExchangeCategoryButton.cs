/*
 * A category tab that shows its selected state through a child object and reports clicks to the
 * callback passed to Initialize, which must be set before the first click.
 */
using System;
using UnityEngine;

public class TradeExchangeCategoryButton : MonoBehaviour
{
    Action<TradeExchangeCategoryButton> onSelect;

    [SerializeField]
    UnityEngine.GameObject selection;

    [SerializeField]
    TradeExchangeView.ProductCategory category;

    /// <summary>
    /// ボタンのカテゴリ
    /// </summary>
    public TradeExchangeView.ProductCategory Category
    {
        get
        {
            return category;
        }
    }

    /// <summary>
    /// カテゴリ選択状態かどうか
    /// </summary>
    public bool Selection
    {
        get
        {
            // The selected state is the active flag of the selection object itself, not a separate
            // field.
            return selection.activeSelf;
        }
        set
        {
            selection.SetActive(value);
        }
    }

    public void Initialize(Action<TradeExchangeCategoryButton> onSelect)
    {
        this.onSelect = onSelect;
    }

    #region Event Listner

    public void OnSelectButton()
    {
        //　選択状態にする
        selection.SetActive(true);
        // This method only turns this button on; it never clears other buttons' selection.
        onSelect(this);
    }
    #endregion

}
