/*
 * Flies a reward icon (money, experience, rank, crystal, item, costume, decoration or one of
 * several point types) from a start position in UI camera space toward a target transform on the
 * in-game HUD, then applies the arrival effects. An Initialize variant picks the mode and target,
 * reparents the object under the UI camera and calls SetParameter. The costume-cabin item and
 * decoration paths hold the loaded flag false until their sprite callback finishes. Update then
 * steps toward the target along the serialized curve, keeping an optional particle trail in step
 * in the in-game camera's space, and calls OnArrived once the curve value reaches 0.6; OnArrived
 * notifies listeners, refreshes the HUD, plays the mode's sound and destroys the object.
 */
using System;
using Model;
using ZaldeTia;
using UnityEngine;
using UnityEngine.UI;
using Sprite = UnityEngine.Sprite;

public class HomingIcon : MonoBehaviour
{
	/// <summary>
	/// Mode icons toggled by SwitchSprite, which hides most of them and then shows the one matching
	/// the mode.
	/// </summary>
	[SerializeField]
	private UISprite moneyIcon;
	[SerializeField]
	private UISprite expIcon;
	[SerializeField]
	private UISprite rankIcon;
	[SerializeField]
	private UISprite diamondIcon;
	[SerializeField]
	private UI2DSprite productIcon;
	[SerializeField]
	private UI2DSprite genderSprite;
	[SerializeField]
	private UISprite balloonPointIcon;
	[SerializeField]
	private UISprite businessPointIcon;
	[SerializeField]
	private UISprite paradeCheerPointIcon;
	[SerializeField]
	private UISprite paradeBonusCheerPointIcon;
	[SerializeField]
	private UISprite bestFriendPointIcon;
	[SerializeField]
	private UISprite tradeShipCityFriendShipPointIcon;
	[SerializeField]
	private UILabel amountLabel;
	/// <summary>
	/// Maps elapsed seconds to the blend factor used by Update; the icon counts as arrived once the
	/// evaluated value reaches 0.6, so this curve sets both the speed and the length of the flight.
	/// </summary>
	[SerializeField]
	private AnimationCurve curve;
	/// <summary>
	/// Parent for the loading spinner shown while a costume-cabin item's sprite is fetched; its
	/// children are deleted when the sprite callback runs.
	/// </summary>
	[SerializeField]
	private GameObject loadingPos;


	/// <summary>
	/// Sound names that OnArrived plays for each mode; several modes share one sound by default,
	/// and any of them can be changed in the inspector.
	/// </summary>
	[SerializeField]
	private string moneyGetSe = "se_common_coin get";
	[SerializeField]
	private string expGetSe = "se_common_exp get";
	[SerializeField]
	private string rankGetSe = "se_common_family_point";
	[SerializeField]
	private string productGetSe = "se_common_item_receip";
	[SerializeField]
	private string costumeGetSe = "se_common_item_receip";
	[SerializeField]
	private string decorationGetSe = "se_common_exp get";
	[SerializeField]
	private string diamondGetSe = "se_common_pay_get";
	[SerializeField]
	private string balloonPointSe = "se_common_pay_get";
	[SerializeField]
	private string businessPointSe = "se_common_pay_get";
	[SerializeField]
	private string paradeCheerPointSe = "se_common_pay_get";
	[SerializeField]
	private string paradeBonusCheerPointSe = "se_common_pay_get";
	[SerializeField]
	private string bestFriendPointSe = "se_common_pay_get";
	[SerializeField]
	private string tradeShipCityFriendShipPointSe = "se_trade_get_friendship";

	/// <summary>
	/// Main panel of the reap UI, set only by the variants that look up ReapUI; the cheer and
	/// friendship point variants leave it null.
	/// </summary>
	public UIPanel FacilityPanel
	{
		get
		{
			return this.facilityReapUIPanel;
		}
	}

	/// <summary>
	/// Item being delivered, set by _Initialize and by the costume-cabin path; null for point-type
	/// icons and costumes.
	/// </summary>
	public MstItem mstItem { get; private set; }

	/// <summary>
	/// Invoked with this icon at arrival, before the HUD update and sound and before the object is
	/// destroyed.
	/// </summary>
	public Action<HomingIcon> onArrived;

	private Vector3 startPos;

	/// <summary>
	/// Particle trail in the in-game camera's space; created only by the product, costume,
	/// decoration and costume-cabin paths, and stopped, not destroyed, in OnArrived.
	/// </summary>
	private GameObject followAnime;

	/// <summary>
	/// When not null, replaces productGetSe for Product arrivals; only the apparel path sets it.
	/// </summary>
	private string getSE;
	/// <summary>
	/// Seconds of flight fed to the curve; starts at zero and advances only while loaded is true.
	/// </summary>
	private float cachedTime;

	private Transform targetObj;

	/// <summary>
	/// Snapshot of the target position taken in SetParameter; OnArrived snaps to this, even if the
	/// target moved during the flight.
	/// </summary>
	private Vector3 targetPos;

	private Camera targetCamera;

	private UIPanel facilityReapUIPanel;

	private HomingIcon.Mode mode;

	private int amount;

	private FacilityReapUI reapUI;

	/// <summary>
	/// Gate for Update; while false the icon stays at its start position and the curve clock does
	/// not run.
	/// </summary>
	private bool loaded = true;

	/// <summary>
	/// A costume-cabin item defers all setup to its sprite callback behind a loading spinner; in
	/// every other case the HUD target is chosen from the mode and the flight starts at once.
	/// </summary>
	public HomingIcon Initialize(HomingIcon.Mode mode, Vector3 startPosition, int amount, MstItem mstItem = null)
	{
		this.mode = mode;
		this.reapUI = IngameController.Instance.IngameUIRoot.ReapUI;
		this.facilityReapUIPanel = this.reapUI.UIMainPanel;
		if (mstItem != null && mstItem.Stored == ItemStoreType.InCostumeCabin)
		{
			this.loaded = false;
			LoadingIcon.InstantiateTo(this.loadingPos, false, LoadingIcon.Type.Default);
			this.CostumeCabinLoadInitialize(startPosition, amount, mstItem);
		}
		else
		{
			IngameUIRoot ingameUIRoot = IngameController.Instance.IngameUIRoot;
			Transform target = null;
			// Several modes share targets: pooling points and neighbour balloon points fly to the
			// home button, and balloon, business, parade and best-friend points fly to the rank
			// icon.
			switch (this.mode)
			{
			case HomingIcon.Mode.Money:
				target = ingameUIRoot.moneyIconTransform;
				break;
			case HomingIcon.Mode.ExpPoint:
				target = ingameUIRoot.expSliderTransform;
				break;
			case HomingIcon.Mode.RankPoint:
				target = ingameUIRoot.rankSliderTransform;
				break;
			case HomingIcon.Mode.Crystal:
				target = ingameUIRoot.crystalIconTransform;
				break;
			case HomingIcon.Mode.Product:
				target = this.reapUI.ProductionIcon;
				break;
			case HomingIcon.Mode.Decoration:
				target = ingameUIRoot.shopButtonTransform;
				break;
			case HomingIcon.Mode.PoolingExpPoint:
				target = ingameUIRoot.homeButtonTransform;
				break;
			case HomingIcon.Mode.PoolingRankPoint:
				target = ingameUIRoot.homeButtonTransform;
				break;
			case HomingIcon.Mode.BalloonPoint:
				target = ingameUIRoot.rankIconTransform;
				break;
			case HomingIcon.Mode.NeighborBalloonPoint:
				target = ingameUIRoot.homeButtonTransform;
				break;
			case HomingIcon.Mode.BusinessPoint:
				target = ingameUIRoot.rankIconTransform;
				break;
			case HomingIcon.Mode.ParadeCheerPoint:
				target = ingameUIRoot.rankIconTransform;
				break;
			case HomingIcon.Mode.ParadeBonusCheerPoint:
				target = ingameUIRoot.rankIconTransform;
				break;
			case HomingIcon.Mode.BestFriendPoint:
				target = ingameUIRoot.rankIconTransform;
				break;
			}
			// The reap UI is opened for the item's store type before _Initialize so that its
			// production icon is available as the target; this branch reads mstItem.Stored and so
			// needs a non-null item.
			if (this.mode == HomingIcon.Mode.Product)
			{
				this.reapUI.Open(mstItem.Stored);
			}
			this._Initialize(target, startPosition, mstItem, amount);
		}
		return this;
	}

	/// <summary>
	/// Variants that take an explicit target transform skip the reap UI lookup entirely.
	/// </summary>
	public HomingIcon InitializeAsCheerPoint(Vector3 startPos, Transform targetObj, int amount)
	{
		this.mode = HomingIcon.Mode.ParadeCheerPoint;
		this.amount = amount;
		this._Initialize(targetObj, startPos, null, amount);
		return this;
	}
	public HomingIcon InitializeAsBonusCheerPoint(Vector3 startPos, Transform targetObj, int amount)
	{
		this.mode = HomingIcon.Mode.ParadeBonusCheerPoint;
		this.amount = amount;
		this._Initialize(targetObj, startPos, null, amount);
		return this;
	}

	/// <summary>
	/// Also spawns a UIEffFollow effect parented to this object, so it travels with the icon
	/// instead of being moved by Update through followAnime.
	/// </summary>
	public HomingIcon InitializeAsTradeFriendShipPoint(Vector3 startPos, Transform targetObj, int amount)
	{
		this.mode = HomingIcon.Mode.TradeShipCityFriendShipPoint;
		this.amount = amount;
		this._Initialize(targetObj, startPos, null, amount);

		Util.InstantiateTo(gameObject,SharedPrefab.Find("UIEffFollow"));
		return this;
	}

	/// <summary>
	/// Sends an apparel item to the production icon after opening the reap UI for the apparel
	/// workshop. The gender badge loads separately and may appear after the flight has started.
	/// </summary>
	public HomingIcon InitializeAsApparel(Vector3 startPosition, int amount, Model.MstItem mstItem)
	{
		this.mode = HomingIcon.Mode.Product;
		this.amount = amount;
		this.reapUI = IngameController.Instance.IngameUIRoot.ReapUI;
		this.facilityReapUIPanel = this.reapUI.UIMainPanel;
		this.reapUI.Open(Model.ItemStoreType.InApparelWorkshop);
		this._Initialize(this.reapUI.ProductionIcon, startPosition, mstItem, amount);
		this.getSE = "se_common_item_get";

		genderSprite.gameObject.SetActive(true);
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(CostumeItemModel.ExtractGenderIconPath(mstItem.ImagePath), delegate(Sprite sprite)
			{
				genderSprite.sprite2D = sprite;
			});

		return this;
	}

	/// <summary>
	/// Built inline rather than through _Initialize because the thumbnail comes from the costume
	/// and colour rather than from an MstItem, so mstItem stays null. loaded stays true, so the
	/// icon starts moving before its thumbnail arrives.
	/// </summary>
	public HomingIcon InitializeAsCostume(Vector3 startPosition, Model.MstCostume mstCostume, Model.MstCostumeColor mstColor, int amount)
	{
		this.mode = HomingIcon.Mode.Costume;
		this.amount = amount;
		this.reapUI = IngameController.Instance.IngameUIRoot.ReapUI;
		this.facilityReapUIPanel = this.reapUI.UIMainPanel;
		this.reapUI.Open(Model.ItemStoreType.InCostumeCabin);
		base.transform.parent = SingletonBehaviour<UIManager>.Instance.Camera.transform;
		Util.Normalize(base.transform);
		this.SetParameter(startPosition, this.reapUI.ProductionIcon);
		Vector3 position = this.UIPositionToWorldPosition(base.transform.position);
		this.followAnime = (GameObject)UnityEngine.Object.Instantiate(SharedPrefab.Find("EffFollow"), position, Quaternion.identity);
		this.SwitchSprite();
		this.amountLabel.text = "+" + amount;
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstCostume.ThumbnailPath(mstColor), delegate(Sprite sprite)
		{
			// The load can finish after the icon has already arrived and been destroyed, so the
			// callback checks this and productIcon before assigning the sprite.
			if (this != null && sprite != null && this.productIcon != null)
			{
				this.productIcon.sprite2D = sprite;
			}
		});
		return this;
	}

	/// <summary>
	/// Decoration icons fly to the shop button. The trail is created at once, but loaded is held
	/// false, so the icon waits at its start position until the sprite arrives; the sprite, label
	/// and icon visibility are set only then.
	/// </summary>
	public HomingIcon InitializeForDecoration(Vector3 startPosition, int amount, string imagePath)
	{
		this.mode = HomingIcon.Mode.Decoration;
		this.amount = amount;
		this.reapUI = IngameController.Instance.IngameUIRoot.ReapUI;
		this.facilityReapUIPanel = this.reapUI.UIMainPanel;
		IngameUIRoot ingameUIRoot = IngameController.Instance.IngameUIRoot;
		Transform decoButtonTransform = ingameUIRoot.shopButtonTransform;
		base.transform.parent = SingletonBehaviour<UIManager>.Instance.Camera.transform;
		Util.Normalize(base.transform);
		this.SetParameter(startPosition, decoButtonTransform);
		Vector3 position = this.UIPositionToWorldPosition(base.transform.position);
		this.followAnime = (GameObject)UnityEngine.Object.Instantiate(SharedPrefab.Find("EffectHoming"), position, Quaternion.identity);

		loaded = false;
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(imagePath, delegate(Sprite sprite)
		{
			if (this == null)
			{
				return;
			}
			this.SwitchSprite();
			this.amountLabel.text = "+" + amount;
			this.productIcon.sprite2D = sprite;

			loaded = true;
		});
		return this;
	}

	/// <summary>
	/// Shared setup for flights that start at once: reparent under the UI camera, place at the
	/// start, record the target, then show the mode's sprite and a label such as "+25" for amount
	/// 25. Only Product mode gets an EffFollow trail here, and the item sprite loads without
	/// holding the flight.
	/// </summary>
	private void _Initialize(Transform target, Vector3 startPosition, MstItem mstItem, int amount)
	{
		this.mstItem = mstItem;
		this.amount = amount;
		base.transform.parent = SingletonBehaviour<UIManager>.Instance.Camera.transform;
		Util.Normalize(base.transform);
		this.SetParameter(startPosition, target);
		if (this.mode == HomingIcon.Mode.Product)
		{
			// The trail is drawn by the in-game camera, so the UI position is converted through
			// screen coordinates.
			Vector3 position = this.UIPositionToWorldPosition(base.transform.position);
			this.followAnime = (GameObject)UnityEngine.Object.Instantiate(SharedPrefab.Find("EffFollow"), position, Quaternion.identity);
		}
		this.SwitchSprite();
		this.amountLabel.text = "+" + amount;
		if (mstItem != null)
		{
			SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, delegate(Sprite sprite)
			{
				this.productIcon.sprite2D = sprite;
			});
		}
	}

	/// <summary>
	/// Deferred setup for costume-cabin items: the steps _Initialize would perform run inside the
	/// sprite callback after the spinner is cleared, and loaded turns true only at the end, so
	/// Update does nothing before then. A null sprite still starts the flight and leaves the icon's
	/// existing sprite in place.
	/// </summary>
	private void CostumeCabinLoadInitialize(Vector3 startPosition, int amount, Model.MstItem mstItem)
	{
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, delegate(Sprite sprite)
			{
				// Stops if the icon was destroyed before the asset arrived.
				if (this == null)
				{
					return;
				}
				if (sprite != null)
				{
					this.productIcon.sprite2D = sprite;
				}
				Util.DeleteAllChildren(this.loadingPos.transform);
				IngameUIRoot ingameUIRoot = IngameController.Instance.IngameUIRoot;
				Transform target;
				switch (this.mode)
				{
				case HomingIcon.Mode.Money:
					target = ingameUIRoot.moneyIconTransform;
					break;
				case HomingIcon.Mode.ExpPoint:
					target = ingameUIRoot.expSliderTransform;
					break;
				case HomingIcon.Mode.RankPoint:
					target = ingameUIRoot.rankSliderTransform;
					break;
				case HomingIcon.Mode.Crystal:
					target = ingameUIRoot.crystalIconTransform;
					break;
				case HomingIcon.Mode.Product:
					target = this.reapUI.ProductionIcon;
					break;
				case HomingIcon.Mode.Decoration:
					target = ingameUIRoot.shopButtonTransform;
					break;
				default:
					target = null;
					break;
				}
				if (this.mode == HomingIcon.Mode.Product)
				{
					this.reapUI.Open(mstItem.Stored);
				}
				this.mstItem = mstItem;
				this.amount = amount;
				base.transform.parent = SingletonBehaviour<UIManager>.Instance.Camera.transform;
				Util.Normalize(base.transform);
				this.SetParameter(startPosition, target);
				Vector3 position = this.UIPositionToWorldPosition(base.transform.position);
				this.followAnime = (GameObject)UnityEngine.Object.Instantiate(SharedPrefab.Find("EffFollow"), position, Quaternion.identity);
				this.SwitchSprite();
				this.amountLabel.text = "+" + amount;
				this.loaded = true;
			});
	}
	/// <summary>
	/// The start arrives as a Vector2, so the icon begins at z = 0. The target's current position
	/// is copied once into targetPos, while targetObj keeps the live transform that Update follows.
	/// </summary>
	protected void SetParameter(Vector2 start, Transform target)
	{
		this.startPos = start;
		this.targetObj = target;
		Vector3 position = this.targetObj.position;
		this.targetPos = position;
		base.transform.position = this.startPos;
	}

	/// <summary>
	/// Each frame slerps from the current position, not the start, toward the target's live
	/// position by the curve value, so each step covers a fraction of the remaining distance. For
	/// example, a value of 0.3 covers about 30% of the gap. The value is evaluated before the clock
	/// advances, so the first frame uses curve(0).
	/// </summary>
	protected void Update()
	{
		if (!loaded)
		{
			return;
		}
		if (base.transform == null)
		{
			return;
		}
		Vector3 position = base.transform.position;
		float progress = this.curve.Evaluate(this.cachedTime);
		this.cachedTime += Time.deltaTime;
		Transform transform = base.transform;
		Vector3 slerped = Vector3.Slerp(transform.position, this.targetObj.transform.position, progress);
		// Slerp arcs around the world origin, so the blended point can leave the straight path;
		// the nearest point on the segment from the current position to the target gives that
		// sideways offset.
		Vector2 nearestPoint = Geometry.GetNearestPoint(new Segment2D(transform.position, this.targetObj.transform.position), slerped);
		Vector2 normalized = nearestPoint - (Vector2)slerped;
		// Moving back a random 40–80% of that offset keeps the path close to straight while it
		// wobbles from frame to frame.
		transform.position = slerped + (Vector3)(UnityEngine.Random.Range(0.4f, 0.8f) * normalized);
		if (this.followAnime != null)
		{
			// The trail takes the icon's new position and is turned toward the position saved at
			// the start of this frame, so it faces back along the flight path.
			Camera camera = SingletonBehaviour<UIManager>.Instance.Camera;
			Vector3 effectPos = base.transform.position;
			effectPos = camera.WorldToScreenPoint(effectPos);
			effectPos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(effectPos);
			this.followAnime.transform.position = effectPos;
			effectPos = position;
			effectPos = camera.WorldToScreenPoint(effectPos);
			effectPos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(effectPos);
			this.followAnime.transform.LookAt(effectPos);
		}
		// Arrival depends on the curve value, not on distance: if the curve reaches 0.6 at half a
		// second, the icon arrives after about half a second however far it had to travel.
		if (progress >= 0.6f)
		{
			this.OnArrived();
		}
	}

	/// <summary>
	/// Product, Costume and Decoration all use productIcon, and the pooling modes reuse the exp and
	/// rank icons.
	/// </summary>
	private void SwitchSprite()
	{
		this.moneyIcon.gameObject.SetActive(false);
		this.expIcon.gameObject.SetActive(false);
		this.rankIcon.gameObject.SetActive(false);
		this.diamondIcon.gameObject.SetActive(false);
		this.productIcon.gameObject.SetActive(false);
		this.balloonPointIcon.gameObject.SetActive(false);
		this.businessPointIcon.gameObject.SetActive(false);
		this.bestFriendPointIcon.gameObject.SetActive(false);
		this.tradeShipCityFriendShipPointIcon.gameObject.SetActive(false);
		switch (this.mode)
		{
		case HomingIcon.Mode.Money:
			this.moneyIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.ExpPoint:
			this.expIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.RankPoint:
			this.rankIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.Crystal:
			this.diamondIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.Product:
			this.productIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.Costume:
			this.productIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.Decoration:
			this.productIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.PoolingExpPoint:
			this.expIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.PoolingRankPoint:
			this.rankIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.BalloonPoint:
			this.balloonPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.NeighborBalloonPoint:
			this.balloonPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.BusinessPoint:
			this.businessPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.ParadeCheerPoint:
			this.paradeCheerPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.ParadeBonusCheerPoint:
			this.paradeBonusCheerPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.BestFriendPoint:
			this.bestFriendPointIcon.gameObject.SetActive(true);
			break;
		case HomingIcon.Mode.TradeShipCityFriendShipPoint:
			this.tradeShipCityFriendShipPointIcon.gameObject.SetActive(true);
			break;
		}
		this.amountLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// The callback runs while the icon is still at its last flight position. Then the icon snaps
	/// to the target snapshot and the trail stops emitting. Money, exp, rank and crystal refresh
	/// their HUD labels, product and costume add the amount to the reap UI, and the other modes
	/// only play a sound. Destroy ends Update after this frame, so arrival is handled once.
	/// </summary>
	private void OnArrived()
	{
		if (this.onArrived != null)
		{
			this.onArrived(this);
		}
		base.transform.position = this.targetPos;
		if (this.followAnime != null)
		{
			ParticleSystem particleSystem = this.followAnime.GetComponent<ParticleSystem>();
			particleSystem.Stop();
		}
		switch (this.mode)
		{
		case HomingIcon.Mode.Money:
			IngameController.Instance.IngameUIRoot.UpdateMoneyLabel();
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.moneyGetSe, 0);
			break;
		case HomingIcon.Mode.ExpPoint:
			IngameController.Instance.IngameUIRoot.UpdateExpPointLabel(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.expGetSe, 0);
			break;
		case HomingIcon.Mode.RankPoint:
			IngameController.Instance.IngameUIRoot.UpdateRankPoint(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.rankGetSe, 0);
			break;
		case HomingIcon.Mode.Product:
			IngameController.Instance.IngameUIRoot.ReapUI.PlusItems(amount);
			SingletonBehaviour<SoundManager>.Instance.PlaySound((this.getSE == null) ? this.productGetSe : this.getSE, 0);
			break;
		case HomingIcon.Mode.Costume:
			IngameController.Instance.IngameUIRoot.ReapUI.PlusItems(amount);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.costumeGetSe, 0);
			break;
		case HomingIcon.Mode.Crystal:
			IngameController.Instance.IngameUIRoot.UpdateCrystalLabel();
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.diamondGetSe, 0);
			break;
		case HomingIcon.Mode.Decoration:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.decorationGetSe, 0);
			break;
		case HomingIcon.Mode.PoolingExpPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.expGetSe, 0);
			break;
		case HomingIcon.Mode.PoolingRankPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.rankGetSe, 0);
			break;
		case HomingIcon.Mode.BalloonPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.balloonPointSe, 0);
			break;
		case HomingIcon.Mode.NeighborBalloonPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.balloonPointSe, 0);
			break;
		case HomingIcon.Mode.BusinessPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.businessPointSe, 0);
			break;
		case HomingIcon.Mode.ParadeCheerPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.paradeCheerPointSe, 0);
			break;
		case HomingIcon.Mode.ParadeBonusCheerPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.paradeBonusCheerPointSe, 0);
			break;
		case HomingIcon.Mode.BestFriendPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.bestFriendPointSe, 0);
			break;
		case HomingIcon.Mode.TradeShipCityFriendShipPoint:
			SingletonBehaviour<SoundManager>.Instance.PlaySound(tradeShipCityFriendShipPointSe,0);
			break;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}
	
	/// <summary>
	/// Maps a position seen by the UI camera to the in-game camera's world space through screen
	/// coordinates. The screen point keeps the UI camera's depth as z, which ScreenToWorldPoint
	/// reads as the distance in front of the in-game camera.
	/// </summary>
	private Vector3 UIPositionToWorldPosition(Vector3 worldPos)
	{
		Camera camera = SingletonBehaviour<UIManager>.Instance.Camera;
		return SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(camera.WorldToScreenPoint(worldPos));
	}

	/// <summary>
	/// Selects the target, visible sprite, arrival HUD update and sound in the switches above.
	/// </summary>
	public enum Mode
	{
		Money,
		ExpPoint,
		RankPoint,
		Crystal,
		Product,
		Costume,
		Decoration,
		PoolingExpPoint,
		PoolingRankPoint,
		BalloonPoint,
		NeighborBalloonPoint,
		BusinessPoint,
		ParadeCheerPoint,
		ParadeBonusCheerPoint,
		BestFriendPoint,
		ParadePoint,
		TradeShipCityFriendShipPoint,
	}
}
