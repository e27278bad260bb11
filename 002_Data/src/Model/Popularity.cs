/*
 * Holds a user's social counters as public fields and derives two totals from them.
 * PopularityValue sums friends, bookmarks and visitors only, and ReceivedFriendRequestCount sums
 * the game and real request counters.
 */
using UnityEngine;

namespace Model
{
    public class Popularity
    {
        public int friendCount = 0;
        public int bookmarkedCount = 0;
        public int visitorCount = 0;
        public int receivedGameFriendRequestCount = 0;
        public int receivedRealFriendRequestCount = 0;
        public int unreadLetterCount = 0;

        public int PopularityValue
        {
            get { return (this.friendCount + this.bookmarkedCount + this.visitorCount); }
        }

        public int ReceivedFriendRequestCount
        {
            get { return (this.receivedGameFriendRequestCount + this.receivedRealFriendRequestCount); }
        }

        /// <summary>
        /// Stops at zero, so a call with no pending game requests leaves the counter unchanged
        /// rather than negative.
        /// </summary>
        public void DecrementGameFriendRequestCount()
        {
            if (this.receivedGameFriendRequestCount > 0)
            {
                --this.receivedGameFriendRequestCount;
            }
        }

        public void DecrementRealFriendRequestCount()
        {
            if (this.receivedRealFriendRequestCount > 0)
            {
                --this.receivedRealFriendRequestCount;
            }
        }
    }
}
