/*
 * Stand-in for the Idee editor, which is another program and not part of this setup: a window that
 * shows the file named on its command line, so that the setup has a payload to install and start.
 */
using System;
using System.IO;
using System.Windows.Forms;

static class Idee
{
    [STAThread]
    static void Main(string[] args)
    {
        var tekst = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
        if (args.Length > 0) tekst.Text = File.ReadAllText(args[0]);
        var form = new Form { Text = "Idee " + (args.Length > 0 ? args[0] : ""), Width = 640, Height = 480 };
        form.Controls.Add(tekst);
        Application.Run(form);
    }
}
