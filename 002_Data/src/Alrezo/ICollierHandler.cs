/*
 * Interface for reading and setting one boolean collider state flag.
 */
namespace Alrezo
{
    public interface ICollierHandler
    {
        bool GetColliderState();

        void SetColliderState(bool flg);
    }
}
