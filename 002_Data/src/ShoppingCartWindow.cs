/*
 * Holds the carts given to Initialize and, in Start, builds a ShoppingCartView as its root UI, so
 * Initialize must run before Start. When the window disappears, it releases the view's items and
 * timers before running the base handling.
 */
using Model;
using UnityEngine;

public class ShoppingCartWindow : WindowUI {

    /// <summary>
    /// 表示タブ
    /// </summary>
    ShoppingCartView view;

    /// <summary>
    /// 商品カート
    /// </summary>
    ShoppingCart[] carts;

    public void Initialize(ShoppingCart[] carts)
    {
        this.carts = carts;
    }

    private void Start()
    {
        if (view == null) {
            view = SingletonBehaviour<UIManager>.Instance.GenerateUI<ShoppingCartView>();
            SetRootUI(view);
            view.Initialize(carts);
        }
    }

    protected override void OnDisappear()
    {
        if (view != null) view.ReleaseItems();
        base.OnDisappear();
    }
}
