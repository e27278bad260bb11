/*
 * Room event that adds nothing to the member list it inherits.
 */
namespace SocketIO
{
    public class DisconnectedRoomSocketEvent : RoomSocketEvent
    {
        public DisconnectedRoomSocketEvent() : base() { }
    }
}
