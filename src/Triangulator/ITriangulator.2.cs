/*
 * Contract for triangulating a width by height area, with Template and Graph as write-only inputs.
 */
using System.Collections.Generic;

namespace Img4Dat.Triangulator {
    public interface ITriangulator {
        Template Template { set; }
        Graph Graph       { set; }

        List<Triangle> Triangulate(int width, int height);
    }
}
