/*
 * Takes a template and a graph through setters, then returns triangles for a width-by-height area.
 */
using System.Collections.Generic;

namespace Img4Dat.Triangulator;

public interface ITriangulator
{
    Template Template { set; }
    Graph Graph { set; }
    List<Triangle> Triangulate(int width, int height);
}
