
/*
 * Wraps a letter record that may carry money, crystal, an item or a decoration, and looks up the
 * item and decoration master entries when it is built. Loading, receiving and deleting go through
 * LetterApi.
 */
namespace Model
{
    public class LetterModel : IIdentifiedModel
    {
        private Data.Letter data;

        public LetterModel( Data.Letter data )
        {
            this.data = data;
            this.MstItem = Game.Mst.Items.FindById( data.mstItemId );
            this.MstDecoration = Game.Mst.Facilities.FindById( data.mstDecorationFacilityId );
        }

        public int Id { get { return data.id; } }
        public string Title { get { return data.title; } }
        public string Message { get { return data.message; } }
        public int? Money { get { return data.money; } }
        public int? Crystal { get { return data.crystal; } }
        public MstItem MstItem { get; protected set; }
        public int? MstItemAmount { get { return data.mstItemAmount; } }
        public MstFacility MstDecoration { get; protected set; }
        public int? MstDecorationAmount { get { return data.mstDecorationFacilityAmount; } }
        public GameTime SendAt { get { return data.sendAt; } }
        /// <summary>
        /// Each Contains flag is true when the matching attachment field has a value.
        /// </summary>
        public bool ContainsMoney { get { return data.money.HasValue; } }
        public bool ContainsCrystal { get { return data.crystal.HasValue; } }
        public bool ContainsItem { get { return data.mstItemId.HasValue; } }
        public bool ContainsDecoration { get { return data.mstDecorationFacilityId.HasValue; } }
        public bool AlreadyReceived { get { return data.read; } }

        public static UniPromise.Promise<LetterModel[]> Load() {
            return LetterApi.Index();
        }

        public UniPromise.Promise<LetterModel> Receive()
        {
            // The read flag is set before the request is sent, so AlreadyReceived turns true even
            // when the request fails.
            this.data.read = true;
            return LetterApi.Receive( this );
        }

        public UniPromise.Promise<LetterModel> Destroy()
        {
            return LetterApi.Destroy( this );
        }
    }
}
