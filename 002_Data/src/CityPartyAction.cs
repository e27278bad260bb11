/*
 * Wraps the city-party trade ship requests for one user, each forwarding to TradeShipCityPartyApi
 * and returning its promise. Candidates and ProposeWithRing also change the user's trade ship
 * state: the first records the avatar as participating and refreshes the party expiry, the second
 * drops the ring's container and rewrites the product containers from the rest.
 */
using UniRx;
using UniLinq;
using Api;
using System.Collections.Generic;

// 土地へ移動
public class CityPartyAction
{
	UserModel user;
	public CityPartyAction (UserModel user)
	{
		this.user = user;
	}

	//等価交換の候補者を取得
	public UniPromise.Promise<Data.CityPartyCandidatesReward> Candidates(int avatarId, int age, bool withCrystal, bool isAfterLoad = false)
	{
		return TradeShipCityPartyApi.Candidates(avatarId, age, withCrystal).Done(r => {
			// When isAfterLoad is true the local bookkeeping is skipped, so the avatar id is not
			// added to the participants a second time.
			if(!isAfterLoad){
				// The id list is created before the first Add, since adding to a null list would
				// throw.
				if(user.TradeShip.CurrentCityParty.ParticipatedAvatarIds == null){
					user.TradeShip.CurrentCityParty.CreateOrClearParticipatedAvatars();
				}
				user.TradeShip.CurrentCityParty.ParticipatedAvatarIds.Add( avatarId );
				user.TradeShip.CurrentCityParty.UpdateExpiresAt(r.expiresAt);
			}
		});
	}

	//等価交換
	public UniPromise.Promise<AvatarModel> Propose(string hashCode)
	{
		return TradeShipCityPartyApi.Propose(hashCode);
	}

	public UniPromise.Promise<AvatarModel> ProposeWithCrystal(string hashCode)
	{
		return TradeShipCityPartyApi.ProposeWithCrystal(hashCode);
	}

	public UniPromise.Promise<AvatarModel> ProposeWithRing(string hashCode, Model.MstItem item)
	{
        List<TradeShipProductContainerModel> tempList = user.TradeShip.ProductContainers;
        // Find yields null when no container holds this item; Remove then matches nothing and the
        // list keeps its contents.
        TradeShipProductContainerModel container = tempList.Find(c => c.MstItem.Id == item.Id);
        tempList.Remove(container);
        return TradeShipCityPartyApi.ProposeWithRing(hashCode).Done(_ =>{
            user.TradeShip.UpdateProductContainers(tempList.Select(c => c.Data).ToList());
        });
	}

	//リングを所持している場合は複数候補から結婚を申し込まれる。
	//どの候補からも申し込まれない場合はエラー！
	//その候補たちを拒否する通信
	public UniPromise.Promise<Unit> RejectCandidates()
	{
        return TradeShipCityPartyApi.RejectCandidates();
	}
}
