/*
 * Shows one ingredient that a capacity extension needs, with a label of owned and needed amounts:
 * red when the item is short and green when there is enough. When the item is short, Initialize
 * spawns a crystal button. Its price is the item's crystal cost times the shortfall. Confirming
 * the button calls Vend for the missing amount. When Vend finishes, the label turns green, the
 * button hides and the check mark shows. Initialize must run before the button is pressed, because
 * the handler reads the stored item and amount.
 */
using UnityEngine;
using UniRx;
using Model;

public class ExtensionInventoryItem : MonoBehaviour
{
  [SerializeField]
  private InventoryItem inventoryItem;

  // チェック
  [SerializeField]
  private GameObject check;

  // 不足してた場合、下に出るコンテンツ置き場
  [SerializeField]
  private GameObject buttomContentsPos;

  // クリスタルボタンのプレハブ
  [SerializeField]
  private Prefab supplementButtonPrefab;

  private UseDiamondButton supplementButton;

  public System.Action onUseCrystal;

  private ItemModel item;
  private int ingredientAmount;
  private int? mstFacilityId;

  public void Initialize(ItemModel item, int ingredientAmount, int? mstFacilityId)
  {
    this.item = item;
    this.ingredientAmount = ingredientAmount;
    this.mstFacilityId = mstFacilityId;

    inventoryItem.Initialize(item);
    inventoryItem.SetColor(UnityEngine.Color.white);
    if (item.amount < ingredientAmount)
    {
      // The check mark is hidden only on this branch; when the item is not short, its existing
      // state is left unchanged.
      this.GenerateSupplementButton(item.Mst, ingredientAmount - item.amount);
      check.SetActive(false);
      inventoryItem.SetAmountLabelText("[FF0000]" + item.amount + "[-]/" + ingredientAmount);
    }
    else
    {
      inventoryItem.SetAmountLabelText("[00FF00]" + item.amount + "[-]/" + ingredientAmount);
    }
  }

  private void GenerateSupplementButton(MstItem mstItem, int needItemAmount)
  {
    supplementButton = Util.InstantiateTo<UseDiamondButton>(buttomContentsPos, supplementButtonPrefab);
    // Example: a crystal cost of 3 per item and a shortfall of 4 give a price of 12.
    var needDiamondAmount = mstItem.Crystal * needItemAmount;
    supplementButton.Initialize(
      needDiamondAmount,
      Localization.Format(
        "ExtensionInventoryItem.UseCrystal.Message",
        mstItem.Name,
        needItemAmount.ToString())
    );
    supplementButton.okOnClickListener = OnUseCrystal;
  }

  private void OnUseCrystal(int crystal, System.Action<int, UnityEngine.Vector3> applyMethod)
  {
    // The shortfall is recomputed from the current amount instead of reusing the value from
    // Initialize.
    var needItemAmount = ingredientAmount - item.amount;
    item.Vend(needItemAmount, this.mstFacilityId).Done(_ =>
    {
      if (applyMethod != null)
      {
        applyMethod(crystal,Vector3.zero);
      }

      inventoryItem.SetAmountLabelText("[00FF00]" + item.amount + "[-]/" + ingredientAmount);

      if (supplementButton != null)
      {
        supplementButton.gameObject.SetActive(false);
      }
      check.SetActive(true);
    }).AddTo(this);

    // onUseCrystal is invoked as soon as Vend has been started, without waiting for its Done
    // callback.
    if (this.onUseCrystal != null) { this.onUseCrystal(); }
  }
}
