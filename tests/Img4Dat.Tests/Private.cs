using System.Reflection;

namespace Img4Dat.Tests;

/// <summary>
/// Reaches the main window's private fields and handlers, so tests run the jobs the way the
/// window's events do.
/// </summary>
internal static class Private
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static T Get<T>(this object target, string field) =>
        (T)target.GetType().GetField(field, Flags)!.GetValue(target);

    public static void Set(this object target, string field, object value) =>
        target.GetType().GetField(field, Flags)!.SetValue(target, value);

    public static object? Call(this object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, Flags, null, args.Select(a => a.GetType()).ToArray(), null)!
            .Invoke(target, args);

    /// <summary>A picture with a red left half, a blue right half and four white rows below.</summary>
    public static string WritePicture(int width = 40, int height = 20)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        using var bitmap = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(Color.White);
            g.FillRectangle(Brushes.Red, 0, 0, width / 2, height - 4);
            g.FillRectangle(Brushes.Blue, width / 2, 0, width - width / 2, height - 4);
        }
        bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
        return file;
    }

    public static MouseEventArgs Click(MouseButtons button, int x, int y) => new MouseEventArgs(button, 1, x, y, 0);
}
