/*
 * Shows one costume slot in a list by creating an InventoryCostumeItem child from a prefab and
 * setting it up as a normal, parade or princess costume. Taps, long presses and drags are turned
 * into callbacks. A tap stores the item's screen position, and while the cursor is shown, Update
 * fires OnItemMoved once the item has moved past a threshold from that point. A long press reports
 * true with the recipe, and a later release or drag reports false. A drag also sends OnTaped(null)
 * and disables long-press detection until the press ends.
 */
using UnityEngine;

public class ApparelCostumeItem : MonoBehaviour
{
	public enum Type
	{
		Normal,
		Parade,
		Order,
	}
	
	//アイテムのプレハブ
	[SerializeField] private Prefab costumeItemPrefab;

	//アイテムの表示開始位置
	[SerializeField] GameObject itemPos;

	// 選択カーソル
	[SerializeField] UISprite selection;

	// 長押し検知
	[SerializeField] UILongPress longPress;
	
	//アイテム
	InventoryCostumeItem inventoryCostumeItem;
	/// <summary>
	/// mstCostume and recipe are set only by Initialize. For parade or princess items they keep
	/// their earlier values, which are null on a new item.
	/// </summary>
	Model.MstCostume mstCostume;
	MstItemRecipe recipe;
	Type type;

	/// <summary>
	/// 無人島衣装
	/// </summary>
	public Model.MstCostume MstCostume
	{
		get
		{
			return this.mstCostume;
		}
	}

	public Type ItemType
	{
		get { return this.type; }
	}

	/// <summary>
	/// 通常のアイテムを初期化
	/// </summary>
	/// <param name="mstCostume">衣装マスター情報</param>
	/// <param name="amount">所持数</param>
	public void Initialize(Model.MstCostume mstCostume, int amount)
	{
		this.mstCostume = mstCostume;
		this.type = Type.Normal;

		this.recipe = MstItemRecipe.FindByMstCostumeId(this.mstCostume.Id);

		var costumeModel = Game.User.Costumes.FindByMstCostume(mstCostume);

		this.InstantiateItem();
		this.inventoryCostumeItem.Initialize(costumeModel);

		// アイテム作成に必要なスキルがあるかどうか？
		var isSkillOk = this.recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection);
		// Only a missing skill grays the child here; pattern ownership is not checked.
		this.inventoryCostumeItem.SetColor((isSkillOk ? Color.white : Color.gray));
	}


	/// <summary>
	/// パレード衣装を初期化
	/// </summary>
	public void InitializeParade()
	{
		this.type = Type.Parade;

		this.InstantiateItem();
		this.inventoryCostumeItem.InitializeParade();
	}
	
	/// <summary>
	/// お姫様衣装を初期化
	/// </summary>
	public void InitializePrincess()
	{
		this.type = Type.Order;
		this.InstantiateItem();
		this.inventoryCostumeItem.InitializePrincess();
	}

	/// <summary>
	/// アイテムをインスタンス化する。
	/// </summary>
	private void InstantiateItem()
	{
		// The child is created once and reused, so calling any Initialize variant again sets up
		// the same instance.
		if (this.inventoryCostumeItem == null)
		{
			// アイテム生成
			this.inventoryCostumeItem = Util.InstantiateTo<InventoryCostumeItem>(this.itemPos, costumeItemPrefab);
		}
	}
		
	/// <summary>
	/// カーソルの有効フラグを設定
	/// </summary>
	/// <param name="isActive">カーソル有効フラグ</param>
	public void SetActiveSelectCursor(bool isActive)
	{
		this.selection.enabled = isActive;
	}

	[SerializeField] private string tapSE = "se_common_decide2";
	/// <summary>
	/// アイテムタッチイベント
	/// </summary>
	public void OnTap()
	{
		// Stored as the reference point for the move check in Update.
		this.tapPosition = UIManager.WorldToScreenPoint(this.gameObject.transform.position);
		var soundManager = SingletonBehaviour<SoundManager>.Instance;
		soundManager.PlaySound(this.tapSE);
		if (this.OnTaped != null)
		{
			this.OnTaped(this);
		}
	}
	
	// アイテム移動検知時の選択カーソル解除のためのタップ検知用メンバ
	public float autoCloseThreshold = 20.0f;
	private Vector3 tapPosition;

	void Update()
	{
		// Movement is checked only while the cursor is shown. OnItemMoved fires every frame past
		// the threshold until a listener hides the cursor.
		if (!this.selection.enabled)
		{
			return;
		}

		// タップ位置からの距離を見て選択位置が少しでも移動したら、閉じる
		var currentWindowPosition = UIManager.WorldToScreenPoint(this.gameObject.transform.position);
		// Example: with a threshold of 20, an item scrolled 15 screen units away stays selected,
		// while one scrolled 25 units away fires OnItemMoved.
		if (Vector3.Distance(currentWindowPosition, this.tapPosition) <= this.autoCloseThreshold)
		{
			return;
		}

		if (this.OnItemMoved != null)
		{
			this.OnItemMoved(this);
		}
	}

	/// <summary>
	/// アイテムタップの通知先プロパティ
	/// </summary>
	public System.Action<ApparelCostumeItem> OnTaped;

	/// <summary>
	/// アイテム移動検知の通知先プロパティ
	/// </summary>
	public System.Action<ApparelCostumeItem> OnItemMoved;
	
	/// <summary>
	/// True between a long press and the next release or drag, so the false notice is sent only
	/// once.
	/// </summary>
	private bool longPressing = false;
	/// <summary>
	/// アイテム長押しイベント
	/// </summary>
	/// <param name="pressedTime">長押しされた時間</param>
	public void LongPressEvent(float pressedTime)
	{
		this.longPressing = true;
		if (this.OnLongPressed != null)
		{
			// True marks the start of a long press. The recipe passed is null for a new parade or
			// princess item, since only Initialize sets it.
			this.OnLongPressed(this, true, this.recipe);
		}
	}

	/// <summary>
	/// 長押しのイベント通知先プロパティ
	/// </summary>
	public System.Action<ApparelCostumeItem, bool, MstItemRecipe> OnLongPressed;

	/// <summary>
	/// 長押しの検知に関するイベント
	/// </summary>
	/// <param name="isDown"></param>
	private void OnPress(bool isDown)
	{
		if (!isDown)
		{
			if (this.longPressing)
			{
				this.longPressing = false;
				if (this.OnLongPressed != null)
				{
					this.OnLongPressed(this, false, null);
				}
			}
			// Turns long-press detection back on after OnDrag switched it off.
			this.longPress.enabled = true;
		}
	}

	void OnDrag()
	{
		if (this.OnTaped != null)
		{
			// A drag sends null to the tap listener instead of this item.
			this.OnTaped(null);
		}
		
		if (this.longPressing)
		{
			this.longPressing = false;
			if (this.OnLongPressed != null)
			{
				this.OnLongPressed(this, false, null);
			}
		}
		// Switched off so a press that turns into a drag cannot fire a long press. OnPress
		// switches it back on at release.
		this.longPress.enabled = false;
	}
}
