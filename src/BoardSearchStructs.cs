/*
 * Small value types that hold hint moves, orb colour tallies and combo results for board searches.
 */
using System.Collections.Generic;

public struct HintMove {
    public int DestinationRow;
    public int DestinationColumn;
}

public struct OrbColorStat {
    public OrbColor Orb;
    public int Value;
}

public struct Combo {
    public int Count;
    public List<BoardSlotHelper> Data;
}
