/*
 * Room event that always marks itself as coming from the server.
 */
namespace SocketIO
{
    public class ClosedRoomSocketEvent : SocketEvent
    {
        public ClosedRoomSocketEvent()
        {
            from = From.Server;
        }
    }
}
