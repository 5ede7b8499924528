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
}
