/*
 * Stores and reads UPS shipment records, per-package labels and tracking numbers, and the country,
 * packaging and service lookup tables in SQL Server through ADO.NET. Every method opens its own
 * connection from the connection string it is given and closes it before returning, so calls share
 * no connection or transaction. UPS_Paczka is built around a shipment id and writes that id into
 * each package row it inserts. The first UPS_Przesylka.Dodaj overload returns such an id, and
 * Pobierz exposes one through IDPrzesylki. Error handling differs by method: some append to a
 * public sSlad string, some show a message box, one overload discards the error, and the country
 * methods pass it on.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Pomocne;
using System.ServiceModel;

namespace i_KurierUPS
{
    /// <summary>
    /// Holds one shipment's data in private fields that Pobierz fills from the database, and offers
    /// two insert methods that write a shipment row straight from their arguments without touching
    /// those fields.
    /// </summary>
    public class UPS_Przesylka
    {
        /// <summary>
        /// Stays 0 until Pobierz finds a matching row, so a 0 from IDPrzesylki means nothing has
        /// been loaded into this instance.
        /// </summary>
        private int _id_przesylki = 0;
        private string _PrzesylkaDo;
        private string _WysylkaZ;
        private string _TypUslugi;
        private string _TypOpakowania;
        private string _NrPrzesylki;
        private string _NrReferencyjny1;
        private string _NrReferencyjny2;
        private string _Platnik;
        private decimal _dDeklarowanaWartosc = 0;
        private decimal _dKwotaPobrania = 0;
        private decimal _Waga = 0;
        private int _IlePaczek = 0;
        private bool _CzyPowiadomienieEmail = false;
        private bool _CzyPotwierdzenieDoreczenia = false;
        private bool _CzyCOD = false;
        private bool _CzyDostarczanieWSoboty = false;
        private bool _CzyZwrotDokumentu = false;

        /// <summary>
        /// Error trace that only the first Dodaj overload appends to. It is never cleared here and
        /// entries have no separator, so two failures read as "Błąd aktualizacji danych:msg1Błąd
        /// aktualizacji danych:msg2".
        /// </summary>
        public string sSlad = "";

        public int IDPrzesylki
        {
            get
            {
                return _id_przesylki;
            }
        }

        #region Funkcje bazodanowe

        /// <summary>
        /// Inserts a shipment and returns the new row's identity value, or -1 when the insert fails
        /// or reports no affected row. The PrzesylkaDo and WysylkaZ columns are not written by this
        /// overload.
        /// </summary>
        public int Dodaj(string sConStr, int id_u, string sSender, string sReceiver, string sTypUslugi, string sTypOpakowania, decimal dDeklarowanaWartosc, decimal dKwotaPobrania, string sNrPrzesylki, string sNrReferencyjny1, string sNrReferencyjny2, int iIlePaczek, decimal dWaga, bool bCzyPowiadomienieEmail, bool bCzyPotwierdzenieDoreczenia, bool bCzyCOD, bool bCzyDostarczanieWSoboty, bool bCzyZwrotDokumentu, string sPlatnik)
        {
            int iWynik = -1;
            try
            {
                using (SqlConnection DBcon = new SqlConnection(sConStr))
                {
                    // A freshly constructed connection is always closed, so this opens it; the
                    // using block closes it again on every exit path, including exceptions.
                    if (DBcon.State.ToString() == "Closed") DBcon.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = DBcon;

                        // The batch inserts the row and then copies the identity value into the
                        // output parameter @P1 within the same command, so the new id comes back
                        // without a second query. Parameters @P2 to @P19 map to the listed columns
                        // in order.
                        cmd.CommandText = "INSERT INTO [__UPS_Przesylki](id_user, Sender, Receiver, TypUslugi, TypOpakowania, DeklarowanaWartosc, KwotaPobrania, NrPrzesylki, NrReferencyjny1, NrReferencyjny2, IlePaczek, Waga, CzyPowiadomienieEmail, CzyPotwierdzenieDoreczenia, CzyCOD, CzyDostarczanieWSoboty,CzyZwrotDokumentu, Platnik) \r\n" +
                                          "                                                VALUES(@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19); \r\n" +
                                          "                                                SET @P1 = @@IDENTITY";
                        // @P1 carries no input value; because it is declared Output, its Value
                        // holds what the SET statement wrote once ExecuteNonQuery returns.
                        SqlParameter prm = new SqlParameter("@P1", SqlDbType.Int);
                        prm.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(prm);

                        SqlParameter prm2 = new SqlParameter("@P2", SqlDbType.Int);
                        prm2.Direction = ParameterDirection.Input;
                        prm2.Value = id_u;
                        cmd.Parameters.Add(prm2);

                        // Sender and Receiver are sent as the SQL xml type, so text that is not
                        // well-formed XML makes the server reject the whole command; the method
                        // then returns -1 and logs the message to sSlad.
                        SqlParameter prm3 = new SqlParameter("@P3", SqlDbType.Xml);
                        prm3.Direction = ParameterDirection.Input;
                        prm3.Value = sSender;
                        cmd.Parameters.Add(prm3);

                        SqlParameter prm4 = new SqlParameter("@P4", SqlDbType.Xml);
                        prm4.Direction = ParameterDirection.Input;
                        prm4.Value = sReceiver;
                        cmd.Parameters.Add(prm4);

                        SqlParameter prm5 = new SqlParameter("@P5", SqlDbType.NVarChar, 50);
                        prm5.Direction = ParameterDirection.Input;
                        prm5.Value = sTypUslugi;
                        cmd.Parameters.Add(prm5);

                        SqlParameter prm6 = new SqlParameter("@P6", SqlDbType.NVarChar, 50);
                        prm6.Direction = ParameterDirection.Input;
                        prm6.Value = sTypOpakowania;
                        cmd.Parameters.Add(prm6);

                        SqlParameter prm7 = new SqlParameter("@P7", SqlDbType.Money);
                        prm7.Direction = ParameterDirection.Input;
                        prm7.Value = dDeklarowanaWartosc;
                        cmd.Parameters.Add(prm7);

                        SqlParameter prm8 = new SqlParameter("@P8", SqlDbType.Money);
                        prm8.Direction = ParameterDirection.Input;
                        prm8.Value = dKwotaPobrania;
                        cmd.Parameters.Add(prm8);

                        // Strings longer than the declared size of 50 are cut to that size on the
                        // way to the server, so a 60-character tracking number would be stored as
                        // its first 50 characters.
                        SqlParameter prm9 = new SqlParameter("@P9", SqlDbType.NVarChar, 50);
                        prm9.Direction = ParameterDirection.Input;
                        prm9.Value = sNrPrzesylki;
                        cmd.Parameters.Add(prm9);

                        SqlParameter prm10 = new SqlParameter("@P10", SqlDbType.NVarChar, 50);
                        prm10.Direction = ParameterDirection.Input;
                        prm10.Value = sNrReferencyjny1;
                        cmd.Parameters.Add(prm10);

                        SqlParameter prm11 = new SqlParameter("@P11", SqlDbType.NVarChar, 50);
                        prm11.Direction = ParameterDirection.Input;
                        prm11.Value = sNrReferencyjny2;
                        cmd.Parameters.Add(prm11);

                        SqlParameter prm12 = new SqlParameter("@P12", SqlDbType.Int);
                        prm12.Direction = ParameterDirection.Input;
                        prm12.Value = iIlePaczek;
                        cmd.Parameters.Add(prm12);

                        SqlParameter prm13 = new SqlParameter("@P13", SqlDbType.Decimal);
                        prm13.Direction = ParameterDirection.Input;
                        prm13.Value = dWaga;
                        cmd.Parameters.Add(prm13);

                        // The bit flags here and in @P15 to @P18 are sent as 1 or 0 from the
                        // boolean arguments.
                        SqlParameter prm14 = new SqlParameter("@P14", SqlDbType.Bit);
                        prm14.Direction = ParameterDirection.Input;
                        prm14.Value = (bCzyPowiadomienieEmail ? 1 : 0);
                        cmd.Parameters.Add(prm14);

                        SqlParameter prm15 = new SqlParameter("@P15", SqlDbType.Bit);
                        prm15.Direction = ParameterDirection.Input;
                        prm15.Value = (bCzyPotwierdzenieDoreczenia ? 1 : 0);
                        cmd.Parameters.Add(prm15);

                        SqlParameter prm16 = new SqlParameter("@P16", SqlDbType.Bit);
                        prm16.Direction = ParameterDirection.Input;
                        prm16.Value = (bCzyCOD ? 1 : 0);
                        cmd.Parameters.Add(prm16);

                        SqlParameter prm17 = new SqlParameter("@P17", SqlDbType.Bit);
                        prm17.Direction = ParameterDirection.Input;
                        prm17.Value = (bCzyDostarczanieWSoboty ? 1 : 0);
                        cmd.Parameters.Add(prm17);

                        SqlParameter prm18 = new SqlParameter("@P18", SqlDbType.Bit);
                        prm18.Direction = ParameterDirection.Input;
                        prm18.Value = (bCzyZwrotDokumentu ? 1 : 0);
                        cmd.Parameters.Add(prm18);

                        SqlParameter prm19 = new SqlParameter("@P19", SqlDbType.NVarChar, 50);
                        prm19.Direction = ParameterDirection.Input;
                        prm19.Value = sPlatnik;
                        cmd.Parameters.Add(prm19);

                        // A one-row insert makes the count 1. Only then is the output parameter
                        // read, so a zero count leaves the result at -1.
                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            iWynik = Convert.ToInt32(prm.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the fixed label, a colon and the exception message reach sSlad, and the
                // result stays -1.
                sSlad += string.Format("{0}:{1}", "Błąd aktualizacji danych", ex.Message, ex.StackTrace);
            }
            return iWynik;
        }

        /// <summary>
        /// Inserts a shipment including the PrzesylkaDo and WysylkaZ text columns. It returns only
        /// success or failure, so the caller gets no id for the new row.
        /// </summary>
        public bool Dodaj(string sConStr, int id_wz, int id_u, string sPrzesylkaDo, string sWysylkaZ, string sSender, string sReceiver, string sTypUslugi, string sTypOpakowania, decimal dDeklarowanaWartosc, decimal dKwotaPobrania, string sNrPrzesylki, string sNrReferencyjny1, string sNrReferencyjny2, int iIlePaczek, decimal dWaga, bool bCzyPowiadomienieEmail, bool bCzyPotwierdzenieDoreczenia, bool bCzyCOD, bool bCzyDostarczanieWSoboty, bool bCzyZwrotDokumentu, string sPlatnik)
        {
            bool ret = false;

            try
            {
                using (SqlConnection DBcon = new SqlConnection(sConStr))
                {
                    if (DBcon.State.ToString() == "Closed") DBcon.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {                    
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = DBcon;

                        // Parameter names do not follow column order here: @P3 and @P4 carry
                        // PrzesylkaDo and WysylkaZ, while @P3a and @P4a carry the Sender and
                        // Receiver XML. In the first overload @P3 and @P4 are the XML values, so
                        // check the names when copying code between the two.
                        cmd.CommandText = "INSERT INTO [__UPS_Przesylki](id_user, PrzesylkaDo, WysylkaZ, Sender, Receiver, TypUslugi, TypOpakowania, DeklarowanaWartosc, KwotaPobrania, NrPrzesylki, NrReferencyjny1, NrReferencyjny2, IlePaczek, Waga, CzyPowiadomienieEmail, CzyPotwierdzenieDoreczenia, CzyCOD, CzyDostarczanieWSoboty,CzyZwrotDokumentu, Platnik) VALUES(@P2,@P3,@P4,@P3a,@P4a,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19)";
                            
                        SqlParameter prm2 = new SqlParameter("@P2", SqlDbType.Int);
                        prm2.Direction = ParameterDirection.Input;
                        prm2.Value = id_u;
                        cmd.Parameters.Add(prm2);

                        // This parameter and @P4 allow 500 characters, unlike the 50-character
                        // text parameters below; longer values are cut to that size before
                        // sending.
                        SqlParameter prm3 = new SqlParameter("@P3", SqlDbType.NVarChar, 500);
                        prm3.Direction = ParameterDirection.Input;
                        prm3.Value = sPrzesylkaDo;
                        cmd.Parameters.Add(prm3);

                        SqlParameter prm4 = new SqlParameter("@P4", SqlDbType.NVarChar, 500);
                        prm4.Direction = ParameterDirection.Input;
                        prm4.Value = sWysylkaZ;
                        cmd.Parameters.Add(prm4);

                        SqlParameter prm3a = new SqlParameter("@P3a", SqlDbType.Xml);
                        prm3a.Direction = ParameterDirection.Input;
                        prm3a.Value = sSender;
                        cmd.Parameters.Add(prm3a);

                        SqlParameter prm4a = new SqlParameter("@P4a", SqlDbType.Xml);
                        prm4a.Direction = ParameterDirection.Input;
                        prm4a.Value = sReceiver;
                        cmd.Parameters.Add(prm4a);

                        SqlParameter prm5 = new SqlParameter("@P5", SqlDbType.NVarChar, 50);
                        prm5.Direction = ParameterDirection.Input;
                        prm5.Value = sTypUslugi;
                        cmd.Parameters.Add(prm5);

                        SqlParameter prm6 = new SqlParameter("@P6", SqlDbType.NVarChar, 50);
                        prm6.Direction = ParameterDirection.Input;
                        prm6.Value = sTypOpakowania;
                        cmd.Parameters.Add(prm6);

                        SqlParameter prm7 = new SqlParameter("@P7", SqlDbType.Money);
                        prm7.Direction = ParameterDirection.Input;
                        prm7.Value = dDeklarowanaWartosc;
                        cmd.Parameters.Add(prm7);

                        SqlParameter prm8 = new SqlParameter("@P8", SqlDbType.Money);
                        prm8.Direction = ParameterDirection.Input;
                        prm8.Value = dKwotaPobrania;
                        cmd.Parameters.Add(prm8);

                        SqlParameter prm9 = new SqlParameter("@P9", SqlDbType.NVarChar, 50);
                        prm9.Direction = ParameterDirection.Input;
                        prm9.Value = sNrPrzesylki;
                        cmd.Parameters.Add(prm9);

                        SqlParameter prm10 = new SqlParameter("@P10", SqlDbType.NVarChar, 50);
                        prm10.Direction = ParameterDirection.Input;
                        prm10.Value = sNrReferencyjny1;
                        cmd.Parameters.Add(prm10);

                        SqlParameter prm11 = new SqlParameter("@P11", SqlDbType.NVarChar, 50);
                        prm11.Direction = ParameterDirection.Input;
                        prm11.Value = sNrReferencyjny2;
                        cmd.Parameters.Add(prm11);

                        SqlParameter prm12 = new SqlParameter("@P12", SqlDbType.Int);
                        prm12.Direction = ParameterDirection.Input;
                        prm12.Value = iIlePaczek;
                        cmd.Parameters.Add(prm12);

                        SqlParameter prm13 = new SqlParameter("@P13", SqlDbType.Decimal);
                        prm13.Direction = ParameterDirection.Input;
                        prm13.Value = dWaga;
                        cmd.Parameters.Add(prm13);

                        SqlParameter prm14 = new SqlParameter("@P14", SqlDbType.Bit);
                        prm14.Direction = ParameterDirection.Input;
                        prm14.Value = (bCzyPowiadomienieEmail ? 1 : 0);
                        cmd.Parameters.Add(prm14);

                        SqlParameter prm15 = new SqlParameter("@P15", SqlDbType.Bit);
                        prm15.Direction = ParameterDirection.Input;
                        prm15.Value = (bCzyPotwierdzenieDoreczenia ? 1 : 0);
                        cmd.Parameters.Add(prm15);

                        SqlParameter prm16 = new SqlParameter("@P16", SqlDbType.Bit);
                        prm16.Direction = ParameterDirection.Input;
                        prm16.Value = (bCzyCOD ? 1 : 0);
                        cmd.Parameters.Add(prm16);

                        SqlParameter prm17 = new SqlParameter("@P17", SqlDbType.Bit);
                        prm17.Direction = ParameterDirection.Input;
                        prm17.Value = (bCzyDostarczanieWSoboty ? 1 : 0);
                        cmd.Parameters.Add(prm17);

                        SqlParameter prm18 = new SqlParameter("@P18", SqlDbType.Bit);
                        prm18.Direction = ParameterDirection.Input;
                        prm18.Value = (bCzyZwrotDokumentu ? 1 : 0);
                        cmd.Parameters.Add(prm18);

                        SqlParameter prm19 = new SqlParameter("@P19", SqlDbType.NVarChar, 50);
                        prm19.Direction = ParameterDirection.Input;
                        prm19.Value = sPlatnik;
                        cmd.Parameters.Add(prm19);

                        // The affected-row count is ignored, so success means only that the
                        // command ran without throwing.
                        cmd.ExecuteNonQuery();
                        ret=true;
                    }                    
                }
            }
            catch
            {}
            // Any exception ends in the empty catch above, which records nothing in sSlad, so a
            // false result here carries no explanation.
            return ret;
        }

        /// <summary>
        /// Loads one shipment by tracking number into this instance's fields. It reads from
        /// __UPS_Wyslane, a different table from the __UPS_Przesylki table that both Dodaj
        /// overloads write to.
        /// </summary>
        public bool Pobierz(string sConStr, string sTrackingNr)
        {
            bool bWynik = false;
            try
            {
                string sQ = "SELECT id_przesylki, id_wz, id_user, PrzesylkaDo, WysylkaZ, TypUslugi, TypOpakowania, DeklarowanaWartosc, KwotaPobrania, NrPrzesylki, NrReferencyjny1, NrReferencyjny2, IlePaczek, Waga, CzyPowiadomienieEmail, CzyPotwierdzenieDoreczenia, CzyCOD, CzyDostarczanieWSoboty,CzyZwrotDokumentu, Platnik FROM [__UPS_Wyslane] WHERE NrPrzesylki = @P1";

                using (SqlConnection DBcon = new SqlConnection(sConStr))
                {
                    if (DBcon.State.ToString() == "Closed") DBcon.Open();

                    using (SqlCommand cmd = new SqlCommand(sQ, DBcon))
                    {                        
                        // A null tracking number is sent as an empty string, so it matches rows
                        // whose NrPrzesylki is empty rather than failing on a null parameter.
                        cmd.Parameters.AddWithValue("@P1", sTrackingNr ?? "");
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            // Only the first matching row is read; any further rows with the same
                            // tracking number are ignored.
                            if (dr.Read())
                            {
                                _id_przesylki = int.Parse(dr["id_przesylki"].ToString());                                
                                // These direct string casts throw InvalidCastException when a
                                // column is NULL. The catch below then returns false, but fields
                                // assigned before the failing column keep their new values.
                                _PrzesylkaDo = (string)dr["PrzesylkaDo"];
                                _WysylkaZ = (string)dr["WysylkaZ"];
                                _TypUslugi = (string)dr["TypUslugi"];
                                _TypOpakowania = (string)dr["TypOpakowania"];
                                _NrPrzesylki = (string)dr["NrPrzesylki"];
                                _NrReferencyjny1 = (string)dr["NrReferencyjny1"];
                                _NrReferencyjny2 = (string)dr["NrReferencyjny2"];
                                _Platnik = (string)dr["Platnik"];
                                // The decimal is converted to text and parsed back under the same
                                // current culture, so the value comes through unchanged, e.g.
                                // 12,50 in a Polish culture.
                                _dDeklarowanaWartosc = decimal.Parse(dr["DeklarowanaWartosc"].ToString());
                                _dKwotaPobrania = decimal.Parse(dr["KwotaPobrania"].ToString());
                                _Waga = decimal.Parse(dr["Waga"].ToString());
                                _IlePaczek = int.Parse(dr["IlePaczek"].ToString());
                                // A bit column reads as a bool whose text is "True" or "False",
                                // and bool.Parse accepts both.
                                _CzyPowiadomienieEmail = bool.Parse(dr["CzyPowiadomienieEmail"].ToString());
                                _CzyPotwierdzenieDoreczenia = bool.Parse(dr["CzyPotwierdzenieDoreczenia"].ToString());
                                _CzyCOD = bool.Parse(dr["CzyCOD"].ToString());
                                _CzyDostarczanieWSoboty = bool.Parse(dr["CzyDostarczanieWSoboty"].ToString());
                                _CzyZwrotDokumentu = bool.Parse(dr["CzyZwrotDokumentu"].ToString());

                                bWynik = true;
                            }
                        }

                        // This runs after the reader is closed, whether or not a row was found.
                        // The comparison is exact and case-sensitive, so only a database named
                        // exactly "test" triggers the prompt.
                        if(DBcon.Database=="test")
                        {
                            // Answering Yes makes the method report success even with no matching
                            // row. The tracking number becomes "Test:" plus the current local time
                            // in the current culture's format, while all other fields keep
                            // whatever they held before.
                            if (System.Windows.Forms.MessageBox.Show("Czy chcesz ustawić testowy nr przesyłki (date)?", "TEST!!!", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            {
                                bWynik=true;
                                _NrPrzesylki = "Test:"+DateTime.Now.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every error, including a NULL column or a failed connection, is shown in a modal
                // message box, and the method returns bWynik as it stood when the exception
                // occurred.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return bWynik;
        }
        #endregion
    }

    /// <summary>
    /// One package of a shipment: its sequence number, label and tracking number. Every read and
    /// write is scoped to the shipment id passed to the constructor.
    /// </summary>
    public class UPS_Paczka
    {
        private string _Etykieta;
        private string _NrMonitorowania;
        private int _Lp = 0;
        /// <summary>
        /// Fixed at construction with no setter, so an instance can never read or write packages of
        /// a different shipment.
        /// </summary>
        private int _iIDPrzesylki = 0;
        
        public string sSlad = "";

        public UPS_Paczka(int id_przesylki)
        {
            _iIDPrzesylki = id_przesylki;            
        }

        #region Funkcje bazodanowe

        /// <summary>
        /// Inserts one package row under this instance's shipment id. The label goes in as raw
        /// bytes, while Pobierz hands it back as Base64 text.
        /// </summary>
        public bool Dodaj(string sConStr, int iLp, string sNrMonitorowania, byte[] etykieta)
        {
            bool bWynik = false;
            try
            {
                using (SqlConnection DBcon = new SqlConnection(sConStr))
                {
                    if (DBcon.State.ToString() == "Closed") DBcon.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = DBcon;

                        cmd.CommandText = "INSERT INTO [__UPS_Paczki](id_przesylki, Lp, Etykieta, NrMonitorowania) VALUES(@P1, @P2, @P3, @P4)";

                        SqlParameter prm1 = new SqlParameter("@P1", SqlDbType.Int);
                        prm1.Direction = ParameterDirection.Input;
                        prm1.Value = _iIDPrzesylki;
                        cmd.Parameters.Add(prm1);

                        SqlParameter prm2 = new SqlParameter("@P2", SqlDbType.Int);
                        prm2.Direction = ParameterDirection.Input;
                        prm2.Value = iLp;
                        cmd.Parameters.Add(prm2);

                        // The label bytes are sent as the SQL image type without a size limit on
                        // the parameter.
                        SqlParameter prm3 = new SqlParameter("@P3", SqlDbType.Image);
                        prm3.Direction = ParameterDirection.Input;
                        prm3.Value = etykieta;
                        cmd.Parameters.Add(prm3);

                        SqlParameter prm4 = new SqlParameter("@P4", SqlDbType.NVarChar, 50);
                        prm4.Direction = ParameterDirection.Input;
                        prm4.Value = sNrMonitorowania;
                        cmd.Parameters.Add(prm4);

                        cmd.ExecuteNonQuery();
                        // Success means the command ran without throwing; the affected-row count
                        // is not checked.
                        bWynik = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in UPS_Przesylka, only the label and the exception message are appended to
                // sSlad, with no separator between entries.
                sSlad += string.Format("{0}:{1}", "Błąd aktualizacji danych", ex.Message, ex.StackTrace);
            }
            return bWynik;
        }

        /// <summary>
        /// Loads the package with sequence number iLp for this shipment. A missing row and an error
        /// both leave Lp at -1 and the texts empty.
        /// </summary>
        public bool Pobierz(string sConStr, int iLp)
        {
            bool bWynik = false;
            try
            {
                // Resetting before the query means stale values from an earlier call never survive
                // a miss, e.g. asking for a package number that does not exist.
                _Lp = -1;
                _Etykieta = "";
                _NrMonitorowania = "";
                // Both values are ints placed directly into the text, e.g. shipment 15 and iLp 2
                // give "... WHERE id_przesylki=15 AND Lp=2".
                string sQ = string.Format("SELECT Lp, Etykieta, NrMonitorowania FROM [dbo].[__UPS_Paczki] WHERE id_przesylki={0} AND Lp={1}", _iIDPrzesylki, iLp);

                using (SqlConnection DBcon = new SqlConnection(sConStr))
                {
                    if (DBcon.State.ToString() == "Closed") DBcon.Open();

                    using (SqlCommand cmd = new SqlCommand(sQ, DBcon))
                    {
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            // Only the first row is read if the shipment has two packages with the
                            // same sequence number.
                            if (dr.Read())
                            {
                                _Lp = int.Parse(dr["Lp"].ToString());
                                // Dodaj writes the label as binary; it is kept as the Base64 text
                                // of its bytes.
                                _Etykieta = Convert.ToBase64String((byte[])dr["Etykieta"]);
                                // A NULL tracking number or label makes the cast throw, and the
                                // catch below restores the empty defaults.
                                _NrMonitorowania = (string)dr["NrMonitorowania"];

                                bWynik = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user, and the fields are reset again, because the
                // failure may come after some of them were already assigned.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                _Lp = -1;
                _Etykieta = "";
                _NrMonitorowania = "";
            }
            return bWynik;
        }
        #endregion

        /// <summary>
        /// Holds -1 after a Pobierz call that found no row or failed, which lets a caller tell that
        /// case apart from a real sequence number.
        /// </summary>
        public int LP
        {
            get
            { return _Lp; }
            set
            { _Lp = value; }
        }

        /// <summary>
        /// After Pobierz this holds Base64 text of the stored bytes; setting it changes only this
        /// object, because Dodaj takes its label as a separate byte array.
        /// </summary>
        public string Etykieta
        {
            get
            { return _Etykieta; }
            set
            { _Etykieta = value; }
        }

        public string NrMonitorowania
        {
            get
            { return _NrMonitorowania; }
            set
            { _NrMonitorowania = value; }
        }
    }

    /// <summary>
    /// Reads and maintains the __UPS_Kraje country table used to fill country choices.
    /// </summary>
    public class DB_UPS_Kraje
    {
        /// <summary>
        /// Returns every country row, active or not, with its raw column names, through the shared
        /// Pomocne.Pomocne.Result helper with no query parameters.
        /// </summary>
        public System.Data.DataTable DajKraje(string sConStr)
        {
            System.Data.DataTable dt = Pomocne.Pomocne.Result("SELECT id_kraju, [Kod], [Opis], [Nazwa], [Aktywny] FROM [dbo].[__UPS_Kraje]", null, sConStr, false);
            
            return dt;
        }

        /// <summary>
        /// Builds the list of active countries only, sorted by id. Each item's text is the code, a
        /// dash and the name, and falls back to Opis when Nazwa is NULL. If Kod is NULL the whole
        /// text is NULL and becomes an empty string.
        /// </summary>
        public List<ListDef> ZwrocListeKrajow(string sConStr)
        {
            List<ListDef> lista = new List<ListDef>();
            using (SqlConnection cn = new SqlConnection(sConStr))
            {
                // No try block here, so connection and query errors reach the caller, while the
                // using blocks still close the connection.
                if (cn.State.ToString() == "Closed") cn.Open();

                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cn;
                    cmd.CommandText = @"SELECT [id_kraju], [Kod]+' - '+IsNull([Nazwa],[Opis]) AS Opis FROM [dbo].[__UPS_Kraje]  AS K WHERE Aktywny=1 ORDER BY 1";
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // The id is passed as text, e.g. row 5 with Kod "PL", Nazwa NULL and
                            // Opis "Polska" becomes ListDef("5", "PL - Polska").
                            lista.Add(new ListDef(dr[0].ToString(), dr[1].ToString()));
                        }
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Inserts a country. Any failure is passed on to the caller.
        /// </summary>
        public void DodajKraj(string sConStr, Kraj kraj)
        {
            try
            {                
                using (SqlConnection cn = new SqlConnection(sConStr))
                {
                    if (cn.State.ToString() == "Closed") cn.Open();

                    // CreateCommand already ties the command to this connection, so the next line
                    // assigns the same connection again and changes nothing.
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        cmd.Connection = cn;
                        cmd.CommandType = CommandType.Text;

                        cmd.CommandText = @"INSERT INTO [__UPS_Kraje]([Kod], [Opis], [Nazwa], [Aktywny]) VALUES(@P1,@P2,@P3,@P4)";

                        // The Char parameter has no size, so the length sent follows the length of
                        // kraj.sKod.
                        SqlParameter prm1 = new SqlParameter("@P1", SqlDbType.Char);
                        prm1.Direction = ParameterDirection.Input;
                        prm1.Value = kraj.sKod;
                        cmd.Parameters.Add(prm1);

                        SqlParameter prm2 = new SqlParameter("@P2", SqlDbType.NVarChar, 50);
                        prm2.Direction = ParameterDirection.Input;
                        prm2.Value = kraj.sOpis;
                        cmd.Parameters.Add(prm2);

                        SqlParameter prm3 = new SqlParameter("@P3", SqlDbType.NVarChar, 50);
                        prm3.Direction = ParameterDirection.Input;
                        prm3.Value = kraj.sNazwa;
                        cmd.Parameters.Add(prm3);

                        SqlParameter prm4 = new SqlParameter("@P4", SqlDbType.Bit);
                        prm4.Direction = ParameterDirection.Input;
                        // The bool is sent as a bit, so the country shows up in ZwrocListeKrajow
                        // only when bAkt is true.
                        prm4.Value = kraj.bAkt;
                        cmd.Parameters.Add(prm4);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows the same exception with its original stack trace, so
                // this catch behaves as if no handler were present.
                throw;
            }
        }

        /// <summary>
        /// Updates every editable column of the country with the given id. If no such id exists,
        /// nothing changes and nothing is reported; errors are passed on as in DodajKraj.
        /// </summary>
        public void AktualizujKraj(string sConStr, Kraj kraj)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(sConStr))
                {
                    if (cn.State.ToString() == "Closed") cn.Open();

                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        cmd.Connection = cn;
                        cmd.CommandType = CommandType.Text;
                        // Parameter numbers are not in column order (@P5 is Nazwa, @P3 Aktywny,
                        // @P4 the id). They are matched by name, so the order of the Add calls
                        // below does not matter.
                        cmd.CommandText = @"UPDATE [__UPS_Kraje] SET [Kod]=@P1, [Opis]=@P2, [Nazwa]=@P5, [Aktywny]=@P3 WHERE id_kraju=@P4";

                        SqlParameter prm1 = new SqlParameter("@P1", SqlDbType.Char);
                        prm1.Direction = ParameterDirection.Input;
                        prm1.Value = kraj.sKod;
                        cmd.Parameters.Add(prm1);

                        SqlParameter prm2 = new SqlParameter("@P2", SqlDbType.NVarChar, 50);
                        prm2.Direction = ParameterDirection.Input;
                        prm2.Value = kraj.sOpis;
                        cmd.Parameters.Add(prm2);

                        SqlParameter prm5 = new SqlParameter("@P5", SqlDbType.NVarChar, 50);
                        prm5.Direction = ParameterDirection.Input;
                        prm5.Value = kraj.sNazwa;
                        cmd.Parameters.Add(prm5);

                        SqlParameter prm3 = new SqlParameter("@P3", SqlDbType.Bit);
                        prm3.Direction = ParameterDirection.Input;
                        prm3.Value = kraj.bAkt;
                        cmd.Parameters.Add(prm3);

                        SqlParameter prm4 = new SqlParameter("@P4", SqlDbType.Int);
                        prm4.Direction = ParameterDirection.Input;
                        // The id only selects the row and is never itself updated.
                        prm4.Value = kraj.id;
                        cmd.Parameters.Add(prm4);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Plain data carrier for DodajKraj and AktualizujKraj. DodajKraj never sends id, so that
        /// field matters only for updates.
        /// </summary>
        public class Kraj
        {
            public int id;
            public string sKod;
            public string sOpis;
            public string sNazwa;
            public bool bAkt;
        }
    }

    /// <summary>
    /// Returns all packaging types with their columns renamed to the Polish headings Wartość, Nazwa
    /// and Aktywny, which are the names callers see in the table.
    /// </summary>
    class DB_UPS_Opakowania
    {
        public System.Data.DataTable DajOpakowania(string sConStr)
        {
            System.Data.DataTable dt = Pomocne.Pomocne.Result("SELECT id, [Value] AS [Wartość], [Description] AS [Nazwa], [Active] AS [Aktywny] FROM [dbo].[__UPS_TypyOpakowania]", null, sConStr, false);
            return dt;
        }
    }

    /// <summary>
    /// Same query shape as DB_UPS_Opakowania, but over the service table, returning inactive rows
    /// as well and using the same renamed headings.
    /// </summary>
    class DB_UPS_Uslugi
    {
        public System.Data.DataTable DajUslugi(string sConStr)
        {
            System.Data.DataTable dt = Pomocne.Pomocne.Result("SELECT id, [Value] AS [Wartość], [Description] AS [Nazwa], [Active] AS [Aktywny] FROM [dbo].[__UPS_Uslugi]", null, sConStr, false);
            return dt;
        }
    }
}
