using System;
using System.Drawing;
using System.Windows.Forms;
using i_KurierUPS;

namespace Przyklad
{
    /// <summary>
    /// Robi z biblioteką to, co program główny: pokazuje formularz z usługami i typami
    /// opakowań UPS z bazy, której connection string jest pierwszym argumentem
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            ctrUslugiUPS Uslugi = new ctrUslugiUPS();
            Uslugi.Dock = DockStyle.Top;
            Uslugi.UstawConnectionString = args[0];
            Uslugi.ZasilGrida();

            ctrTypOpakowaniaUPS Opakowania = new ctrTypOpakowaniaUPS();
            Opakowania.Dock = DockStyle.Fill;
            Opakowania.ZasilGrida(args[0]);

            Form Okno = new Form();
            Okno.Text = "Usługi i typy opakowań UPS";
            Okno.Size = new Size(480, 440);
            Okno.Controls.Add(Opakowania);
            Okno.Controls.Add(Uslugi);
            Application.Run(Okno);
        }
    }
}
