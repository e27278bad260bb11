/*
 * Leave event. The copy constructor keeps only the sender and origin, which is how any server
 * message becomes a leave.
 */
namespace SocketIO
{
    public class LeftRoomSocketEvent : SocketEvent
    {
        public LeftRoomSocketEvent() : base() { }
        public LeftRoomSocketEvent(int senderId) : base(senderId) { }

        public LeftRoomSocketEvent(SocketEvent message)
        {
            from = message.from;
            senderId = message.senderId;
        }
    }
}
