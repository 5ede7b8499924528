using System.Collections.Generic;

namespace Img4Dat.GapHandler {
    public interface IGapFinder {

        /// <returns>0: No gaps, 1: Gaps found, -1: to many gaps</returns>
        int FindGaps();

        /// <summary>
        /// Same shape ReQuantize takes: pixel index to excluded palette indices.
        /// </summary>
        Dictionary<int, List<byte>> GapList { get; set; }
    }
}
