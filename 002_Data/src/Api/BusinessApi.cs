/*
 * Talks to the business-event endpoints: loading, creating, starting and completing a business,
 * polling status, buying activation and claiming MVP points. LoadOrCreate decides between keeping
 * an existing business and creating a new one, and returns a Deferred that it resolves itself.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class BusinessApi : ServerApi {
		static readonly string basePath = "/api/businesses";
		/// <summary>
		/// ビジネス読み込み
		/// 存在しなければ作成する
		/// </summary>
		public static Promise<BusinessModel> LoadOrCreate(UserModel user, bool isHome) {
			var deferred = new Deferred<BusinessModel>();
            
            // ひと夏のビジネスイベントにIDパスキーとなる項目がExistの場合はAPI叩く
			if (EvtBusiness.Exist) {
				var param = new WWWForm ();
				param.AddField ("user_id", user.Id);
				Get<BusinessModel>(basePath, param).Done(model => {
					// At home, with the event active and starts left, a new or finished business
					// is replaced: RemainStartCount 2 with state Finished posts Create and
					// resolves with its result.
					if (isHome && EvtBusiness.Current.IsActive && model.RemainStartCount > 0 && 
						(model.IsNew || model.state == BusinessModel.State.Finished)) {
						Create().Done(model2 => deferred.Resolve(model2));
					} else {
						// Only a business that is kept gets AddEmptyFriendRequests; a newly
						// created one is resolved as returned.
						model.AddEmptyFriendRequests();
						deferred.Resolve(model);
					}
				}).Conflict(d => {
					deferred.Resolve(new BusinessModel()); // モデルはインスタンス化しておかないとエラー
				});
			} else {
                  // Without the event the promise resolves with null on the main thread, so
                  // callers must handle a null model.
                  UniRx.Scheduler.MainThread.Schedule(() => 
                  {
                      deferred.Resolve(null);
                  });
            }
			return deferred;
		}
		/// <summary>
		/// ビジネス作成
		/// </summary>
		public static Promise<BusinessModel> Create() {
			return Post<BusinessModel>(basePath);
		}
		/// <summary>
		/// ビジネス取得
		/// （フレンド向けの情報を取得する）
		/// </summary>
		public static Promise<BusinessModel> Index(int userId) {
			// Same request as the first step of LoadOrCreate, without the create decision or the
			// friend-request padding.
			var param = new WWWForm ();
			param.AddField ("user_id", userId);
			return Get<BusinessModel>(basePath, param);
		}
		/// <summary>
		/// フレンドビジネスヘルパー取得
		/// </summary>
		public static Promise<BusinessModel> FriendDispatchers(int businessId) {
			var param = new WWWForm ();
			param.AddField ("business_id", businessId);
			return Get<BusinessModel>(MakePath(basePath, "friend_requests"), param);
		}

		/// <summary>
		/// ステータス確認
		/// </summary>
		public static Promise<Data.BusinessPolling> Polling() {
			return Get<Data.BusinessPolling>(basePath + "/polling");
		}
		/// <summary>
		/// ビジネス開始
		/// </summary>
		public static Promise<BusinessModel> Start(BusinessModel business) {
			return Patch<BusinessModel>(MakePath(basePath, business.id, "start"));
		}
		/// <summary>
		/// ビジネス完了
		/// </summary>
		public static Promise<BusinessModel> Complete(BusinessModel business) {
			return Patch<BusinessModel>(MakePath(basePath, business.id, "complete"));
		}

		/// <summary>
		/// 金で購入
		/// </summary>
		public static Promise<Unit> ActivateWithMoney() {
			return Post(MakePath(basePath, "create_with_money")).AsUnit();
		}
		/// <summary>
		/// 結晶で購入
		/// </summary>
		public static Promise<Unit> ActivateWithCrystal() {
			return Post(MakePath(basePath, "create_with_crystal")).AsUnit();
		}

        /// <summary>
        /// ビジネスMVP受け取り
        /// </summary>
        public static Promise<BusinessRequestHelperModel.Point> ReceiveHelperModelPoint(int? helperId) {
            var param = new WWWForm();
            // The helper id goes both into the form and into the path, so helperId 7 gives
            // /api/businesses/mvps/7/receive.
            param.AddField("helper_id", helperId.ToString());

            var path = basePath + "/mvps";
            path = string.Format("{0}/{1}/receive", path, helperId);

            return Patch<BusinessRequestHelperModel.Point>(path, param);
        }
    }
}
