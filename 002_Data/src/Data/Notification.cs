/*
 * Flat set of notification switches: silentFlg with silentStartHour and silentEndHour, then one
 * bool per notification kind. Every field is a plain value type that defaults to false or zero, so
 * a new Notification() has all notifications off.
 */
namespace Data
{
    public struct Notification
    {
        public bool silentFlg;
        /// <summary>
        /// The hours are plain ints, and nothing here enforces a range.
        /// </summary>
        public int silentStartHour;
        public int silentEndHour;
        public bool information;
        public bool birth;
        public bool facilityBuilt;
        public bool kingOrder;
        public bool princessOrder;
        public bool cart;
        public bool school;
        public bool voyageEvent;
        public bool voyageArrival;
        public bool voyageImpossible;
        public bool mine;
        public bool mountain;
        public bool sea;
        public bool parade;
        public bool business;
        public bool ship;
        public bool exam;
        public bool graduate;
        public bool nursery;
        public bool tutor;
        public bool treeFacility;
        public bool crops;
        public bool egg;
        public bool milk;
        public bool wool;
        public bool manufacturer;
    }
}
