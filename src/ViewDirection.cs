using System.Globalization;

namespace Img4Dat;

/// <summary>
/// The side from which a template is seen. A template's points keep plane coordinates (right and
/// downward on the screen) and a depth along the view; this turns LDraw coordinates into those and
/// back. Each view is a rotation, so a pattern seen from its side is not mirrored.
/// </summary>
public sealed class ViewDirection
{
    /// <summary>Looking at the front (-Z) side: x right, y down, z the depth.</summary>
    public static readonly ViewDirection Front = new ViewDirection("front");

    /// <summary>Looking down from above: x right, the front edge at the bottom, y the depth.</summary>
    public static readonly ViewDirection Top = new ViewDirection("top");

    /// <summary>Looking at the right (+X) side: z right, y down, x the depth.</summary>
    public static readonly ViewDirection Right = new ViewDirection("right side");

    /// <summary>Looking at the back (+Z) side: -x right, y down, -z the depth.</summary>
    public static readonly ViewDirection Back = new ViewDirection("back");

    /// <summary>Looking up from below: x right, the front edge at the top, -y the depth.</summary>
    public static readonly ViewDirection Bottom = new ViewDirection("bottom");

    /// <summary>Looking at the left (-X) side: -z right, y down, -x the depth.</summary>
    public static readonly ViewDirection Left = new ViewDirection("left side");

    private readonly string name;

    private ViewDirection(string name)
    {
        this.name = name;
    }

    public bool IsFront => this == Front;

    public string Describe() => name;

    /// <summary>
    /// The view from the side that the triangles face, the side from which they are seen
    /// counter-clockwise, as LDraw parts wind them: the LDraw axis, with its sign, along which the
    /// sum of their normals is longest. On a tie the front or back view wins, then the top or
    /// bottom view; with no triangles, the front view.
    /// </summary>
    public static ViewDirection Facing(IEnumerable<(float X, float Y, float Z)[]> triangles)
    {
        float nx = 0, ny = 0, nz = 0;
        foreach (var t in triangles)
        {
            float ax = t[1].X - t[0].X, ay = t[1].Y - t[0].Y, az = t[1].Z - t[0].Z;
            float bx = t[2].X - t[0].X, by = t[2].Y - t[0].Y, bz = t[2].Z - t[0].Z;
            nx += ay * bz - az * by;
            ny += az * bx - ax * bz;
            nz += ax * by - ay * bx;
        }
        float x = Math.Abs(nx), y = Math.Abs(ny), z = Math.Abs(nz);
        if (z >= y && z >= x) return nz > 0 ? Back : Front;
        if (y >= x) return ny > 0 ? Bottom : Top;
        return nx > 0 ? Right : Left;
    }

    /// <summary>
    /// Plane coordinates and depth back to LDraw x, y and z. Subtracting from 0 keeps a zero
    /// coordinate from being written as "-0".
    /// </summary>
    public (float X, float Y, float Z) ToLDraw(float x, float y, float depth)
    {
        if (this == Top) return (x, depth, 0 - y);
        if (this == Right) return (depth, y, x);
        if (this == Back) return (0 - x, y, 0 - depth);
        if (this == Bottom) return (x, 0 - depth, y);
        if (this == Left) return (0 - depth, y, 0 - x);
        return (x, y, depth);
    }

    /// <summary>LDraw x, y and z to plane coordinates and depth; the inverse of ToLDraw.</summary>
    public (float X, float Y, float Depth) FromLDraw(float x, float y, float z)
    {
        if (this == Top) return (x, 0 - z, y);
        if (this == Right) return (z, y, x);
        if (this == Back) return (0 - x, y, 0 - z);
        if (this == Bottom) return (x, z, 0 - y);
        if (this == Left) return (0 - z, y, 0 - x);
        return (x, y, z);
    }

    /// <summary>
    /// Rewrites the coordinate triples of an LDraw line, from token 2 on, as plane coordinates and
    /// depth; the front view leaves them as they are.
    /// </summary>
    public void ToPlane(string[] tokens)
    {
        if (IsFront) return;
        for (int i = 2; i + 2 < tokens.Length; i += 3)
        {
            var (x, y, depth) = FromLDraw(Parse(tokens[i]), Parse(tokens[i + 1]), Parse(tokens[i + 2]));
            tokens[i] = x.ToString("R", CultureInfo.InvariantCulture);
            tokens[i + 1] = y.ToString("R", CultureInfo.InvariantCulture);
            tokens[i + 2] = depth.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    internal static float Parse(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
