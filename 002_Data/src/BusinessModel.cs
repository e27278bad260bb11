/*
 * Holds a user's business: its dispatch state, own and friend request lists, helper records and
 * average rewards. It derives totals and counts from these values. Friend requests are kept as
 * slots keyed by displayNumber and re-sorted by it after insertion. Static methods wrap API
 * promises. Complete, the Activate methods and Finish set state locally among Ready, Completed and
 * Finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;

public class BusinessModel : BaseModel {
    public struct Point {
        public int avgMoney;
        public int avgRankPoint;
        public int avgExpPoint;
        public int avgBusinessPoint;
    }

    public enum State {
        Ready, // 派遣可能
        Dispatched, // 派遣済み。終了予定時刻を過ぎていない
        Completed, // 派遣終了
        Finished // 完了状態が確認済みの状態
    }

    // === PROPERTIES ===
    public readonly static int maxRequestCount = 10;

    public int userId;
    public State state;
    public int startCount;
    public GameTime? startAt;
    public GameTime? endAt;
    public GameTime createdAt;
    public Point avgReward;
    public int maxObCount;

    /// 自身に派遣されているビジネス依頼
    public List<BusinessRequestModel> businessRequests = new List<BusinessRequestModel>();

    /// 友達が派遣されているビジネス依頼
    public List<BusinessRequestModel> friendBusinessRequests = new List<BusinessRequestModel>();

    /// 友達のビジネスを助けた時の記録
    public List<BusinessRequestHelperModel> myHelpers = new List<BusinessRequestHelperModel>();

    /// マンネリ判定アバター
    public List<int> manneriAvatarIds = new List<int>();

    private int selectingRequestDisplayNumber;
    public int SelectingRequestDisplayNumber {
        get {
            return selectingRequestDisplayNumber;
        }
        set {
            selectingRequestDisplayNumber = value;
        }
    }

    public GameTime LastRequestEndAt {
        get {
            // The scan starts from the first own request's end time, or the default time if
            // there is no own request or it has none. It then keeps the latest end
            // time among own and friend requests.
            var result = businessRequests.Count > 0 ? businessRequests[0].endAt.GetValueOrDefault() : default(GameTime);
            foreach (var model in UniteRequests) {
                if (model.endAt == null) continue;
                if (model.endAt != null && result < model.endAt) {
                    result = model.endAt.Value;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Scales each average by the number of assigned avatars across own and friend requests. For
    /// example, avgMoney 100 with 3 assigned avatars gives 300, and with no avatars every field is
    /// 0.
    /// </summary>
    public Point Rewards {
        get {
            var result = avgReward;
            var count = AssignedAvatars.Count;
            result.avgBusinessPoint *= count;
            result.avgMoney *= count;
            result.avgExpPoint *= count;
            result.avgRankPoint *= count;
            return result;
        }
    }
    public int CurrentMaxCount {
        get {
            // Only OB-flagged assignments count against maxObCount: maxObCount 3 with 1 flagged
            // assignment leaves 2. The result is not clamped, so it can drop below zero.
            return maxObCount - AssignedOBAvatars.Count;
        }
    }
    public int RemainStartCount {
        get {
            var max = EvtBusiness.Current.dailyBusinessStartCount;

            // Clamp keeps the remainder within 0 to max. With max 3, startCount 5 gives 0 and
            // startCount 1 gives 2.
            var remain = Mathf.Clamp(max - startCount, 0, max);
            if (state == State.Ready) {
                // A Ready business counts one extra start.
                remain += 1;
            }

            // For a new model the reset check below is skipped, and the Ready bonus stays.
            if (IsNew) {
                return remain;
            }

            // Once ResetedAt has passed, the count restarts from max, replacing the Ready bonus.
            // It is lowered by one if the business started at or after
            // GameTimeHelper.BeginningOfDay(0), so max 3 with such a start gives 2.
            if (IsResetedRemainStartCount) {
                remain = max;

                if (startAt != null && GameTimeHelper.BeginningOfDay(0) <= startAt.Value) {
                    remain -= 1;
                }
            }

            return remain;
        }
    }

    public GameTime ResetedAt {
        get {
            // Takes the date part of createdAt one day later, paired with GameTime.BaseTime's
            // offset. For example, a business created at 15:00 resets at 00:00 the next day.
            return new GameTime(new DateTimeOffset(createdAt.AddDays(1).Date, GameTime.BaseTime.Offset));
        }
    }

    private bool IsResetedRemainStartCount {
        get {
            var resetedAt = ResetedAt;
            return resetedAt <= GameTime.Now;
        }
    }

    ///　自身の派遣中と友達の派遣中を結合
    public List<BusinessRequestModel> UniteRequests {
        get {
            // Builds a new list on each read, with own requests first. Changing this list doesn't
            // change businessRequests or friendBusinessRequests.
            var records = new List<BusinessRequestModel>(businessRequests);
            records.AddRange(friendBusinessRequests);
            return records;
        }
    }

    public List<AvatarModel> AssignedAvatars {
        get {
            var avatars = new List<AvatarModel>();
            foreach (var request in UniteRequests) {
                // Requests without an avatar are skipped, so this count can be lower than the
                // number of requests.
                if (request.Avatar != null) {
                    avatars.Add(request.Avatar);
                }
            }

            return avatars;
        }
    }

    public List<AvatarModel> AssignedOBAvatars {
        get {
            var avatars = new List<AvatarModel>();
            foreach (var request in UniteRequests) {
                if (request.Avatar != null && request.obFlg) {
                    avatars.Add(request.Avatar);
                }
            }

            return avatars;
        }
    }

    /// 終了した友達リクエストの一覧
    public List<BusinessRequestModel> EndedFriendRequest {
        get {
            var result = new List<BusinessRequestModel>();
            foreach (var model in friendBusinessRequests) {
                if (model.IsCompleted) {
                    result.Add(model);
                }
            }

            return result;
        }
    }

    public bool IsDispatching {
        get {
            // Needs a known endAt still in the future, so a Dispatched business reads false once
            // its end time has passed.
            return state == State.Dispatched && endAt != null && GameTime.Now < endAt;
        }
    }

    public bool IsDispatchable {
        get {
            if (state != State.Ready) return false;
            // TrueForAll is true on an empty list, so a Ready business with no own requests counts
            // as dispatchable.
            return businessRequests.TrueForAll(r => r.Avatar != null);
        }
    }

    public void ResetBusinessRequest(BusinessRequestModel requestModel) {
        // An own request with the same id is replaced at its existing index. Otherwise the model
        // is treated as a friend request: it replaces the matching slot, then the slots are
        // re-sorted.
        var current = businessRequests.Find(request => request.id == requestModel.id);

        if (current != null) {
            var index = businessRequests.FindIndex(request => request.id == current.id);
            businessRequests.RemoveAt(index);
            businessRequests.Insert(index, requestModel);
        } else {
            RemoveAllExistsFriendBusinessRequests(requestModel);
            friendBusinessRequests.Add(requestModel);
            SortByDisplayNumberFriendRequests();
        }
    }

    public void RemoveAllExistsFriendBusinessRequests(BusinessRequestModel requestModel) {
        // index holds the number of entries removed by id. Only when none matched are slots with
        // the same displayNumber removed. This lets the model take over a slot whose id differs,
        // such as one made by FindOrCreateFriendBusinessRequest.
        var index = friendBusinessRequests.RemoveAll(request => request.id == requestModel.id);
        if (index <= 0) {
            friendBusinessRequests.RemoveAll(request => request.displayNumber == requestModel.displayNumber);
        }
    }

    public void ResetMyHelper(BusinessRequestModel request, BusinessRequestHelperModel helperModel) {
        // Records tied to request.id are dropped before helperModel is appended at the end.
        myHelpers.RemoveAll(h => h.friendBusinessRequestId == request.id);
        myHelpers.Add(helperModel);
    }

    /// 友達のビジネスのデフォルトのモデル
    public void AddEmptyFriendRequests() {
        // Friend slots fill what own requests leave of maxRequestCount: 3 own requests ensure
        // slots 0 to 6. Existing slots with those numbers are kept. With 10 or more own requests,
        // the loop doesn't run.
        var count = maxRequestCount - businessRequests.Count;
        for (var index = 0; index < count; index++) {
            FindOrCreateFriendBusinessRequest(index);
        }

        SortByDisplayNumberFriendRequests();
    }

    /// 友達ビジネスのモデルを表示番号でソート
    public void SortByDisplayNumberFriendRequests() {
        // Sorts by ascending displayNumber. List.Sort is not stable, so entries with equal numbers
        // may change order.
        friendBusinessRequests.Sort((a, b) => a.displayNumber - b.displayNumber);
    }

    public BusinessRequestModel FindOrCreateFriendBusinessRequest(int index) {
        // Matches by displayNumber only. A new slot gets only displayNumber set and is appended
        // unsorted.
        var record = friendBusinessRequests.Find(r => r.displayNumber == index);
        if (record == null) {
            record = new BusinessRequestModel();
            record.displayNumber = index;
            friendBusinessRequests.Add(record);
        }

        return record;
    }

    // === API ===========================

    /// ビジネス情報取得（仕様により、ビジネスが存在しない場合、自動的に生成してから返します）
    public static Promise<BusinessModel> LoadOrCreate(UserModel user, bool isHome) {
        return Api.BusinessApi.LoadOrCreate(user, isHome);
    }

    /// ビジネスの取得
    public static Promise<BusinessModel> Index(int userId) {
        return Api.BusinessApi.Index(userId);
    }

    /// ビジネスを作成
    public static Promise<BusinessModel> Create() {
        return Api.BusinessApi.Create();
    }

    public static Promise<BusinessModel> FriendDispatchers(int businessId) {
        return Api.BusinessApi.FriendDispatchers(businessId)
            .Done(b => {
                // Each loaded business is padded with empty friend slots before the promise is
                // handed back.
                b.AddEmptyFriendRequests();
            });
    }

    /// ビジネスのポーリング
    public static Promise<Data.BusinessPolling> Polling() {
        return Api.BusinessApi.Polling();
    }

    /// ビジネス開始
    public Promise<BusinessModel> Start() {
        return Api.BusinessApi.Start(this);
    }

    /// ビジネス完了
    public Promise<BusinessModel> Complete() {
        // State becomes Completed before the request is sent, and nothing here reverts it if the
        // call fails.
        state = State.Completed;
        return Api.BusinessApi.Complete(this);
    }

    /// 起動 - マネー
    public Promise<Unit> ActivateWithMoney() {
        return Api.BusinessApi.ActivateWithMoney()
                .Done(_ => {
                    // Unlike Complete, state changes only in the success callback.
                    state = State.Ready;
                });
    }

    /// 起動 - クリスタル
    public Promise<Unit> ActivateWithCrystal() {
        return Api.BusinessApi.ActivateWithCrystal()
                .Done(_ => {
                    state = State.Ready;
                });
    }

    public void Finish() {
        // Changes local state only; no API call is made.
        state = State.Finished;
    }
}
