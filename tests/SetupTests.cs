/*
 * The setup's jobs under Mono, in the temporary HOME that the README's command gives: a fresh
 * install, an update, Idee still running, a failure. They run in that order, each on the one before.
 */
using System.Diagnostics;
using NUnit.Framework;

namespace Idee.Setup.Tests
{
    public class SetupTests
    {
        // /bin/sleep stands in for Idee.exe: a native program that blocks overwriting while it runs.
        [OneTimeSetUp]
        public void MaakPayload()
        {
            var map = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location)!, "Idee");
            Directory.CreateDirectory(map);
            File.Copy("/bin/sleep", Path.Combine(map, "Idee.exe"), true);
        }

        [Test, Order(1)]
        public void NieuweInstallatie()
        {
            Assert.That(((Button)new SetupForm("1.0.0").AcceptButton).Text, Is.EqualTo("Installeren"));
            Assert.That(Program.Voer(true, true, 5, out var melding), Is.EqualTo(0));
            Assert.That(melding, Is.EqualTo("Idee is geïnstalleerd"));
            Assert.That(Installatie.IsGeinstalleerd && Installatie.HeeftBureaubladLink && Installatie.VerkennerStaatAan);
            Assert.That(Installatie.GeinstalleerdeVersie, Is.EqualTo(Program.Versie));
        }

        [Test, Order(2)]
        public void Bijwerken()
        {
            Assert.That(((Button)new SetupForm("1.0.0").AcceptButton).Text, Is.EqualTo("Bijwerken"));
            Assert.That(Program.Voer(false, false, 5, out var melding), Is.EqualTo(0));
            Assert.That(melding, Is.EqualTo("Idee is bijgewerkt"));
            Assert.That(Installatie.HeeftBureaubladLink || Installatie.VerkennerStaatAan, Is.False);
        }

        [Test, Order(3)]
        public void IdeeDraaitNog()
        {
            var idee = Process.Start(new ProcessStartInfo(Installatie.Exe, "30") { UseShellExecute = false });
            try
            {
                Thread.Sleep(500);
                Assert.That(Installatie.Draaiend(), Is.Not.Empty);
                Assert.That(Program.Voer(false, false, 2, out _), Is.EqualTo(2));
            }
            finally { idee.Kill(); }
        }

        [Test, Order(4)]
        public void FoutGeeftMelding()
        {
            Directory.Delete(Installatie.Map, true);
            File.WriteAllText(Installatie.Map, "");
            Assert.That(Program.Voer(false, false, 5, out var melding), Is.EqualTo(1));
            Assert.That(melding, Does.Contain(Installatie.Map));
        }
    }
}
