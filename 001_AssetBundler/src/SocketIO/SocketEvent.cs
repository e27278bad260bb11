/*
 * Base room message holding the sender id and its origin, which defaults to Client when unset.
 */
namespace SocketIO
{
    public class SocketEvent
    {
        public int senderId;

        public From from;
        public enum From
        {
            Client,
            Server,
        }

        public SocketEvent() {}
        public SocketEvent(int senderId)
        {
            this.senderId = senderId;
        }
    }
}
