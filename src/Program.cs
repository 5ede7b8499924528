namespace Img4Dat;

internal static class Program
{
    /// <summary>
    /// Der Haupteinstiegspunkt für die Anwendung.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // Aktiviert visuelle Stile für Windows-Formulare
        Application.EnableVisualStyles();
        // Must run before the first window is created, otherwise WinForms throws.
        Application.SetCompatibleTextRenderingDefault(false);
        // Starte die Hauptanwendung mit dem Formular MainForm
        Application.Run(new MainForm());
    }
}
