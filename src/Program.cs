/*
 * Starts the setup dialog and carries out the installation: Voer copies Idee's program files from
 * the folder Idee beside the setup into Installatie.Map, makes the links and Explorer entries match
 * the choices and records the version. Results: 0 = gelukt, 1 = mislukt, 2 = bestanden in gebruik.
 */
using Microsoft.Win32;

namespace Idee.Setup
{
    /// <summary>
    /// Voer's result codes double as the process exit code, through Main and the dialog's Uitkomst.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Three parts of the assembly version (major.minor.build) are kept; Voer records this same
        /// string in the registry.
        /// </summary>
        public static string Versie => typeof(Program).Assembly.GetName().Version.ToString(3);

        [STAThread]
        private static int Main()
        {
            Application.EnableVisualStyles();
            var form = new SetupForm(Versie);
            // Run blocks until the dialog closes, so Uitkomst is read only after that.
            Application.Run(form);
            return form.Uitkomst;
        }

        // Tries the copy n times, a second apart, while files are in use.
        public static int Voer(bool bureaublad, bool verkenner, int n, out string melding)
        {
            try
            {
                // This is read before copying, because after the copy Exe exists and every run
                // would look like an update.
                var update = Installatie.IsGeinstalleerd;
                // Only the top-level files of the Idee folder beside the setup are taken, not its
                // subfolders.
                var bestanden = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location)!, "Idee"));
                Directory.CreateDirectory(Installatie.Map);
                // With n = 5, attempts 1 to 4 wait a second after an IOException and attempt 5
                // returns 2; with n of 1 or less the first IOException returns 2. Each attempt
                // copies every file again, overwriting.
                for (var poging = 1; ; poging++)
                {
                    try
                    {
                        foreach (var bestand in bestanden)
                            File.Copy(bestand, Path.Combine(Installatie.Map, Path.GetFileName(bestand)), true);
                        break;
                    }
                    catch (IOException) when (poging < n) { Thread.Sleep(1000); }
                    catch (IOException)
                    {
                        melding = "Idee is nog open; de bestanden in " + Installatie.Map + " zijn in gebruik";
                        return 2;
                    }
                }

                // The Start menu link is always written, whatever the choices.
                Link(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                  "Microsoft", "Windows", "Start Menu", "Programs", "Idee.url"), true);
                Link(Installatie.BureaubladLink, bureaublad);

                const string klassen = @"HKEY_CURRENT_USER\Software\Classes\";
                // The quotes keep an executable path or a file path with spaces as one argument
                // each.
                var opdracht = $"\"{Installatie.Exe}\" \"%1\"";
                if (verkenner)
                {
                    Registry.SetValue(klassen + @"*\shell\Idee", "", "Bewerken met Idee");
                    Registry.SetValue(klassen + @"*\shell\Idee\command", "", opdracht);
                    Registry.SetValue(klassen + @"Applications\Idee.exe\shell\open\command", "", opdracht);
                }
                else
                {
                    // False means a missing key is not an error, so turning the entries off twice
                    // is harmless.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\*\shell\Idee", false);
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\Applications\Idee.exe", false);
                }

                // The version is stored only after files, links and entries are done; any
                // exception up to here returns 1 instead.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Idee", "Versie", Versie);
                melding = update ? "Idee is bijgewerkt" : "Idee is geïnstalleerd";
                return 0;
            }
            catch (Exception e)
            {
                melding = e.Message;
                return 1;
            }
        }

        private static void Link(string pad, bool aan)
        {
            // The folder is created first so that both writing and deleting find it.
            Directory.CreateDirectory(Path.GetDirectoryName(pad)!);
            if (aan)
                File.WriteAllText(pad, "[InternetShortcut]\r\nURL=" + new Uri(Installatie.Exe).AbsoluteUri +
                                       "\r\nIconFile=" + Installatie.Exe + "\r\nIconIndex=0\r\n");
            else
                File.Delete(pad);
        }
    }
}
