/*
 * What is known of the per-user installation of Idee: where it goes, which version it has, which
 * Explorer entries and links it has, and which Idee processes are running.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace Idee.Setup
{
    internal static class Installatie
    {
        public static string Map =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Idee");

        public static string Exe => Path.Combine(Map, "Idee.exe");

        public static string BureaubladLink =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Idee.url");

        public static bool IsGeinstalleerd => File.Exists(Exe);

        public static string? GeinstalleerdeVersie =>
            Registry.GetValue(@"HKEY_CURRENT_USER\Software\Idee", "Versie", null) as string;

        public static bool VerkennerStaatAan => Registry.CurrentUser.OpenSubKey(@"Software\Classes\*\shell\Idee") != null;

        public static bool HeeftBureaubladLink => File.Exists(BureaubladLink);

        public static List<Process> Draaiend() => Process.GetProcessesByName("Idee").ToList();
    }
}
