using System.Collections.Generic;

namespace Img4Dat.GapHandler;

public interface IGapFinder
{
    /// <summary>
    /// Returns with the non-corloured area
    /// 0 means there is no such. Othervice the non-colored area larger then 0
    /// The algorithm detects the <b>grouped</b> color zeros
    /// </summary>
    /// <returns></returns>
    int FindGaps();
    /// <summary>
    /// SimpleGapFinder keys this by x + y * width, one colour per entry.
    /// </summary>
    Dictionary<int, List<byte>> GapList { get; set; }
}
