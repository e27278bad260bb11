namespace Data
{
    /// <summary>
    /// ユーザー関係性情報
    /// </summary>
    public class UserRelationship
    {
        /// <summary>
        /// 双方の同意があるか
        /// </summary>
        public bool isRealFriend;

        /// <summary>
        /// 仮フレンド状態か
        /// </summary>
        public bool isGameFriend;

        /// <summary>
        /// なかよしゲージ（上ユーザー関係性情報の場合はなかよし度）
        /// </summary>
        public bool isRelation;

        /// <summary>
        /// お気に入り登録されているか
        /// </summary>
        public bool isBookmark;

        /// <summary>
        /// お気に入り登録数
        /// </summary>
        public int bookmarkCount;
    }
}
