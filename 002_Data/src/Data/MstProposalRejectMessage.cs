/*
 * Struct pairing an id and a category with a message text.
 */
namespace Data
{
    using Model;

    public struct MstProposalRejectMessage
    {
        public int id;
        public Model.MstProposalRejectMessage.Categories category;
        public string message;
    }
}
