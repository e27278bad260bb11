/*
 * Lock event whose userIds lists the permitted members. The two-argument constructor stores the
 * given list itself, not a copy.
 */
using System.Collections.Generic;

namespace SocketIO
{
    public class LockedRoomSocketEvent : RoomSocketEvent
    {
        public LockedRoomSocketEvent() : base() { }
        public LockedRoomSocketEvent(int senderId) : base(senderId) { }
        public LockedRoomSocketEvent(int senderId, List<int> permittedUserIds) : base(senderId)
        {
            userIds = permittedUserIds;
        }
    }
}
