/*
 * Base for room events that carry the room's member ids in userIds.
 */
using System.Collections.Generic;

namespace SocketIO
{
    public class RoomSocketEvent : SocketEvent
    {
        public List<int> userIds;

        public RoomSocketEvent() : base() { }
        public RoomSocketEvent(int senderId) : base(senderId) { }
    }
}
