/*
 * Displays one requested product's icon, an amount label and a long-press detail view. Initialize
 * shows only the required amount. InitializeForShortage shows held over required and colours the
 * held part red when anything is missing.
 */
using UnityEngine;
using Model;

/// <summary>
/// 貿易船引き渡しの納品物アイコン(サイコロの個数付き)
/// </summary>
public class TradeShipCityOrderProductElement : MonoBehaviour {

    [SerializeField] SpriteIcon productIcon;
    [SerializeField] UILabel amountLabel;
    [SerializeField] LongPressDetailView detailView;

    public void Initialize(MstCityOrderRequest request) {
        productIcon.Load(request.ImagePath);
        amountLabel.text = request.Amount.ToString();
        detailView.Initialize(request);
    }

    public void InitializeForShortage(MstCityOrderRequest request, int shortageAmount) {
        productIcon.Load(request.ImagePath);
        bool noShortage = shortageAmount <= 0;
        // 不足が発生しているときは赤で表示したい
        if (noShortage) {
            // Held is Amount minus shortage, e.g. Amount 5 with shortage 2 shows 3/5, while
            // shortage 0 shows 5/5 uncoloured.
            amountLabel.text = string.Format("{0}/{1}", (request.Amount - shortageAmount).ToString(), request.Amount.ToString());
        }
        else {
            amountLabel.text = string.Format("[FF0000]{0}[-]/{1}", (request.Amount - shortageAmount).ToString(), request.Amount.ToString());
        }

        detailView.Initialize(request);
    }
}
