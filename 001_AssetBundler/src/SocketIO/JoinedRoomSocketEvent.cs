/*
 * Join event; id carries the room identifier that SocketEventHandler.Id reads.
 */
namespace SocketIO
{
    public class JoinedRoomSocketEvent : RoomSocketEvent
    {
        public int id;

        public JoinedRoomSocketEvent() : base() { }
        public JoinedRoomSocketEvent(int senderId) : base(senderId) { }
    }
}
