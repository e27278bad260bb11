/*
 * Represents one costume color entry that can be dragged onto a stock target to start production.
 * Initialize looks up the recipe for the costume, hooks the drag handlers into the
 * ProduceCostumeContent on the same GameObject, loads the thumbnail and grays the icon when the
 * skill or pattern check fails. On release, the same two checks choose between a popup message and
 * CallbackStartProduce. That callback fires only when the drop surface carries a CostumeStock.
 * Initialize must run before any drag, because it sets the content callbacks.
 */
using System;
using UnityEngine;

public class ApparelColorItem : MonoBehaviour {
	/** Recipe */
	private MstItemRecipe recipe;
	public MstItemRecipe Recipe {
		get { return recipe; }
	}

	/** CostumeColorModel */
	private Model.MstCostumeColor mstCostumeColor;

	/** ProduceCostumeContent */
	private ProduceCostumeContent content;

	/** CostumePattern exist flag */
	private bool existCostumePattern;

    /** 必要数 */
	[SerializeField] private GameObject amountLabel;

	/** DragDropItem */
	[SerializeField] private UIDragDropItem drag;

	/** アイコン */
	[SerializeField] private UI2DSprite itemIcon;

	/** 未所持ラベル */
	[SerializeField] private UILabel nonePatternLabel;
	
	/** SE */
	[SerializeField] private string graspSE = "se_common_grasp";
	
	/** Drag */
	[SerializeField] private UIDragScrollView dragScrollView;

    /** ボタンクリック時 */
	public System.Action<ApparelColorItem> onPressed;

	/** ドラッグ＆ドロップ開始時 */
	public System.Action<ApparelColorItem> CallbackDragDropStart;

	/** ドラッグ＆ドロップ終了時 */
	public System.Action<ApparelColorItem, GameObject> CallbackDragDropRelease;
	
	/** レシピ作成開始時 */
	public System.Action<MstItemRecipe, Model.MstCostumeColor> CallbackStartProduce;
        
	/** 画像読み込み */
	private SpriteIconLoader iconLoader;
	/// <summary>
	/// The loader is created on first access, so itemIcon must already be assigned when Load is
	/// first called.
	/// </summary>
	private SpriteIconLoader IconLoader {
		get {
			if (iconLoader == null) {
				iconLoader = new SpriteIconLoader(this.itemIcon, SpriteIconLoader.LoadingIconType.Mini);
			}
			return iconLoader;
		}
	}
	
	/** Initialize */
	public void Initialize(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor, int amount) {
		
		this.mstCostumeColor = mstCostumeColor;
	    // The recipe is later used without a null check in isSkillOk, so this lookup is expected
	    // to find a recipe for each costume passed in.
	    this.recipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		this.amountLabel.GetComponent<UILabel>().text = amount.ToString();

		// Initialize DragDropItem
		this.InitializeProduceCostumeContent();
				
		// Icon
		var iconPath = mstCostume.ThumbnailPath(mstCostumeColor);
		IconLoader.Load(iconPath);
								
        //　モモさんの服装の模様を所持してるかどうか？
		// (所持していないならセールスポットで作れないので、nonepatternLabelを表示)
		var workshopItems = Game.User.Items.WorkshopItems();
		// The pattern counts as owned only when a workshop item has the costume's pattern id and
		// an amount above zero. An entry with amount 0 does not count.
		this.existCostumePattern = workshopItems.Exists(item => item.amount > 0 && item.mstItemId == mstCostume.CostumePatternId);
		this.nonePatternLabel.gameObject.SetActive(!this.existCostumePattern);

		// Depth
		this.itemIcon.depth = 300;

		// アイテム作成に必要なスキルやパターンがあるかどうか？
		var isSkillOk = this.recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection);
		// Gray marks an item that cannot be produced now. The same two checks run again on release
		// to pick the message shown.
		if (!(isSkillOk && this.existCostumePattern))
		{
			this.itemIcon.color = Color.gray;
		}
	}
	
	/** Wrapper DragDropItem */
	private void InitializeProduceCostumeContent() {
        // A ProduceCostumeContent is expected on this GameObject, and its start and release hooks
        // are routed to the handlers below.
        this.content = this.gameObject.GetComponent<ProduceCostumeContent>();
        this.content.CallbackDragDropStart = this.OnDragDropStart;
		this.content.CallbackDragDropRelease = this.OnDragDropRelease;
	}
	
	/** Start */
	private void OnDragDropStart() {
		SingletonBehaviour<SoundManager>.Instance.PlaySound(this.graspSE);
        // Scrolling is switched off during the drag so the pointer moves the item rather than the
        // list. OnDragDropRelease switches it back on.
        this.dragScrollView.enabled = false;
        if (CallbackDragDropStart != null) {
            CallbackDragDropStart(this);
        }
	}

	/// <summary>
	/// Runs on every release, whether or not the drop succeeds. It first restores scrolling and
	/// notifies listeners, then either reports why production is blocked or starts it.
	/// </summary>
	private void OnDragDropRelease(GameObject surface) {
		this.dragScrollView.enabled = true;

		if (CallbackDragDropRelease != null) {
			CallbackDragDropRelease(this, surface);
		}
		
		// チェック処理
		if (!this.existCostumePattern)
		{
			// モモさんの服装の模様を所持していない場合
			string errorMessage = Localization.Get("ApparelToolTip.Pattern.NotEnough");
			// The pattern check comes first, so when both the pattern and the skill are missing,
			// only the pattern message appears.
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(errorMessage, transform.position);
		}
		else if (!this.Recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection))
		{
			// スキル不足で作れない場合
			string errorMessage = Localization.Get("ApparelToolTip.Skill.NotEnough");
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(errorMessage, transform.position);
		}
		else
		{
			// Production starts only when a listener is set, both checks pass and the drop surface
			// has a CostumeStock. Otherwise only a warning is logged.
			if (CallbackStartProduce != null) {
				if (surface == null) {
					Debug.LogWarning("collider none.");	
				}
				else if (surface.GetComponent<CostumeStock>() == null) {
					Debug.LogWarning("not surface 'CostumeStock'");
				}
				else {
					CallbackStartProduce(this.recipe, mstCostumeColor);
				}	
			}
		}
	}

	/** "Amount / Max" Amount Text Color */
	public void SetRequireAmountLabel(int haveAmount, int requireAmount) {
		var label = this.amountLabel.GetComponent<UILabel>();
		// Example: haveAmount 3 and requireAmount 5 give a red "3" followed by "/5". With 5 of 5,
		// the count is white.
		var haveColor = (haveAmount >= requireAmount) ? Color.white : Color.red;
		// The "[-]" closes the BBCode color tag, so only the owned count is tinted.
		var haveText = Util.FormatTextColorBBCode(haveAmount.ToString(), haveColor) + "[-]";
		label.text = string.Format("{0}/{1}", haveText, requireAmount);
	}

	public void Release() {
		if (this.content != null) {
			// Cancels any drag in progress. This does nothing if Initialize never ran, because
			// content is still null.
			this.content.StopDragging(null);
		}
	}

	/** Press */
	private void OnPress(bool isPressed) {
		if (onPressed != null) {
			// Sends this item on press and null on release, so listeners can treat null as nothing
			// being pressed.
			onPressed(isPressed ? this : null);
		}
	}
}
