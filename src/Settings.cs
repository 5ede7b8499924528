namespace Img4Dat;

/// <summary>
/// Settings kept from one run to the next in a small text file beside the program, as the
/// Templates and Logs folders are. The only setting is the folder of the last opened file.
/// </summary>
internal class Settings
{
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Settings));

    public static string FileName => Path.Combine(AppContext.BaseDirectory, "Img4Dat.settings");

    public string? oldPath;

    /// <summary>
    /// Without a file, as on the first start, the settings stay empty.
    /// </summary>
    public void ReadSettingsFile()
    {
        if (File.Exists(FileName))
        {
            oldPath = File.ReadAllText(FileName).Trim();
        }
    }

    public void WriteSettingsFile()
    {
        try
        {
            File.WriteAllText(FileName, oldPath ?? "");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            log.Warn("Einstellungen konnten nicht gespeichert werden: " + FileName, ex);
        }
    }
}
