/*
 * Builds the typhoon list from raw data, wrapping each record in an AgTyphoon.
 */
using System.Collections.Generic;
using System.Linq;


namespace Model {
    public class Ag
    {
        public Ag(Data.Ag data) {
            Typhoons = data.typhoons.Select(d => new AgTyphoon(d)).ToList();
        }
        public List<AgTyphoon> Typhoons { get; protected set; }
    }
}
