/*
 * Holds a record of helping one friend's business request, with a trophy level, avatar and OB
 * flag. It claims the resulting points through the API.
 */
using UnityEngine;
using UniPromise;

public class BusinessRequestHelperModel : BaseModel
{
    public enum Trophy
    {
        Nothing, // 何も無し
        Silver,
        Gold
    }

    public struct Point {
        public int money;
        public int rankPoint;
        public int expPoint;
        public int businessPoint;
        public int gainedFriendSupportPoint;
        public int resultFriendSupportPoint;
    }

    public int friendBusinessRequestId;
    public int userId;
    public string userName;
    public Trophy trophy;
    public AvatarModel avatar;
    public bool received;
    public bool obFlg;

    public AvatarModel Avatar {
        get {
            // A missing avatar is replaced on each read by DummyAvatarModelFactory.Butler(), so
            // the stored field stays null.
            return avatar == null ? DummyAvatarModelFactory.Butler() : avatar;
        }
    }

    //=== API ===========================

    /// 友達のビジネスのヘルプを受け取る
    public Promise<Point> Receive() {
        // received is set before the request, so it stays true even if the call fails. The request
        // uses this record's own id.
        received = true;
        return Api.BusinessApi.ReceiveHelperModelPoint(id);
    }
}
