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

    private readonly string name;

    private ViewDirection(string name)
    {
        this.name = name;
    }

    public bool IsFront => this == Front;

    public string Describe() => name;

    /// <summary>
    /// The view from which the points lie flat: the LDraw axis along which they spread least
    /// becomes the depth. On a tie the front view wins, then the top view.
    /// </summary>
    public static ViewDirection Flattest(IEnumerable<(float X, float Y, float Z)> points)
    {
        float Spread(Func<(float X, float Y, float Z), float> axis) =>
            points.Any() ? points.Max(axis) - points.Min(axis) : 0;
        float x = Spread(p => p.X), y = Spread(p => p.Y), z = Spread(p => p.Z);
        if (z <= y && z <= x) return Front;
        return y <= x ? Top : Right;
    }

    /// <summary>
    /// Plane coordinates and depth back to LDraw x, y and z. Subtracting from 0 keeps a zero
    /// coordinate from being written as "-0".
    /// </summary>
    public (float X, float Y, float Z) ToLDraw(float x, float y, float depth)
    {
        if (this == Top) return (x, depth, 0 - y);
        if (this == Right) return (depth, y, x);
        return (x, y, depth);
    }

    /// <summary>LDraw x, y and z to plane coordinates and depth; the inverse of ToLDraw.</summary>
    public (float X, float Y, float Depth) FromLDraw(float x, float y, float z)
    {
        if (this == Top) return (x, 0 - z, y);
        if (this == Right) return (z, y, x);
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
