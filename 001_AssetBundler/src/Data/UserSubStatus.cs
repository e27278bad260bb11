namespace Data
{
	/// <summary>
	/// Unset flags read false and unset counts read zero, so missing fields look like negative
	/// answers.
	/// </summary>
	public class UserSubStatus
	{
		public int universityTopCount;

        /// <summary>
        /// 設置容量
        /// </summary>
		public int layoutCapacity;

        /// <summary>
        /// 今日初めて相手に「えらい」をしたかどうか
        /// </summary>
        public bool praisable;

        /// <summary>
        /// ユーザーがお手伝いいで存在するかどうか
        /// </summary>
        public bool existTutor;

        /// <summary>
        /// ユーザーがこどもとなって存在しているかどうか
        /// </summary>
        public bool existChild;

        /// <summary>
        /// 応援ミッション出現可能かどうか
        /// </summary>
        public bool appearSocialMission;
	}
}
