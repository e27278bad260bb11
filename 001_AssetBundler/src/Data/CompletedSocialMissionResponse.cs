using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// クリアした応援ミッションID一覧
    /// </summary>
    public class CompletedSocialMissionResponse
    {
        /// <summary>
        /// クリアした応援ミッションID一覧
        /// </summary>
        public List<int> completedSocialMissions;
    }
}
