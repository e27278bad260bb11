/*
 * Describes a sale by its start, end and inflame times plus an active flag. Each property reads
 * the current GameTime at the moment it is accessed, so the results change as time passes.
 */
using System;

namespace Model {
    public class TimeSale {

        public GameTime startAt;
        public GameTime endAt;
        public GameTime inflameAt;
        public Boolean active;
    
		public bool IsActive {
	        get {
				var now = GameTime.Now;
				// Both ends are inclusive, and the active flag must also be set.
				return this.active && (this.startAt <= now && now <= this.endAt);
			}
		}

		public bool IsInflameTime { get{ return GameTime.Now >= this.inflameAt; } }

        public int RemainTime {
            get {
                return GameTimeHelper.SubtractSeconds(this.endAt, GameTime.Now);
            }
        }
    
        public string RemainingTimeToString() {
            return GameTimeHelper.GetHHMMSSTimeText(this.RemainTime, true);
        }
        
        /// <summary>
        /// Wraps the text as "[code]text[-]", with the code in brackets first and "[-]" after the
        /// text.
        /// </summary>
        public string RemainingTimeToString(string colorCode) {
            return string.Format("[{0}]{1}[-]", colorCode, this.RemainingTimeToString());
        }

    }
    
}
