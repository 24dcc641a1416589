using System;
using System.Diagnostics;

namespace PomocnePDF
{
    /// <summary>
    /// Przekazuje gotowy plik PDF do przeglądarki PDF lub na drukarkę
    /// </summary>
    public class PDF
    {
        /// <summary>
        /// Otwiera plik w systemowej przeglądarce PDF
        /// </summary>
        public static void Wyswietl(string sPlik, string sDrukarka)
        {
            // Pod Mono Process.Start dokumentu kończy się "Access denied"
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Uruchom("xdg-open", "\"" + sPlik + "\"");
            else
                Process.Start(sPlik);
        }

        /// <summary>
        /// Wysyła plik na drukarkę sDrukarka (pusta: drukarka domyślna)
        /// </summary>
        public static void Drukuj(string sPlik, string sDrukarka)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Uruchom("lp", (String.IsNullOrEmpty(sDrukarka) ? "" : "-d \"" + sDrukarka + "\" ") + "\"" + sPlik + "\"");
            }
            else
            {
                ProcessStartInfo Start = new ProcessStartInfo(sPlik);
                Start.UseShellExecute = true;
                Start.Verb = String.IsNullOrEmpty(sDrukarka) ? "print" : "printto";
                Start.Arguments = "\"" + sDrukarka + "\"";
                Process.Start(Start);
            }
        }

        private static void Uruchom(string sProgram, string sArgumenty)
        {
            ProcessStartInfo Start = new ProcessStartInfo(sProgram, sArgumenty);
            Start.UseShellExecute = false;

            using (Process Proces = Process.Start(Start))
            {
                Proces.WaitForExit();
                if (Proces.ExitCode != 0)
                    throw new Exception(String.Format("{0} zakończył się kodem {1}", sProgram, Proces.ExitCode));
            }
        }
    }
}
