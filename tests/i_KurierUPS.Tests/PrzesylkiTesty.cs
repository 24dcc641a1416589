/*
 * These tests check how shipments are stored in the shared test database. They add shipments
 * through both Dodaj overloads, reject malformed XML, look a shipment up by tracking number, save
 * a link to a contractor and a document, and list shipments by date. The stored data is checked in
 * the tables through Odczytaj. Each test uses its own tracking number, because all tests write to
 * the same database for the whole run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace i_KurierUPS.Tests
{
    [Collection("Baza")]
    public class PrzesylkiTesty
    {
        private readonly string sConStr;

        public PrzesylkiTesty(Baza baza)
        {
            sConStr = baza.sConStr;
        }

        private bool DodajZAdresami(string sNrPrzesylki)
        {
            // This overload takes extra text arguments and returns bool, while the shorter one
            // returns the new id.
            return new UPS_Przesylka().Dodaj(sConStr, 7, 3, "Jan Kowalski, Poznań", "Hurtownia Żuraw, Gdańsk", "<Shipper><Name>Żuraw</Name></Shipper>", "<ShipTo><Name>Kowalski</Name></ShipTo>",
                "11", "02", 150.50m, 0m, sNrPrzesylki, "WZ/1/2026", "ZO/5/2026", 1, 2.5m, true, false, false, false, false, "Nadawca");
        }

        private object Odczytaj(string sSQL, object Wartosc)
        {
            using (SqlConnection conn = new SqlConnection(sConStr))
            {
                conn.Open();
                using (SqlCommand Komenda = new SqlCommand(sSQL, conn))
                {
                    Komenda.Parameters.AddWithValue("@p", Wartosc);
                    return Komenda.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void Dodaj_ZapisujePrzesylkeObiemaWersjami()
        {
            UPS_Przesylka Przesylka = new UPS_Przesylka();
            int id = Przesylka.Dodaj(sConStr, 3, "<Shipper/>", "<ShipTo/>", "11", "02", 10m, 0m, "1ZJ7A", "R1", "R2", 1, 1.25m, false, false, true, false, false, "Nadawca");

            // Only a positive id counts as success; otherwise sSlad becomes the assertion message.
            Assert.True(id > 0, Przesylka.sSlad);
            Assert.Equal("1ZJ7A", Odczytaj("SELECT NrPrzesylki FROM __UPS_Przesylki WHERE id_przesylki = @p", id));
            // The weight must come back as exactly 1.25.
            Assert.Equal(1.25m, Odczytaj("SELECT Waga FROM __UPS_Przesylki WHERE id_przesylki = @p", id));
            Assert.True(DodajZAdresami("1ZJ7B"));
        }

        [Fact]
        public void Dodaj_NiepoprawnyXmlDaje_MinusJedenISlad()
        {
            UPS_Przesylka Przesylka = new UPS_Przesylka();

            // The shipper XML has no closing tag, so Dodaj returns -1 and sSlad mentions XML.
            Assert.Equal(-1, Przesylka.Dodaj(sConStr, 3, "<Shipper>", "<ShipTo/>", "11", "02", 10m, 0m, "1ZXML", "R1", "R2", 1, 1m, false, false, false, false, false, "Nadawca"));
            Assert.Contains("XML", Przesylka.sSlad);
        }

        [Fact]
        public void Pobierz_ZnajdujePoNumerzeMonitorowania()
        {
            Assert.True(DodajZAdresami("1ZJ8"));
            UPS_Przesylka Przesylka = new UPS_Przesylka();

            Assert.True(Przesylka.Pobierz(sConStr, "1ZJ8"));
            // IDPrzesylki must equal the id stored for that tracking number.
            Assert.Equal(Przesylka.IDPrzesylki, Odczytaj("SELECT id_przesylki FROM __UPS_Przesylki WHERE NrPrzesylki = @p", "1ZJ8"));
            // An unknown tracking number gives false, not an exception.
            Assert.False(new UPS_Przesylka().Pobierz(sConStr, "1ZBRAK"));
        }

        [Fact]
        public void ZapiszPowiazanie_ZapisujeKontrahentaIDokument()
        {
            // The arguments are shipment 501, contractor 12 and document 34; the link is saved
            // without adding shipment 501 first.
            Assert.True(DB_UPS.ZapiszPowiazanie(sConStr, 501, 12, 34));
            Assert.Equal(34, Odczytaj("SELECT id_dokumentu FROM __UPS_Przesylki_Powiazania WHERE id_przesylki = @p AND id_kh = 12", 501));
            // Nothing listens on port 1, and Connect Timeout=2 makes the failure quick; the method
            // returns false for it.
            Assert.False(DB_UPS.ZapiszPowiazanie("Data Source=127.0.0.1,1;Connect Timeout=2;Initial Catalog=UPS;User ID=sa;Password=x;", 501, 12, 34));
        }

        [Fact]
        public void DajPrzesylki_ZwracaPrzesylkiZZakresuDat()
        {
            Assert.True(DodajZAdresami("1ZJ6"));
            DB_UPS_Przesylki Przesylki = new DB_UPS_Przesylki();

            // DajPrzesylki returns an object whose DataSource is a DataTable. A window of one hour
            // either side of now must include the shipment just added.
            DataTable Teraz = (DataTable)Przesylki.DajPrzesylki(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), sConStr).DataSource;
            // The window from two days ago to one day ago must be empty, because the database is
            // new for this run.
            DataTable Wczoraj = (DataTable)Przesylki.DajPrzesylki(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1), sConStr).DataSource;

            Assert.Contains(Teraz.Rows.Cast<DataRow>(), r => (string)r["NrPrzesylki"] == "1ZJ6");
            Assert.Equal(0, Wczoraj.Rows.Count);
        }
    }
}
