/*
 * Shows a visiting shopper who offers to buy items or a costume from the player's stock.
 * Initialize resolves the player's costume model or item model for the cart. UpdateView then draws
 * the avatar, name, rank and either the offer or the sold state. A single button tap is routed by
 * shopper.Purchased. An unsold offer goes to SaleButtonClicked, which checks stock and sends the
 * sell request. On success it marks the shopper purchased, updates stock and money locally, plays
 * icon effects, calls onSold and closes. Once purchased, the tap closes the window and opens
 * avatar selection to visit the shopper.
 */
using System;
using UnityEngine;
using Model;

public class ShoppingAvatarWindow : WindowUI
{
    /// <summary>
    /// お買いものする来客のデータ
    /// </summary>
    VisitingShopperModel shopper;

    /// <summary>
    /// 商品データ 商品が制服の場合はnull
    /// </summary>
    ItemModel itemModel;

    /// <summary>
    /// 商品データ 商品がコスチュームの場合はnull
    /// </summary>
    CostumeItemModel costumeItemModel;
    
    /// <summary>
    /// 色
    /// </summary>
    [SerializeField] Color color;

    /// <summary>
    /// アイテム(アイコン)のプレハブ
    /// </summary>
    [SerializeField] Prefab inventoryItemPrefab;

    /// <summary>
    /// コスチューム(アイテム)のプレハブ
    /// </summary>
    [SerializeField] Prefab costumeItemPrefab;
    
    /// <summary>
    /// ユーザーの名前ラベル
    /// </summary>
    [SerializeField] UILabel playerName;

    /// <summary>
    /// ユーザーの世代ラベル
    /// </summary>
    [SerializeField] UILabel generation;
    
    /// <summary>
    /// ユーザーのランクのアイコン画像
    /// </summary>
    [SerializeField] UISprite rankIcon;

    /// <summary>
    /// ユーザーのランク星のアイコン画像
    /// </summary>
    [SerializeField] UISprite rankStarIcon;

    /// <summary>
    /// ユーザーのランク背景のアイコン画像
    /// </summary>
    [SerializeField] UISprite rankBgIcon;
    
    /// <summary>
    /// ボタンのラベル
    /// </summary>
    [SerializeField] UILabel buttonLabel;

    /// <summary>
    /// メッセージのラベル
    /// </summary>
    [SerializeField] UILabel messageLabel;

    /// <summary>
    /// 商品のカウントアイコンと出品金額のラベル
    /// </summary>
    [SerializeField] GameObject itemInfoContents;

    /// <summary>
    /// お金の値段のラベル
    /// </summary>
    [SerializeField] UILabel moneyAmountLabel;

    /// <summary>
    /// アイテム用のアイコンの生成位置
    /// </summary>
    [SerializeField] GameObject itemIconPos;

    /// <summary>
    /// コスチューム用のアイコンの生成位置
    /// </summary>
    [SerializeField] GameObject costumeIconPos;

    /// <summary>
    /// 商品説明文のコライダー
    /// </summary>
    [SerializeField] BoxCollider itemDescriptionCol;

    [SerializeField] GameObject nguiAvatarPos;

    /// <summary>
    /// アイテム販売成功のコールバック
    /// </summary>
    public Action onSold;
    
    /// <summary>
    /// アイテムアイコン
    /// </summary>
    InventoryItem inventoryItem;
  
    /// <summary>
    /// 引数のデータから表示項目を更新
    /// </summary>
    /// <param name="model"></param>
    public void Initialize(VisitingShopperModel model)
    {
        shopper = model;
        // Only one of costumeItemModel and itemModel is set here and the other stays null, so
        // every later branch must test IsCostumeType the same way.
        if (model.Cart.IsCostumeType) {
          costumeItemModel = Game.User.Costumes.FindByMstCostume(model.Cart.MstCostume);
        } else {
          itemModel = model.Cart.GetProduct(Game.User.Items);
        }

        UpdateView(model.Purchased);
    }

    /// <summary>
    /// 引数のフラグから表示項目を更新
    /// </summary>
    /// <param name="isSold"></param>
    private void UpdateView(bool isSold)
    {
        // A new NGUI avatar is generated under nguiAvatarPos each time the view is updated.
        var avatar = AvatarManager.Avatars.GenerateNGUIControl(shopper.Avatar, nguiAvatarPos);
        playerName.text = UserDecorator.FamilyName(shopper);
        generation.text = shopper.Avatar.name;
        SetRankIcon();

        if (isSold) {
            avatar.ChangeAnimation(AnimationRequest.Avatar.Idle("ShoppingComplete"));//お買い上げアニメーション
            buttonLabel.text = Localization.Get("ShoppingAvatarWindow.ButtonText.Sold");//お返し(4089)
            SetThankYouComment();
            // When sold, the price and icon area is hidden and the description collider is turned
            // off, so the balloon no longer takes touches.
            itemInfoContents.SetActive(false);
            itemDescriptionCol.enabled = false;
        } else {
            avatar.ChangeAnimation(AnimationRequest.Avatar.Idle("Shopping"));
            buttonLabel.text = Localization.Get("ShoppingAvatarWindow.ButtonText.Shopping"); //出品する(4088)
            SetBeggarComment();
            // The price is the amount the shopper pays for the whole cart.
            moneyAmountLabel.text = shopper.Cart.Price.ToString();//買ってくれるお値段
            if (shopper.Cart.IsCostumeType) CreateCostumeIcon();
            else CreateItemIcon(itemModel);//買ってくれる商品(t_item)
            itemDescriptionCol.enabled = true;
        }
    }

    /// <summary>
    /// ランクのアイコンを切り替える
    /// </summary>
    private void SetRankIcon()
    {
        // The rank row is found from the shopper's rank level, and all three sprites come from
        // that row's level.
        var rank = MstRank.FindByRankLevel(shopper.Rank.Level);
        rankIcon.spriteName = MstRank.GetRankIconPath(rank.Level);
        rankStarIcon.spriteName = MstRank.GetRankStarIconPath(rank.Level);
        rankBgIcon.spriteName = MstRank.GetRankBgIconPath(rank.Level);
    }

    /// <summary>
    /// 来客メッセージを変更
    /// </summary>
    private void SetBeggarComment()
    {
        // The message is built from four segments: product name and amount in the serialized
        // color, and the joining and closing text in black.
        var itemName = Localization.Format("ShoppingAvatarWindow.BeggarComment.ProductName", shopper.Cart.ProductName);
        var comment = Util.FormatTextColorBBCode(itemName, color);
        comment += Util.FormatTextColorBBCode(Localization.Get("ShoppingAvatarWindow.BeggarComment.Particle"), Color.black);
        comment += Util.FormatTextColorBBCode(Localization.Format("ShoppingAvatarWindow.BeggarComment.ProductAmount", shopper.Cart.Amount), color);
        comment += Util.FormatTextColorBBCode(Localization.Get("ShoppingAvatarWindow.BeggarComment.PleaseSell"), Color.black);
        
        this.messageLabel.text = comment;
    }
    /// <summary>
    /// 来客メッセージを変更
    /// </summary>
    private void SetThankYouComment()
    {
        this.messageLabel.text = Util.FormatTextColorBBCode(Localization.Get("ShoppingAvatarWindow.ThanksComment"), Color.black);
    }

    /// <summary>
    /// アイコンを生成
    /// </summary>
    /// <param name="itemModel"></param>
    private void CreateItemIcon(ItemModel itemModel)
    {
        inventoryItem = Util.InstantiateTo<InventoryItem>(itemIconPos, inventoryItemPrefab);
        inventoryItem.Initialize(itemModel);
        inventoryItem.SetAmountLabelText(itemModel.amount.ToString());
        // The icon is shifted down by 40 units from its spawn point.
        inventoryItem.Offset = new Vector3(0, -40, 0);
    }
    private void CreateCostumeIcon()
    {
      var item = Util.InstantiateTo<CostumeColorPickerItem>(costumeIconPos, costumeItemPrefab);
      // The count passed in is how many of that costume color the player owns, not the cart
      // amount.
      item.Initialize(
          shopper.Cart.MstCostume,
          shopper.Cart.MstCostumeColor,
          costumeItemModel.AmountOfColor(shopper.Cart.MstCostumeColor),
          false);
    }
    
    /// <summary>
    /// 購入成功時に呼ぶ
    /// </summary>
    private void SoldItem()
    {
        int cnt = this.shopper.Cart.Amount;
        int price = this.shopper.Cart.Price;
        string iconPath;

        if (shopper.Cart.IsCostumeType) {
            iconPath = shopper.Cart.MstCostume.ThumbnailPath(shopper.Cart.MstCostumeColor);
            // Stock is reduced on the client so the display matches the completed sale without a
            // reload.
            Game.User.Costumes.DecreaseAmount(shopper.Cart.MstCostume, shopper.Cart.MstCostumeColor, shopper.Cart.Amount);
        } else {
            iconPath = itemModel.Mst.ImagePath;
            itemModel.DecreaseAmount(cnt);
        }
        //アイコン演出はサーバーの購入成功時ではなくクライアント側の判定で、タイミング関係なく発生させる
        IconLauncher.Instance.CreateHomingMoneyIcon(Vector3.zero, price);
        // The count is negated so the falling icon shows the items leaving the player's stock.
        IconLauncher.Instance.CreateFallProductIcon(Vector3.zero, -cnt, iconPath, null);
        // The sale price is also added to the client-side money total.
        Game.User.Money += price;
    }
    
    //アバター選択メニュー
    void OpenAvatarMenu()
    {
        AvatarManager.Instance.SelectAvatarForOtherTerritory(
            (AvatarModel avatar) => {
                // The selected avatar visits the home identified by the shopper's id.
                IngameController.Instance.VisitFriend(avatar, shopper.Id);
            }
        );
    }

    /// <summary>
    /// 販売ボタンが押された時の処理
    /// </summary>
    void SaleButtonClicked()
    {
        // Costume carts check stock per color, and item carts check the item model's amount; both
        // are compared against the cart amount.
        bool isEnough = false;
        if (shopper.Cart.IsCostumeType) {
          isEnough = costumeItemModel.IsEnough(shopper.Cart.MstCostumeColor, shopper.Cart.Amount);
        } else {
          isEnough = itemModel.IsEnough(shopper.Cart.Amount);
        }

        // 所持数がたりなければ出品できない
        // (わざとページを開かずに売り続けることで連続して売る不正を防ぐ)
        if (isEnough) {
            // The UI is locked while the sell request is in flight, so the button can't send a
            // second request.
            ShoppingCartModel.Sell(shopper.Cart).WithLock(UIManager.LockType.Normal)
                .Done(
                    _ =>
                    {
                        // 交友クエストの進行チェック
                        IngameController.Instance.Achieve(MstAchievement.Categories.PurchaseFriendCart);
                        // Purchased is set before SoldItem and onSold, so any later tap takes the
                        // visit path instead of selling again.
                        shopper.Purchased = true;
                        SoldItem();
                        //出品成功時のコールバック
                        if (onSold != null) onSold();
                        // The window may already be gone when the response arrives, so Close runs
                        // only if it still exists.
                        if(!AlreadyDestroyed()) Close();
                    }
                ).Conflict(
                    (string msg) => {
                        // On a conflict, no stock or money is changed locally; the player confirms
                        // and the window closes.
                        var window = ConfirmWindow.GenerateOK(Localization.Get("ShoppingAvatarWindow.Sell.Conflict"));
                        window.onOK = (d) => {
                            if(!AlreadyDestroyed()) Close();
                        };
                });
        }
        else {
            ButlerMessagePopup.Generate(Localization.Get("ShoppingAvatarWindow.Sell.NotEnough"));
        }
    }

    void GoNeihborHomeButtonClicked()
    {
        // This window is closed first, so the capacity warning or avatar menu opens without it
        // behind.
        OnCloseButtonClicked();
        if (AvatarManager.Instance.IsCapacityOver) {
            // When capacity is over, the warning is shown first and the avatar menu opens from its
            // callback.
            ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"), OpenAvatarMenu);
        } else {
            OpenAvatarMenu();
        }
    }

    /// <summary>
    /// メッセージバルーンが押された時に詳細表示
    /// </summary>
    public void OnPressDownMessageBalloon()
    {
        // Costume carts never create inventoryItem, so pressing the balloon shows no details for
        // them.
        if(inventoryItem != null) inventoryItem.OpenDetailUI();
    }

    /// <summary>
    /// メッセージバルーンが離された時に詳細非表示
    /// </summary>
    public void OnPressUpMessageBalloon()
    {
        if(inventoryItem != null) inventoryItem.CloseDetailUI();
    }

    /// <summary>
    /// UIボタンモードの当たり判定から呼ばれる。
    /// </summary>
    public void OnButtonTap()
    {
        // The same button sells before the purchase and visits the shopper's home after it.
        if (shopper.Purchased) GoNeihborHomeButtonClicked();
        else SaleButtonClicked();
    }
}
