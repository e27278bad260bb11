namespace Data
{
    /// <summary>
    /// ユーザー時間情報
    /// </summary>
    public class UserTimer
    {
        /// <summary>
        /// 最終採集日時
        /// </summary>
        public GameTime lastAdoptedAt;

        /// <summary>
        /// 自宅拡張終了日時
        /// </summary>
        public GameTime? houseExpandUntil;
    }
}
