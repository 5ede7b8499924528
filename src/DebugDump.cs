using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using log4net;

namespace Img4Dat
{
    /// <summary>
    /// Schreibt Zwischenstände der Pipeline ins Verzeichnis Logs.
    /// Nur im Debug-Lauf aktiv: In der Release entfernt <see cref="Conditional"/>
    /// die Aufrufe samt Auswertung der Argumente.
    /// </summary>
    internal static class DebugDump
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Ausgabeverzeichnis neben der ausführbaren Datei.</summary>
        public static string Directory => Path.Combine(AppContext.BaseDirectory, "Logs");

        /// <summary>
        /// Öffnet die Datei nicht selbst: Der Rückruf erhält den vollständigen
        /// Pfad und schreibt die Datei.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Write(string fileName, Action<string> write)
        {
            // Only I/O and access errors are logged and swallowed. Any other exception, including
            // one thrown by the callback, propagates.
            try
            {
                System.IO.Directory.CreateDirectory(Directory);
                write(Path.Combine(Directory, fileName));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                log.Warn("Zwischenstand konnte nicht geschrieben werden: " + fileName, ex);
            }
        }

        [Conditional("DEBUG")]
        public static void Matrix(string fileName, int width, int height, Func<int, int, byte> value)
        {
        }
    }
}
