/*
 * Wraps a proposal-reject message row, exposing its ID, text and whether its category makes it
 * selectable, plus a lookup by ID in the shared master list.
 */
namespace Model
{
    public class MstProposalRejectMessage : IIdentifiedModel
    {
        Data.MstProposalRejectMessage data;

        public MstProposalRejectMessage(Data.MstProposalRejectMessage data)
        {
            this.data = data;
        }

        public int Id {
            get { return this.data.id; }
        }

        public string Message {
            get { return this.data.message; }
        }

        public bool IsSelectable {
            // Selectable gives true; Marry, or any other stored category value, gives false.
            get { return this.data.category == Categories.Selectable; }
        }

        public static MstProposalRejectMessage FindByID(int id)
        {
            return Game.Mst.ProposalRejectMessages.FindById(id);
        }

        public enum Categories
        {
            Selectable = 0,
            Marry = 1,
        }
    }
}
