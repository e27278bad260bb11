/*
 * Drives one icon in the exchange cut-in. It loads the image, shows the amount only for the city
 * product and picks the left or right animation.
 */
using UniRx;
using UnityEngine;
using System;

public class TradeExchangePerformElement : MonoBehaviour {
  [SerializeField] SpriteIcon icon;
  [SerializeField] UILabel amountLabel;

  [SerializeField] Animator animator;

  public void Initialize(Action onEndAnim, bool isCityProduct, string imagePath, int amount = 0) {
    icon.Load(imagePath);

    if (isCityProduct) {
      amountLabel.text = amount.ToString();
      animator.SetBool("isLeft", true);
    } else {
      amountLabel.gameObject.SetActive(false);
      animator.SetBool("isRight", true);
    }

    // Checks every frame until layer 0 reaches the end of its state, calls onEndAnim once, then
    // destroys itself.
    Observable.EveryUpdate()
      .Where(_ => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
      .First()
      .Subscribe(_ => onEndAnim(), () => {
        Destroy(gameObject);
      })
      .AddTo(this);
  }
}
