namespace Anaqsim
{
    /// <summary>One river reach read from pasted text, as typed, until it is copied into a river-lines row.</summary>
    public class RiverData
    {
        public string Label, Domain, StageS, StageE, ConductS, ConductE, SedbaseS, SedbaseE, Coords;
        public int Parameters;
        public bool DriesUp;

        public RiverData(string label, string domain, int parameters, bool driesUp, string stageS, string stageE, string conductS, string conductE, string sedbaseS, string sedbaseE, string coords)
        {
            Label = label;
            Domain = domain;
            Parameters = parameters;
            DriesUp = driesUp;
            StageS = stageS;
            StageE = stageE;
            ConductS = conductS;
            ConductE = conductE;
            SedbaseS = sedbaseS;
            SedbaseE = sedbaseE;
            Coords = coords;
        }
    }
}
