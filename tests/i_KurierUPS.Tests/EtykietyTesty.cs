/*
 * These tests check that package labels stored as GIF images come back from the database
 * unchanged. They also check that the labels are rendered to a PDF with one page per label, which
 * is either opened in the viewer or sent to the printer. Each test builds a fresh shipment and
 * adds two packages with GIFs of different colours. It then calls the library entry point. An
 * environment variable that the test points at a new temp folder names where the PDF output goes,
 * and the test reads the output from that folder.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text.pdf;
using Xunit;

namespace i_KurierUPS.Tests
{
    [Collection("Baza")]
    public class EtykietyTesty
    {
        private readonly string sConStr;

        public EtykietyTesty(Baza baza)
        {
            sConStr = baza.sConStr;
        }

        /// <summary>
        /// The bitmap is 80x120 and filled with one colour, so red and blue give different bytes.
        /// The first test relies on the same colour encoding to the same bytes when it builds the
        /// GIF again.
        /// </summary>
        private static byte[] Gif(Color Kolor)
        {
            using (Bitmap Obraz = new Bitmap(80, 120))
            using (MemoryStream Strumien = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(Obraz))
                    g.Clear(Kolor);
                Obraz.Save(Strumien, ImageFormat.Gif);
                return Strumien.ToArray();
            }
        }

        private int NowaPrzesylka()
        {
            // This shipment has no packages, which makes it the case with no labels in
            // PokazEtykiety.
            return new UPS_Przesylka().Dodaj(sConStr, 3, "<Shipper/>", "<ShipTo/>", "11", "02", 10m, 0m, "1ZETYK", "R1", "R2", 2, 1m, false, false, false, false, false, "Nadawca");
        }

        private int PrzesylkaZEtykietami()
        {
            int id = NowaPrzesylka();
            UPS_Paczka Paczka = new UPS_Paczka(id);
            // On failure, sSlad is used as the assertion message, so the library's trace shows in
            // the test output.
            Assert.True(Paczka.Dodaj(sConStr, 1, "1ZP1", Gif(Color.Red)), Paczka.sSlad);
            Assert.True(Paczka.Dodaj(sConStr, 2, "1ZP2", Gif(Color.Blue)), Paczka.sSlad);
            return id;
        }

        /// <summary>
        /// The variable applies to the whole process; tests in the collection run one at a time, so
        /// each test sees its own folder. The folder itself is not created here.
        /// </summary>
        private static string NowyKatalog(string sZmienna)
        {
            string sKatalog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable(sZmienna, sKatalog);
            return sKatalog;
        }

        [Fact]
        public void Paczka_DodajIPobierzZwracaEtykiete()
        {
            UPS_Paczka Paczka = new UPS_Paczka(PrzesylkaZEtykietami());

            // Package 2 is the second package added, the one with the blue label.
            Assert.True(Paczka.Pobierz(sConStr, 2));
            Assert.Equal(2, Paczka.LP);
            Assert.Equal("1ZP2", Paczka.NrMonitorowania);
            // The label is returned as the Base64 text of the stored GIF bytes.
            Assert.Equal(Convert.ToBase64String(Gif(Color.Blue)), Paczka.Etykieta);
            // The shipment has no package 3, so Pobierz returns false and LP is reset to -1.
            Assert.False(Paczka.Pobierz(sConStr, 3));
            Assert.Equal(-1, Paczka.LP);
        }

        [Fact]
        public void PokazEtykiety_PrzekazujePdfPrzegladarce()
        {
            string sKatalog = NowyKatalog("XDG_OPEN_DIR");

            Assert.True(DB_UPS.PokazEtykiety(sConStr, PrzesylkaZEtykietami()));
            string sPlik = Assert.Single(Directory.GetFiles(sKatalog, "*.pdf"));
            // Two packages give two pages.
            Assert.Equal(2, new PdfReader(sPlik).NumberOfPages);

            // A shipment without labels returns false and adds no file to the folder.
            Assert.False(DB_UPS.PokazEtykiety(sConStr, NowaPrzesylka()));
            Assert.Single(Directory.GetFiles(sKatalog));
        }

        [Fact]
        public void WydrukEtykiety_WysylaPdfNaDrukarkeZUstawien()
        {
            string sKatalog = NowyKatalog("LP_SPOOL_DIR");
            // The host program sets the label printer in the library's user settings
            ApplicationSettingsBase Ustawienia = (ApplicationSettingsBase)typeof(DB_UPS).Assembly.GetType("i_KurierUPS.Properties.Settings").GetProperty("Default").GetValue(null);
            // The settings object is reached by reflection on the library's assembly, and the
            // value changes only in memory. The printer name selects the spool subfolder that is
            // checked below.
            Ustawienia["DomyslnaDrukarkaEtykiet"] = "Zebra";

            Assert.True(DB_UPS.WydrukEtykiety(sConStr, PrzesylkaZEtykietami()));
            // The output is expected as a single file under LP_SPOOL_DIR/Zebra that holds both
            // label pages.
            Assert.Equal(2, new PdfReader(Assert.Single(Directory.GetFiles(Path.Combine(sKatalog, "Zebra")))).NumberOfPages);
        }
    }
}
