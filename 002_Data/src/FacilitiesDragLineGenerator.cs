/*
 * Builds a line of dummy facilities while the player drags from a placed facility, then commits
 * them through the shop. CreateDummyFacilities runs on each drag update: it works out candidate
 * grid cells along one axis, removes dummies no longer on that line, and spawns new ones into
 * dragLineFacilities. For each new cell it decides whether stock covers it or whether it must be
 * bought with money or crystals. ProvisionalPutDummyFacilities moves the current line into
 * provisionalFacilities, so later drags extend it. SealFacilites writes positions into the models
 * and commits them, by bulk set and buy in normal play, or by buy plus layout updates in layout
 * edit mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniPromise;
using Model;

public class FacilitiesDragLineGenerator
{
    /// <summary>
    /// One spawned dummy and how it will be paid for. isCrystal only matters when isPurchasePlan is
    /// true; a false isPurchasePlan means an owned or stocked facility backs the dummy.
    /// </summary>
    public class ProvisionalInfo
    {
        public bool isPurchasePlan;
        public bool isCrystal;
        public FacilityBase facility;

        public ProvisionalInfo(FacilityBase facility, bool isPurchasePlan, bool isCrystal)
        {
            this.facility = facility;
            this.isCrystal = isCrystal;
            this.isPurchasePlan = isPurchasePlan;
        }
    }

    /// <summary>
    /// Drag direction chosen by GetDirection from the screen quadrant of the drag. Up and Down step
    /// along the grid u axis, Left and Right along v.
    /// </summary>
    public enum Direction
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
    }

    /// <summary>
    /// Facility whose data, footprint and direction every dummy copies. CreateDummyFacilities may
    /// replace it with a shop mockup's Target, while original stays the facility passed to the
    /// constructor.
    /// </summary>
    private FacilityBase target;
    private FacilityBase original;
    /// <summary>
    /// Dummies kept from finished drags; they survive later drags and are what SealFacilites
    /// commits. They can include null entries carried over from unfilled placeholders.
    /// </summary>
    private List<ProvisionalInfo> provisionalFacilities = new List<ProvisionalInfo>();
    /// <summary>
    /// Dummies of the current drag, keyed by grid cell. A key is added with a null value before the
    /// facility is instantiated and is filled in by the instantiate callback, so code reading
    /// Values must allow nulls.
    /// </summary>
    private Dictionary<GridUV, ProvisionalInfo> dragLineFacilities = new Dictionary<GridUV, ProvisionalInfo>();
    /// <summary>
    /// When true, one extra facility is counted as coming from the shop in the cap, stock and price
    /// checks, and SealFacilites may instantiate a copy of original as an extra purchase.
    /// </summary>
    private bool isShop;

    #region Property
    /// <summary>
    /// Facility the next drag should start from; set to original at construction and moved by
    /// ProvisionalPutDummyFacilities.
    /// </summary>
    public FacilityBase startingTarget
    {
        get;
        private set;
    }

    public FacilityBase DragHeadFacility
    {
        get
        {
            // Null when no dummy exists or when the last entry is still an unfilled placeholder.
            var info = this.dragLineFacilities.Values.LastOrDefault();
            if (info == null) return null;
            return info.facility;
        }
    }

    public int generatedProvisionalCount
    {
        get
        {
            return this.provisionalFacilities.Count;
        }
    }

    public int dragSetCount
    {
        get
        {
            return this.dragLineFacilities.Count;
        }
    }

    /// <summary>
    /// Number of dummies, kept and current, that are marked to be bought. It feeds the bulk price
    /// check, so each new purchase is priced together with those already planned.
    /// </summary>
    public int PurchasePlanCount
    {
        get
        {
            var a = 0;
            a += this.provisionalFacilities.Where(i => i.isPurchasePlan).Count();
            a += this.dragLineFacilities.Values.Where(i => i.isPurchasePlan).Count();
            return a;
        }
    }
    #endregion

    #region 各設置可能座標にダミー建物を配置する。
    /// <summary>
    /// 本体施設を基にダミー建物を配置(他ドラッグ施設と被っていた場合は配置されない)
    /// </summary>
    /// <param name="startUV">Start position.</param>
    /// <param name="touchUV">Touch position.</param>
    public void CreateDummyFacilities(GridUV startUV, GridUV touchUV, Direction generateDirection)
    {
        // During a shop drag a mockup stands in for the real facility; its Target, when present,
        // becomes the template so that size, stock and price checks use the real facility.
        if (this.target is FacilityShopMockup)
        {
            var m = this.target as FacilityShopMockup;
            this.target = m.Target == null ? this.target : m.Target;
        }

        // 設置予定位置リスト作成
        var uvCreateList = this.GetDummyFacilitySetPositionList(startUV, touchUV, generateDirection);

        // ドラッグ情報と設置予定位置リストから削除対象建物を判定
        this.RemoveSurplusFacilitiesUVList(uvCreateList);

        // ドラッグした時に設置する仮の建物を生成
        this.GeneratorDummyFacilitiesUVList(uvCreateList);
    }
    #endregion

    /// <summary>
    /// target, original and startingTarget all begin as the same facility; isShop marks a drag that
    /// started from the shop.
    /// </summary>
    public FacilitiesDragLineGenerator(FacilityBase original, bool isShop = false)
    {
        this.target = original;
        this.original = original;
        this.startingTarget = original;
        this.isShop = isShop;
    }

    public Direction GetDirection(Vector2 startPos, Vector2 touchPos)
    {
        // Atan2 takes x before y, so the angle is measured from screen up and grows toward screen
        // right: (1,1) gives 45 degrees, (-1,1) gives -45, (-1,-1) gives -135 and (1,-1) gives
        // 135.
        Vector2 distV2 = (Vector2)touchPos - (Vector2)startPos;
        distV2.Normalize();
        float angle = Mathf.Atan2(distV2.x, distV2.y);
        float toAngle = angle * Mathf.Rad2Deg;

        const float upMin = 0;
        const float upMax = 90;
        const float leftMin = -90;
        const float leftMax = 0;
        const float downMin = -180;
        const float downMax = -90;
        const float rightMin = 90;
        const float rightMax = 180;

        // Each quadrant maps to one direction. Only the upper bound of each range is inclusive, so
        // an angle of exactly 0 lands in Left, and the final else returns Up for any angle outside
        // every range, such as -180.
        if (upMin < toAngle && toAngle <= upMax)
        {
            return Direction.Up;
        }
        else if (leftMin < toAngle && toAngle <= leftMax)
        {
            return Direction.Left;
        }
        else if (downMin < toAngle && toAngle <= downMax)
        {
            return Direction.Down;
        }
        else if (rightMin < toAngle && toAngle <= rightMax)
        {
            return Direction.Right;
        }
        else
        {
            return Direction.Up;
        }
    }

    /// <summary>
    /// Returns cells along the chosen axis toward the touch, starting at startUV itself. It skips
    /// any cell whose footprint shares an attribute with the facility or with a cell already
    /// accepted, and any cell where a kept dummy stands. Puttability is not checked here;
    /// GeneratorDummyFacilitiesUVList does that.
    /// </summary>
    private List<GridUV> GetDummyFacilitySetPositionList(GridUV startUV, GridUV touchUV, Direction generateDirection)
    {
        List<GridUV> uvSetList = new List<GridUV>();

        // This is start minus touch, so for Up a touch with a smaller u gives a positive count.
        // For example, start u=10 and touch u=7 give 3, and the candidate cells are u=10, 9 and 8.
        var checkUV = startUV - touchUV; // ドラッグ開始地点から現在のタッチ位置まで
        var checkCount = 0;
        GridUV checkUVVector;
        // Footprint in cells, with u and v swapped when the facility does not face front, so a
        // turned facility is measured by its turned size.
        var checkfacilityUVRange = new GridUV(this.target.MstData.SizeU, this.target.MstData.SizeV);

        if (!this.target.IsFront) {
            checkfacilityUVRange.UVSwap();
        }

        checkUVVector = new GridUV();
        switch (generateDirection)
        {
            case Direction.Up:
                // A touch lying behind the start on this axis yields no cells.
                checkCount = checkUV.u <= 0 ? 0 : checkUV.u;
                checkUVVector = new GridUV(-1, 0);
                break;
            case Direction.Down:
                checkCount = checkUV.u >= 0 ? 0 : -checkUV.u;
                checkUVVector = new GridUV(1, 0);
                break;
            case Direction.Left:
                checkCount = checkUV.v <= 0 ? 0 : checkUV.v;
                checkUVVector = new GridUV(0, -1);
                break;
            case Direction.Right:
                checkCount = checkUV.v >= 0 ? 0 : -checkUV.v;
                checkUVVector = new GridUV(0, 1);
                break;
            default:
                break;
        }

        // Each candidate's attributes are compared against every attribute gathered so far. This
        // keeps accepted footprints from sharing any attribute with the facility or with each
        // other.
        var prevAttributes = FarmRoot.Territory.GetAttributes(this.target.GetGridPoint(), checkfacilityUVRange); // 0回目は本体施設のUVの属性情報
        for (int i = 0; i < checkCount; i++)
        {
            var nextCheckUV = startUV + new GridUV(checkUVVector.u * i, checkUVVector.v * i);
            var criteriaAttributes = FarmRoot.Territory.GetAttributes(nextCheckUV, checkfacilityUVRange);

            var suspend = false;
            foreach (var prevAttribute in prevAttributes)
            {
                if (criteriaAttributes.Contains(prevAttribute))
                {
                    suspend = true;
                }
            }
            // A clashing cell is skipped rather than ending the loop, so the line can continue
            // past it.
            if (suspend) continue;

            uvSetList.Add(nextCheckUV);
            // An accepted cell's attributes are appended to the same list that later candidates
            // are compared against.
            prevAttributes.AddRange(criteriaAttributes); // 配置する場合はUV情報を追加し、次のUVの判定する。
        }

        // 条件に満たないUV情報を削除していく
        uvSetList = uvSetList.Where((i) =>
        {
            // 被っていない
            var hasTarget = this.provisionalFacilities.Find((f) => f.facility.GetGridPoint() == i) != null;
            // Drops cells where a kept dummy already stands, so a new drag does not place on top
            // of an earlier one.
            if (hasTarget) return false;

            return true;
        }).ToList();


        return uvSetList;
    }

    /// <summary>
    /// Spawns a dummy for each new cell. Hitting the total of 50, running out of stock and
    /// currency, or a refused purchase returns and stops the rest of the list. An occupied or
    /// unputtable cell only skips itself.
    /// </summary>
    private void GeneratorDummyFacilitiesUVList(List<GridUV> uvCreateList)
    {
        // ドラッグした時に設置する仮の建物を生成
        foreach (var uv in uvCreateList)
        {
            // 設置予定の該当施設の指定ポイントが既にドラッグ設置予定にある場合はスルー
            if (this.dragLineFacilities.Keys.Contains(uv)) continue;

            // 施設設置可否
            var isPuttable = FacilityManager.IsPutable(target.MstData, uv, target);
            // 重なっていたら = 開始地点以外
            var isNotInitPos = target.GetGridPoint() != uv;

            // The facility's own cell never receives a dummy.
            if (!isPuttable || !isNotInitPos) continue;

            var amount = Game.User.StoredFacilities.AmountOfFacility(target.MstData.Id);
            // Includes null placeholders whose instantiation is still pending.
            var count = this.dragLineFacilities.Count + this.provisionalFacilities.Count;
            var editMode = IngameController.Layout.EditTarget != null;
            var totalCount = isShop ? count + 1 : count;

            // With isShop, 49 existing dummies already reach the cap, because the shop facility
            // counts as one more.
            if (totalCount >= 50)
            {
                return;
            }

            // In layout edit, the stock held by the layout being edited replaces the user's stored
            // amount.
            if (editMode)
            {
                amount = IngameController.Layout.EditTarget.FindStocks(target.MstData.Id).Count;
            }

            if (isShop)
            {
                count++;
            }

            // 在庫のチェック
            var isPurchasePlan = false;
            var isCrystal = false;
            // Example: with 3 owned and 3 dummies counted, the result is 0, so this cell needs a
            // purchase; with 4 owned, it uses stock.
            if (amount - count <= 0)
            {
                // 購入施設
                //商品陳列
                if (!target.MstData.IsDecoration)
                {
                    // 不正もしくはストック中
                    if (editMode)
                    {
                        // In layout edit, a non-decoration facility without stock is not bought,
                        // and the line stops here.
                        return;
                    }
                }

                // 購入可能施設かをチェック
                var mstShop = MstShop.FindByFacilityID(target.MstData.Id);
                if( ! mstShop.IsAvailable()){
                    return;
                }

                // Number of new purchases this cell adds to the price check: the cell itself, plus
                // one for the shop facility unless the shop is in Rebirth status.
                int numInShopBuyZenResult = 1;
                if (isShop)
                {
                    if (IngameController.Instance.IngameUIRoot.Shop.CurrentStatus != Shop.Status.Rebirth)
                    {
                        numInShopBuyZenResult++;
                    }
                }

                // Bulk prices cover every planned purchase plus this one; for example, 2 planned
                // and numInShopBuyZenResult of 1 price 3 items. Money is used whenever its price
                // is positive. Crystals are tried only when the money price is zero, and a cell
                // with neither price positive is not placed.
                var monetaryCostSum = ShopDecorator.CalcBulkMoneyPrice(PurchasePlanCount + numInShopBuyZenResult, mstShop);
                var crystalCostSum = ShopDecorator.CalcBulkCrystalPrice(PurchasePlanCount + numInShopBuyZenResult, mstShop);
                if (monetaryCostSum > 0 && Game.User.Money < monetaryCostSum)
                {
                    return;
                }
                else if (monetaryCostSum > 0 && Game.User.Money >= monetaryCostSum) {
                    isPurchasePlan = true;
                    isCrystal = false;
                }
                else {
                    if (crystalCostSum > 0 && Game.User.Crystal < crystalCostSum) {
                        return;
                    }
                    else if (crystalCostSum > 0 && Game.User.Crystal >= crystalCostSum) {
                        isPurchasePlan = true;
                        isCrystal = true;
                    }
                    else {
                        return;
                    }
                }
            }

            var pos = FarmRoot.Territory.Tiles.UVToWorld(uv);

            // Reserves the cell before the instantiate call, so later checks and the count see it;
            // the callback replaces the null.
            this.dragLineFacilities.Add(uv, null);
            // 施設生成
            var model = FacilityModel.CreateDummyModel(target.MstData, null);
            var edit = IngameController.Layout.EditTarget;
            // Temporary negative id that differs per dummy count, e.g. a count of 2 gives -10002,
            // unless a stocked facility id replaces it below.
            model.id = -(10000 + count);

            // ストック内の施設の手持ちがあれば復帰しなければならないので取得
            if (edit != null)
            {
                var allStock = edit.FindStocks(model.mstFacilityId);
                // More stock than dummies counted means a stored facility can back this dummy. The
                // original's id and ids already used by kept or current dummies are removed, then
                // the lowest remaining facilityId is taken, together with its slots and tree
                // state.
                if (allStock.Count > count)
                {
                    allStock.RemoveAll((l) => original.Model.Id == l.facilityId);
                    allStock.RemoveAll((l) => this.provisionalFacilities.Exists((f) => f.facility.Model.id.Value == l.facilityId));
                    var dragLineList = this.dragLineFacilities.Values;
                    if (dragLineList != null) allStock.RemoveAll((l) => dragLineList.ToList().Where((k) => k != null).ToList().Exists((f) => f.facility.Model.id.Value == l.facilityId));
                    var stockList = allStock.OrderBy((s) => s.facilityId).ToList();
                    model.id = stockList.First().facilityId;

                    var id = model.id.Value;
                    edit.FindSlots(id).ForEach((s) => model.slots.Add(FacilitySlotModel.CreateDummyModel(s)));

                    var treeFacility = edit.FindTreeFacility(id);
                    if (treeFacility != null)
                    {
                        model.activated = treeFacility.activated;
                        model.totalCollected = treeFacility.totalCollected;
                    }
                }
            }

            // ドラッグした方向に向けておく
            model.direction = target.Direction;

            // The callback fills the reserved cell, puts the facility on the field and restarts
            // every move animation so all dummies and the target animate in step. Restore(true) is
            // called only for a stocked facility that brought slots.
            SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(pos, model, (f) =>
            {
                this.dragLineFacilities[uv] = new ProvisionalInfo(f, isPurchasePlan, isCrystal);

                // ドラッグした方向に向けておく
                f.Direction = target.Direction;

                // 屋上配置係数を加算する
                SingletonBehaviour<FacilityManager>.Instance.PutToField(f);

                // ドラッグ施設を生成したら全てのアニメーションキャンセルして、ドラッグ施設を生成する
                this.PlayCancelAllMoveAnimetion();
                this.PlayAllMoveAnimetion();
                if (edit != null && model.slots.Count > 0)
                {
                    f.Restore(true);
                }
            });
        }
    }

    /// <summary>
    /// Removes every current dummy whose cell is not in the new list, taking it off the field
    /// before destroying it. Keys still holding a null placeholder are skipped and stay in the
    /// dictionary.
    /// </summary>
    private void RemoveSurplusFacilitiesUVList(List<GridUV> uvSaveList)
    {
        var removeUVList = dragLineFacilities.Where((k) => !uvSaveList.Contains(k.Key)).Select((k) => k.Key).ToList();
        foreach (var key in removeUVList)
        {
            if (dragLineFacilities[key] == null) continue;
            // 屋上配置係数を減算する
            SingletonBehaviour<FacilityManager>.Instance.RemoveFromField(dragLineFacilities[key].facility);

            dragLineFacilities[key].facility.Remove();
            // 候補から削除
            dragLineFacilities.Remove(key);
        }
    }
    #region ダミー施設を餞別
    /// <summary>
    /// Called when a drag ends. Null placeholders move across too; SealFacilites removes null
    /// entries later.
    /// </summary>
    public void ProvisionalPutDummyFacilities()
    {
        // ドラッグ情報に入っている影施設を仮置きに移動する
        this.provisionalFacilities.AddRange(this.dragLineFacilities.Values);
        // 処理が終わったらドラッグ情報は削除しておく
        this.dragLineFacilities.Clear();

        // 残った施設の開始地点を指定
        // レイアウト編集モードだったらストックしてある施設を考慮しなくていいのでスタート地点の考慮を変える
        if (provisionalFacilities.Count > 0 && IngameController.Layout.EditTarget == null)
        {
            // Outside layout edit, ordering by Model.Id descending and taking the last picks the
            // dummy with the smallest Model.Id. In layout edit, the last entry moved over is used
            // instead.
            this.startingTarget = provisionalFacilities.OrderByDescending(f => f.facility.Model.Id).LastOrDefault().facility;
        }
        else if (provisionalFacilities.Count > 0 && IngameController.Layout.EditTarget != null)
        {
            this.startingTarget = provisionalFacilities.LastOrDefault().facility;
        }
    }
    #endregion

    #region ドラッグ中に生成された施設を全て削除
    /// <summary>
    /// 生成したダミー施設を全て削除
    /// </summary>
    public void RemoveAll()
    {
        // Each dummy is taken off the field before it is destroyed, the same order used in
        // RemoveSurplusFacilitiesUVList.
        this.provisionalFacilities.ForEach( f => 
        {
            // 屋上配置係数を減算する
            SingletonBehaviour<FacilityManager>.Instance.RemoveFromField(f.facility);

            f.facility.Remove();
        });
        this.dragLineFacilities.Values.ToList().ForEach(f =>
        {
            // 屋上配置係数を減算する
            SingletonBehaviour<FacilityManager>.Instance.RemoveFromField(f.facility);

            f.facility.Remove();
        });
        this.dragLineFacilities.Clear();
    }
    #endregion

    #region ドラッグ中に生成した施設を回す
    /// <summary>
    /// Copies target's current direction onto both the view and the model of every dummy, so
    /// turning the target carries over to the whole line.
    /// </summary>
    public void ChangeAllAngle()
    {
        System.Action<FacilityBase> func = facility =>
        {
            facility.Direction = target.Direction;
            facility.Model.direction = target.Direction;
        };
        this.provisionalFacilities.ForEach(f => func(f.facility));
        this.dragLineFacilities.Values.ToList().ForEach(f => func(f.facility));
    }
    #endregion

    #region アニメーション制御
    /// <summary>
    /// Called right after PlayCancelAllMoveAnimetion, so every dummy and the target restart their
    /// move animation together.
    /// </summary>
    private void PlayAllMoveAnimetion()
    {
        this.provisionalFacilities.Where(f => f != null).ToList().ForEach(f => f.facility.MoveStart());
        this.dragLineFacilities.Values.Where(f => f != null).ToList().ForEach(f => f.facility.MoveStart());
        this.target.MoveStart();
    }

    private void PlayCancelAllMoveAnimetion()
    {
        this.provisionalFacilities.Where(f => f != null).ToList().ForEach(f => f.facility.MoveEnd());
        this.dragLineFacilities.Values.Where(f => f != null).ToList().ForEach(f => f.facility.MoveEnd());
        this.target.MoveEnd();
    }
    #endregion

    #region 購入施設の確保

    /// <summary>
    /// Commits kept dummies and resolves at once when there are none. Only provisionalFacilities is
    /// committed, so ProvisionalPutDummyFacilities must run first for the current drag to be
    /// included.
    /// </summary>
    public Promise<Unit> SealFacilites()
    {
        if (this.provisionalFacilities.Count <= 0)
        {
            return new ResolvedPromise<Unit>(Unit.Default);
        }

        // ドラッグ施設が足りず、ショップで設置する必要がある場合は先に設置しておく
        var shopSetted = false;
        // The shop facility itself is bought only outside Rebirth, and only when something is
        // already planned for purchase. A copy of original is instantiated at its position and
        // added as a purchase paid in the first planned purchase's currency, matching the extra
        // unit priced per cell.
        if (this.isShop && IngameController.Instance.IngameUIRoot.Shop.CurrentStatus != Shop.Status.Rebirth &&
            PurchasePlanCount > 0)
        {
            var buyList = this.provisionalFacilities.Where(i => i.isPurchasePlan).Select(i => i.facility).ToList();
            bool isCrystal = buyList.Count > 0 ? this.provisionalFacilities.Where(i => i.isPurchasePlan).First().isCrystal : false;

            SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(original.transform.position, this.original.Model, (f) =>
            {
                this.provisionalFacilities.Add(new ProvisionalInfo(f, true, isCrystal));

                // 屋上配置係数を加算する
                SingletonBehaviour<FacilityManager>.Instance.PutToField(f);
            });
            // Set without waiting for the instantiate callback; it becomes the isBuyOnly flag of
            // the buy call.
            shopSetted = true;
        }

        // 生成失敗施設を排除
        this.provisionalFacilities.RemoveAll(i => i == null);
        // データモデルをセットしておく。T関数被りを避けるために代入しておく
        this.provisionalFacilities.ForEach(f =>
        {
            // Writes each view's grid point and direction into its model so the shop calls receive
            // where the dummy stands.
            var uv = f.facility.GetGridPoint();
            f.facility.Model.SetTransform(uv.u, uv.v, f.facility.Direction);
        });

        // Normal play sets and buys through the shop; layout edit only buys and records positions
        // in the layout.
        if (IngameController.Layout.EditTarget == null)
        {
            return this.SetFacilities(shopSetted);
        }
        else
        {
            return this.SetLayout(shopSetted);
        }
    }

    /// <summary>
    /// Splits dummies into those set from stock and those to be bought. The whole purchase uses the
    /// currency of the first purchase entry.
    /// </summary>
    private Promise<Unit> SetFacilities(bool isBuyOnly)
    {
        // 通常施設
        var setList = this.provisionalFacilities.Where(i => !i.isPurchasePlan).Select(i => i.facility).ToList();
        // ショップで購入する施設
        var buyList = this.provisionalFacilities.Where(i => i.isPurchasePlan).Select(i => i.facility).ToList();
        bool isCrystal = buyList.Count > 0 ? this.provisionalFacilities.Where(i => i.isPurchasePlan).First().isCrystal : false;

        var shop = IngameController.Instance.IngameUIRoot.Shop;
        Promise<List<FacilityModel>> setPromise = null;
        Promise<List<FacilityModel>> buyPromise = null;

        if (setList.Count > 0)
        {
            // Returned models are paired by index with setList. Then any model without an id, or
            // with an id of zero or more, throws and fails the promise.
            setPromise = shop.BulkSet(target.MstData.Id, setList).Done((setupModels) =>
            {
                for (var i = 0;i< setupModels.Count;i++)
                {
                    setList[i].Model = setupModels[i];
                }
            }).Done((setupModels) =>
            {
                setupModels.ForEach((m) =>
                {
                    if (!m.id.HasValue || m.id >= 0)
                    {
                        throw new System.Exception("Facility DragLine Generate Fail.");
                    }
                });
            });
        }

        if (buyList.Count > 0)
        {
            // Uses the same index pairing and id check as the set call. On success, the bulk price
            // for buyList.Count items is subtracted from the user's money or crystals, and a
            // falling icon shows the amount.
            buyPromise = shop.BulkBuyAndSet(target.MstData.Id, buyList, isCrystal, isBuyOnly).Done((setupModels) =>
            {
                for (var i = 0; i < setupModels.Count; i++)
                {
                    buyList[i].Model = setupModels[i];
                }
            }).Done((setupModels) =>
            {
                setupModels.ForEach((m) =>
                {
                    if (!m.id.HasValue || m.id >= 0)
                    {
                        throw new System.Exception("Facility DragLine Generate Fail.");
                    }
                });

                var mstShop = MstShop.FindByFacilityID(target.MstData.Id);

                if (isCrystal)
                {
                    int costSum = ShopDecorator.CalcBulkCrystalPrice(buyList.Count, mstShop);
                    SingletonBehaviour<IconLauncher>.Instance.CreateFallCrystalIcon(Vector3.zero, -costSum);
                    Game.User.Crystal -= costSum;
                }
                else {
                    int costSum = ShopDecorator.CalcBulkMoneyPrice(buyList.Count, mstShop);
                    SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -costSum);
                    Game.User.Money -= costSum;
                }
            });
        }

        // A missing step becomes an already resolved promise, so the chain below can wait on both
        // unconditionally.
        setPromise = setPromise != null ? setPromise : new ResolvedPromise<List<FacilityModel>>(null);
        buyPromise = buyPromise != null ? buyPromise : new ResolvedPromise<List<FacilityModel>>(null);

        // Input stays locked from the request until the final step; it is unlocked on success or
        // failure.
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
        // Both shop calls were made above; the chain only waits on their promises in turn. It then
        // drops entries whose facility is gone, ends movement, stores each model through
        // SetToCollection and restores the views.
        return new ResolvedPromise<Unit>(Unit.Default).Then(_ => setPromise).Then(_ => buyPromise)
            .Done(_ =>
            {
                // nullになったデータは削除してしまう。
                this.provisionalFacilities.RemoveAll(i => i.facility == null);
            })
            .Done(_ =>
            {
                this.provisionalFacilities.ForEach(f => f.facility.MoveEnd());
            })
            .Done(_ =>
            {
                this.provisionalFacilities.ForEach(f =>
                {
                    // Storyの場合は単純にストックに格納して、Ingameの場合は設置状態に戻す
                    SingletonBehaviour<FacilityManager>.Instance.SetToCollection(f.facility.Model);
                });
            })
            .Done(_ =>
            {
                this.provisionalFacilities.ForEach(f => f.facility.Restore(false));
            })
            .Done(_ =>
            {
                SingletonBehaviour<UIManager>.Instance.Unlock();
            })
            .Fail(_ => SingletonBehaviour<UIManager>.Instance.Unlock())
            .AsUnit()
            .AddTo(SingletonBehaviour<FacilityManager>.Instance);
    }

    /// <summary>
    /// Layout edit path: dummies not being bought already carry stocked ids, so only purchases go
    /// to the shop, through BulkBuy. Only the returned id is copied into each existing model, and
    /// payment is deducted as in SetFacilities.
    /// </summary>
    private Promise<Unit> SetLayout(bool isBuyOnly)
    {
        // ショップで購入する施設
        var buyList = this.provisionalFacilities.Where(i => i.isPurchasePlan).Select(i => i.facility).ToList();
        bool isCrystal = buyList.Count > 0 ? this.provisionalFacilities.Where(i => i.isPurchasePlan).First().isCrystal : false;

        var shop = IngameController.Instance.IngameUIRoot.Shop;
        Promise<List<FacilityModel>> buyPromise = null;

        if (buyList.Count > 0)
        {
            buyPromise = shop.BulkBuy(target.MstData.Id, buyList, isCrystal, isBuyOnly).Done((setupModels) =>
            {
                for (var i = 0; i < setupModels.Count; i++)
                {
                    buyList[i].Model.id = setupModels[i].id;
                }
            }).Done((setupModels) =>
            {
                setupModels.ForEach((m) =>
                {
                    if (!m.id.HasValue || m.id >= 0)
                    {
                        throw new System.Exception("Facility DragLine Generate Fail.");
                    }
                });

                var mstShop = MstShop.FindByFacilityID(target.MstData.Id);

                if (isCrystal)
                {
                    int costSum = ShopDecorator.CalcBulkCrystalPrice(buyList.Count, mstShop);
                    SingletonBehaviour<IconLauncher>.Instance.CreateFallCrystalIcon(Vector3.zero, -costSum);
                    Game.User.Crystal -= costSum;
                }
                else {
                    int costSum = ShopDecorator.CalcBulkMoneyPrice(buyList.Count, mstShop);
                    SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -costSum);
                    Game.User.Money -= costSum;
                }
            });
        }

        buyPromise = buyPromise != null ? buyPromise : new ResolvedPromise<List<FacilityModel>>(null);
        return new ResolvedPromise<Unit>(Unit.Default)
            .Then(_ => buyPromise)
            .Done(_ =>
            {
                // nullになったデータは削除してしまう。
                this.provisionalFacilities.RemoveAll(i => i.facility == null);
            })
            .Done(_ =>
            {
                // Each remaining dummy's id, facility type, position and direction are written to
                // the edited layout, then its movement ends and its land contents are restored.
                for (var i = 0; i < this.provisionalFacilities.Count;i++)
                {
                    var f = this.provisionalFacilities[i];

                    // レイアウトごとの施設情報に反映しておく
                    IngameController.Layout.UpdatePosition(f.facility.Model.Id, f.facility.MstData.Id, f.facility.Model.U, f.facility.Model.V, f.facility.Model.direction);

                    f.facility.MoveEnd();

                    // 土地の中身だけ戻す
                    f.facility.Restore(layoutEdit:true);
                }
            })
            .AsUnit()
            .AddTo(SingletonBehaviour<FacilityManager>.Instance);
    }
    #endregion
}
