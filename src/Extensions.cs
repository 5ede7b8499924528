namespace Img4Dat;

static class Extensions
{
    /// <summary>
    /// New list in which each element is replaced by its own Clone() result.
    /// </summary>
    public static List<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
    {
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }

    private static readonly Lazy<float> ScreenDpi = new Lazy<float>(() =>
    {
        using Graphics g = Graphics.FromHwnd(IntPtr.Zero);
        return g.DpiX;
    });

    /// <summary>
    /// Scales logical pixels (96 DPI) to the screen's DPI, as Control.LogicalToDeviceUnits does;
    /// Mono's controls do not have that method.
    /// </summary>
    public static int LogicalToDeviceUnits(int value) => (int)Math.Round(value * ScreenDpi.Value / 96f);
}

/// <summary>
/// Compares objects by reference, whatever their own Equals says; net48 has no such comparer.
/// </summary>
sealed class ReferenceEqualityComparer : IEqualityComparer<object?>
{
    public static ReferenceEqualityComparer Instance { get; } = new ReferenceEqualityComparer();

    public new bool Equals(object? x, object? y) => ReferenceEquals(x, y);

    public int GetHashCode(object? obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
}
