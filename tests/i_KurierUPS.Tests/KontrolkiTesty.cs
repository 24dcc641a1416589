/*
 * These tests check that both UPS list controls load their rows from the test database and hide
 * the id column. Each test fills the grid first and only then puts the control on a shown form.
 * The grid rebuilds its columns once it is on the form, so the hidden id column must stay hidden
 * through that rebuild.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace i_KurierUPS.Tests
{
    [Collection("Baza")]
    public class KontrolkiTesty
    {
        private readonly string sConStr;

        public KontrolkiTesty(Baza baza)
        {
            sConStr = baza.sConStr;
        }

        /// <summary>Puts the control on a shown form, as the host program does, and gives its grid.</summary>
        private static RadGridView NaFormularzu(UserControl Kontrolka)
        {
            Form Okno = new Form();
            Okno.Controls.Add(Kontrolka);
            Okno.Show();
            // This cast assumes the grid is the control's first child.
            return (RadGridView)Kontrolka.Controls[0];
        }

        [Fact]
        public void TypOpakowania_ZasilaGridaBezKolumnyId()
        {
            ctrTypOpakowaniaUPS Kontrolka = new ctrTypOpakowaniaUPS();
            Kontrolka.ZasilGrida(sConStr);
            RadGridView Grid = NaFormularzu(Kontrolka);

            // The schema data holds eight package types. Rows are counted from zero, so row 1 is
            // the second row.
            Assert.Equal(8, Grid.RowCount);
            Assert.False(Grid.Columns["id"].IsVisible);
            Assert.Equal("Customer Supplied Package", Grid.Rows[1].Cells["Nazwa"].Value);
        }

        [Fact]
        public void Uslugi_ZasilaGridaBezKolumnyId()
        {
            ctrUslugiUPS Kontrolka = new ctrUslugiUPS();
            // This control takes its connection string through a property set before ZasilGrida,
            // while ctrTypOpakowaniaUPS takes it as an argument.
            Kontrolka.UstawConnectionString = sConStr;
            Kontrolka.ZasilGrida();
            RadGridView Grid = NaFormularzu(Kontrolka);

            Assert.Equal(5, Grid.RowCount);
            Assert.False(Grid.Columns["id"].IsVisible);
            // The value cell holds the string "65", not a number.
            Assert.Equal("65", Grid.Rows[4].Cells["Wartość"].Value);
        }
    }
}
