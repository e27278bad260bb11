/*
 * Holds one numbered layout of facilities, backed by a Data.Layout record: placed positions,
 * stocked facilities, slots, and tree and animal facility entries. UpdatePosition and UpdateStock
 * edit the lists and set IsModified. Save sends positions and stocks to LayoutApi and clears that
 * flag, while Detail and ReBuild replace the whole record with the server's response. Dummy
 * layouts are built locally from a number or from saved local data, and they stop being dummies
 * once saved or copied onto. The static methods list, activate and expand layouts by number.
 */
using System.Linq;
using System.Collections.Generic;
using UniRx;
using Api;

namespace Model
{
    // MEMO アクティブ判定はサーバー側がやっているのでクライアントでアクティブ判定はしない
    public class LayoutModel : IIdentifiedModel
    {
        private Data.Layout data;

        /// <summary>
        /// Only the layout number is set, and the model is flagged as a dummy.
        /// </summary>
        public LayoutModel( int layoutNumber )
        {
            data = new Data.Layout();
            data.layoutNumber = layoutNumber;

            IsDummy = true;
        }

        public LayoutModel( Data.Layout data )
        {
            Update( data );
            IsDummy = false;
        }

        /// <summary>
        /// Takes the number and positions from local save data but sets no stocks, so IsEditable
        /// depends on what the record holds for stocks by default.
        /// </summary>
        public LayoutModel ( LayoutLocalDataController.LocalSaveData data )
        {
            this.data = new Data.Layout();
            this.data.layoutNumber = data.layoutNumber;
            this.data.positions = data.positions;

            IsDummy = true;
        }

        /// <summary>
        /// Unwraps a nullable ID, which throws InvalidOperationException if the record has none.
        /// </summary>
        public int Id { get { return this.data.id.Value; } }

        public int LayoutNumber { get { return this.data.layoutNumber; } }

        public string Name
        { 
            get { return this.data.name; }
            private set { this.data.name = value; }
        }

        private List<LayoutPosition> Positions { get { return this.data.positions; } }

        private List<LayoutStock> Stocks { get { return this.data.stocks; } }

        private List<LayoutSlot> Slots { get { return this.data.slots; } }

        private List<LayoutTreeFacility> TreeFacilities { get { return this.data.treeFacilities; } }

        private List<LayoutAnimalFacility> AnimalFacilities { get { return this.data.animalFacilities; } }

        public bool Active
        {
            get { return this.data.active; }
            private set { this.data.active = value; }
        }

        public bool Activatable { get { return this.data.activatable; } }

        /// <summary>
        /// Builds a shallow copy, so the list can change without touching the layout, but the
        /// entries are the same objects; a null positions list makes the List constructor throw.
        /// </summary>
        public List<LayoutPosition> CopiedPositions { get { return new List<LayoutPosition> (data.positions); } }

        /// <summary>
        /// Both lists must be loaded; ClearDetail and CopyTo set them to null, which makes this
        /// false.
        /// </summary>
        public bool IsEditable
        {
            get { return Positions != null && Stocks != null; }
        }

        public bool IsModified { get; private set; }

        public bool IsDummy { get; private set; }

        public Data.Layout RawData { get { return new Data.Layout(this.data); } }

        /// <summary>
        /// True when any stock is a non-decoration facility; with null stocks it is false. Save
        /// uses it to set activatable.
        /// </summary>
        public bool NeedPut
        {
            get
            {
                if (Stocks == null) { return false; }
                return Stocks.Exists( s => 
                    !MstFacility.FindByID(s.mstFacilityId).IsDecoration
                );
            }
        }

        public bool ContainsInStocks( int facilityId )
        {
            return Stocks.Exists( (s) => s.facilityId == facilityId );
        }

        public List<LayoutStock> FindStocks( int mstFacilityId )
        {
            return Stocks.Where( s => s.mstFacilityId == mstFacilityId ).ToList();
        }

        public List<LayoutSlot> FindSlots( int facilityId )
        {
            return Slots.Where( s => s.facilityId == facilityId ).ToList();
        }

        public LayoutTreeFacility FindTreeFacility( int facilityId )
        {
            return TreeFacilities.Find( t => t.facilityId == facilityId );
        }

        public LayoutAnimalFacility FindAnimalFacility( int facilityId )
        {
            return AnimalFacilities.Find( t => t.facilityId == facilityId );
        }

        private void Update( Data.Layout data )
        {
            this.data = data;
            IsModified = false;
        }

        /// <summary>
        /// Entries for the facility are first removed from both lists, so each facility appears at
        /// most once, either placed or stocked.
        /// </summary>
        public void UpdatePosition( int facilityId, int mstFacilityId, int u, int v, FacilityModel.Direction direction )
        {
            Positions.RemoveAll( p => p.facilityId == facilityId );
            Stocks.RemoveAll( s => s.facilityId == facilityId );
            
            var position = new LayoutPosition
            {
                facilityId = facilityId,
                mstFacilityId = mstFacilityId,
                u = u,
                v = v,
                direction = direction
            };

            Positions.Add( position );

            IsModified = true;
        }

        /// <summary>
        /// Mirrors UpdatePosition, moving the facility into stock.
        /// </summary>
        public void UpdateStock( int facilityId, int mstFacilityId )
        {
            Positions.RemoveAll( p => p.facilityId == facilityId );
            Stocks.RemoveAll( s => s.facilityId == facilityId );

            var stock = new LayoutStock
            {
                facilityId = facilityId,
                mstFacilityId = mstFacilityId
            };

            Stocks.Add( stock );

            IsModified = true;
        }

        /// <summary>
        /// Drops unsaved edits along with the lists and clears IsModified.
        /// </summary>
        public void ClearDetail()
        {
            this.data.positions = null;
            this.data.stocks = null;
            IsModified = false;
        }

        public bool ExistsPosition( System.Predicate<LayoutPosition> pred )
        {
            foreach ( var position in Positions ) {
                if ( pred( position ) ) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Every server record becomes a non-dummy model.
        /// </summary>
        public static UniPromise.Promise<List<LayoutModel>> Index()
        {
            return LayoutApi.Index ().Select<List<LayoutModel>> ( (l) => {
                return l.Select( (d) => new LayoutModel(d) ).ToList();
            });
        }

        public UniPromise.Promise<Unit> ChangeName( string name )
        {
            // The local name changes only after the API succeeds.
            return LayoutApi.ChangeName ( LayoutNumber, name ).Done ((_) => Name = name);
        }

        public UniPromise.Promise<Unit> Detail()
        {
            return LayoutApi.Detail( LayoutNumber ).Done( d => Update( d ) ).AsUnit ();
        }

        /// <summary>
        /// After success, a layout that still has a non-decoration facility in stock is marked not
        /// activatable, and the model is no longer a dummy.
        /// </summary>
        public UniPromise.Promise<Unit> Save()
        {
            return LayoutApi.Save( LayoutNumber, Positions, Stocks )
                .Done( _ => { IsModified = false; } )
                .Done( _ => IsDummy = false )
                .Done( _ => data.activatable = !NeedPut )
                .AsUnit ();
        }

        /// <summary>
        /// The target's lists are set to null, so it needs Detail before it can be edited; it takes
        /// this layout's activatable flag and stops being a dummy.
        /// </summary>
        public UniPromise.Promise<Unit> CopyTo( LayoutModel target )
        {
            return LayoutApi.Copy( LayoutNumber, target.LayoutNumber )
                .Done( _ => target.data.positions = null )
                .Done( _ => target.data.stocks = null )
                .Done( _ => target.data.activatable = data.activatable )
                .Done( _ => target.IsDummy = false );
        }

        /// <summary>
        /// An unknown number is rejected before any API call. On success, only models with that
        /// number become active and all others inactive.
        /// </summary>
        public static UniPromise.Promise<Unit> Activate( List<LayoutModel> list, int layoutNumber )
        {
            if ( !list.Exists( l => l.LayoutNumber == layoutNumber ) ) {
                return new UniPromise.RejectedPromise<Unit>( new System.ArgumentException( "無効なlayoutNumberです" ) );
            }
            return LayoutApi.Activate( layoutNumber ).Done( _ =>
                list.ForEach( l => l.Active = ( l.LayoutNumber == layoutNumber ) )
            );
        }

        public static UniPromise.Promise<Data.Layout> Expand( int layoutNumber )
        {
            return LayoutApi.Expand( layoutNumber );
        }

        public void ForceInactiveIfDummy ()
        {
            if (IsDummy) {
                Active = false;
            }
        }

        public UniPromise.Promise<Unit> ReBuild()
        {
            // Sends only the current positions, then replaces the whole record with the response,
            // which clears IsModified.
            return LayoutApi.ReBuild( this.LayoutNumber, this.Positions ).Done( d => Update( d ) ).AsUnit();
        }
    }
}
