/*
 * These tests check the lookup data: the sender's data, finding a country code by name, the
 * country list with its active flag, and adding and then updating a country. The expected values
 * are rows that the schema script loads into the fresh database. If that script's data changes,
 * these values must change with it. DodajKrajIAktualizujKraj_WidaczWDajKraje also writes to the
 * shared database for the rest of the run.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace i_KurierUPS.Tests
{
    [Collection("Baza")]
    public class SlownikiTesty
    {
        private readonly string sConStr;

        public SlownikiTesty(Baza baza)
        {
            sConStr = baza.sConStr;
        }

        [Fact]
        public void DajDanePodmiotu_ZwracaDaneNadawcy()
        {
            _DaneAdresoweUPS Dane = DB_UPS.DajDanePodmiotu(sConStr);

            Assert.Equal("Hurtownia Żuraw Sp. z o.o.", Dane.Name);
            Assert.Equal("Gdańsk", Dane.City);
            Assert.Equal("80-831", Dane.ZipCode);
            Assert.Equal("PL", Dane.CountryCode);
        }

        [Fact]
        public void DajKodKrajuDla_ZnajdujeKodPoNazwie()
        {
            Assert.Equal("DE", DB_UPS.DajKodKrajuDla(sConStr, "Niemcy"));
            // An unknown name gives an empty string, not null.
            Assert.Equal("", DB_UPS.DajKodKrajuDla(sConStr, "Atlantyda"));
        }

        [Fact]
        public void Kraje_WszystkieIAktywneDoWyboru()
        {
            DB_UPS_Kraje Kraje = new DB_UPS_Kraje();

            // DajKraje returns inactive countries too, such as US.
            Assert.Contains(Kraje.DajKraje(sConStr).Rows.Cast<DataRow>(), r => (string)r["Kod"] == "US" && !(bool)r["Aktywny"]);
            // ZwrocListeKrajow lists only active countries, each as "code - name", so US is
            // missing.
            string[] Lista = Kraje.ZwrocListeKrajow(sConStr).Select(k => k.ToString()).ToArray();
            Assert.Contains("PL - Polska", Lista);
            Assert.DoesNotContain(Lista, k => k.StartsWith("US"));
        }

        [Fact]
        public void DodajKrajIAktualizujKraj_WidaczWDajKraje()
        {
            DB_UPS_Kraje Kraje = new DB_UPS_Kraje();
            // The Single calls below need exactly one AT row in the shared database.
            Kraje.DodajKraj(sConStr, new DB_UPS_Kraje.Kraj { sKod = "AT", sOpis = "Austria", sNazwa = "Austria", bAkt = true });
            DataRow Dodany = Kraje.DajKraje(sConStr).Rows.Cast<DataRow>().Single(r => (string)r["Kod"] == "AT");

            // The update finds the row by the id_kraju read back above, and it changes both the
            // name and the active flag.
            Kraje.AktualizujKraj(sConStr, new DB_UPS_Kraje.Kraj { id = (int)Dodany["id_kraju"], sKod = "AT", sOpis = "Austria", sNazwa = "Republika Austrii", bAkt = false });
            DataRow Zmieniony = Kraje.DajKraje(sConStr).Rows.Cast<DataRow>().Single(r => (string)r["Kod"] == "AT");

            Assert.Equal("Republika Austrii", Zmieniony["Nazwa"]);
            Assert.False((bool)Zmieniony["Aktywny"]);
        }
    }
}
