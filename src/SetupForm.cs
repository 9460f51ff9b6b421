/*
 * Builds and runs the install-or-update dialog, deciding once at construction whether Idee is
 * already installed and shaping the text, button label and checkbox defaults from that. Clicking
 * the confirm button runs the installation through Program.Voer with the checkbox choices. If the
 * result is 2 while Idee processes are running, the dialog offers to close them and calls Voer
 * again. Uitkomst carries the last result to the caller after the form closes, and a failure keeps
 * the dialog open so the user can try again or cancel.
 */
using System.Diagnostics;

namespace Idee.Setup
{
    internal sealed class SetupForm : Form
    {
        // 0 = gelukt, 3 = geannuleerd.
        public int Uitkomst { get; private set; } = 1;

        public SetupForm(string versie)
        {
            // Read once; the dialog does not update if the installation state changes while it is
            // open.
            bool update = Installatie.IsGeinstalleerd;

            Text = "Idee installeren";
            Font = new Font("Segoe UI", 9.5f);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(18);

            // If the icon cannot be read from the executable, the form keeps its default icon.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

            var kop = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Top, WrapContents = false };
            var logo = new PictureBox
            {
                Size = new Size(LogicalToDeviceUnits(48), LogicalToDeviceUnits(48)),
                SizeMode = PictureBoxSizeMode.Zoom,
            };
            // Scales the form icon to 48 pixels for the header; on failure the picture box stays
            // empty.
            try { logo.Image = new Icon(Icon, 48, 48).ToBitmap(); }
            catch { }
            var titel = new Label
            {
                AutoSize = true,
                Font = new Font(Font.FontFamily, 14f, FontStyle.Bold),
                Text = "Idee " + versie,
                Margin = new Padding(10, 10, 0, 0)
            };
            kop.Controls.Add(logo);
            kop.Controls.Add(titel);

            var tekst = new Label
            {
                AutoSize = true,
                MaximumSize = new Size(LogicalToDeviceUnits(460), 0),
                Margin = new Padding(0, 14, 0, 6),
                Text = (update
                           ? $"Idee {Installatie.GeinstalleerdeVersie ?? ""}" +
                             $" staat al op deze pc en wordt bijgewerkt naar {versie}." +
                             " Je tabbladen en instellingen blijven staan."
                           : "Een teksteditor voor Windows. Je tabbladen blijven bewaard, ook als je niet opslaat.") +
                      "\n\nMap: " + Installatie.Map +
                      "\nAlleen voor jouw Windows-account; beheerdersrechten zijn niet nodig."
            };

            var verkenner = new CheckBox
            {
                Text = "\"Bewerken met Idee\" in de Verkenner, en Idee onder \"Openen met\"",
                AutoSize = true,
                Checked = !update || Installatie.VerkennerStaatAan
            };
            var bureaublad = new CheckBox
            {
                Text = "Snelkoppeling op het bureaublad",
                AutoSize = true,
                Checked = update && Installatie.HeeftBureaubladLink
            };
            var start = new CheckBox
            {
                Text = "Idee starten na het installeren",
                AutoSize = true,
                Checked = true
            };

            var inhoud = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                Dock = DockStyle.Fill,
                WrapContents = false
            };
            inhoud.Controls.Add(kop);
            inhoud.Controls.Add(tekst);
            inhoud.Controls.Add(verkenner);
            inhoud.Controls.Add(bureaublad);
            inhoud.Controls.Add(start);

            var ok = new Button
            {
                Text = update ? "Bijwerken" : "Installeren",
                AutoSize = true,
                Padding = new Padding(10, 2, 10, 2)
            };
            var annuleer = new Button
            {
                Text = "Annuleren",
                AutoSize = true,
                DialogResult = DialogResult.Cancel,
                Padding = new Padding(10, 2, 10, 2)
            };
            // With right-to-left flow the control added first sits rightmost, so Cancel ends up
            // right of the confirm button.
            var knoppen = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Bottom,
                AutoSize = true,
                Padding = new Padding(0, 16, 0, 0)
            };
            knoppen.Controls.Add(annuleer);
            knoppen.Controls.Add(ok);

            AcceptButton = ok;
            CancelButton = annuleer;
            Controls.Add(inhoud);
            Controls.Add(knoppen);

            annuleer.Click += (_, _) => { Uitkomst = 3; Close(); };
            ok.Click += (_, _) =>
            {
                // Voer runs on the UI thread, and disabling both buttons prevents a second click
                // or a cancel during the run.
                ok.Enabled = annuleer.Enabled = false;
                UseWaitCursor = true;
                // The first attempt passes 5 and the retry below passes 1; melding receives the
                // message text shown afterwards.
                Uitkomst = Program.Voer(bureaublad.Checked, verkenner.Checked, 5, out var melding);
                UseWaitCursor = false;

                // The running-process list is checked first, so the question only appears when
                // there is something to close; the looked-up processes are disposed after counting.
                var open = Uitkomst == 2 ? Installatie.Draaiend() : new List<Process>();
                open.ForEach(p => p.Dispose());
                if (open.Count > 0 &&
                    MessageBox.Show(this, "Idee is nog open. Afsluiten en doorgaan?" +
                                          "\n\nNiet-opgeslagen tabbladen blijven bewaard.",
                                    Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Draaiend is called again to get a fresh list. Each process is asked to close
                    // its main window and given up to 8 seconds before it is killed; errors are
                    // swallowed so one process cannot stop the rest, and each is disposed afterwards.
                    foreach (var p in Installatie.Draaiend())
                    {
                        try
                        {
                            p.CloseMainWindow();
                            p.WaitForExit(8000);
                            if (!p.HasExited) p.Kill();
                        }
                        catch { }
                        finally { p.Dispose(); }
                    }
                    Uitkomst = Program.Voer(bureaublad.Checked, verkenner.Checked, 1, out melding);
                }

                // On any non-zero result the warning shows melding, the buttons are enabled again
                // and the form stays open.
                if (Uitkomst != 0)
                {
                    MessageBox.Show(this, melding, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ok.Enabled = annuleer.Enabled = true;
                    return;
                }

                // After success the editor is started through the shell, or the user is told where
                // to find it; either way the form then closes with Uitkomst 0.
                if (start.Checked)
                    Process.Start(new ProcessStartInfo(Installatie.Exe) { UseShellExecute = true });
                else
                    MessageBox.Show(this, melding + ".\n\nJe vindt Idee in het Startmenu.", Text,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
        }

        // Mono lacks Control.LogicalToDeviceUnits: scales from 96 dpi to the screen's dpi.
        private new int LogicalToDeviceUnits(int waarde)
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero)) return (int)Math.Round(waarde * g.DpiX / 96);
        }
    }
}
