/*
 * Harbor data: an operational time, plus regular and event costume pattern lineups.
 */
namespace Data
{
    public struct Harbor
    {
        public GameTime operationalAt;
        public CostumePatternLineupModel[] costumePatternLineups;
        public CostumePatternLineupModel[] costumePatternLineupsForEvt;
        public EvtCostumePatternLineup evtCostumePatternLineup;
    }
}
