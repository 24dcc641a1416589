/*
 * Turns UPS shipment data held in SQL Server into label PDFs and stores related links and lookups.
 * DajEtykiety reads the stored label images for one shipment, and UtworzPdfZGIF writes them into a
 * fresh temporary PDF. PokazEtykiety or WydrukEtykiety then hand that file to the PDF viewer or
 * the printer, using the configured default label printer. DajDanePodmiotu fills an address object
 * from a stored procedure's output parameters, ZapiszPowiazanie inserts a row linking a shipment,
 * contractor and document, and DajKodKrajuDla looks up a country code by name. Each method opens
 * and disposes its own connection from the given connection string, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using Pomocne;
using System.IO;


namespace i_KurierUPS
{
    public class DB_UPS
    {
        /// <summary>
        /// Pokazuje podgląd w PDF
        /// </summary>
        public static Boolean PokazEtykiety(string sConStr, int id_przesylki)
        {
            // True once the PDF was handed to the viewer.
            bool returnValue = false;

            // Any failure while reading labels, building the PDF or opening the viewer is shown in
            // a message box titled with the method name, and the method then returns false.
            try
            {
                List<Byte[]> Lista_Etykiet = DajEtykiety(sConStr, id_przesylki);

                // A shipment with no label rows produces no PDF and returns false, with no
                // message.
                if (Lista_Etykiet.Count > 0)
                {
                    // Each call builds a new temporary PDF holding all labels of the shipment.
                    string sPlik = UtworzPdfZGIF(Lista_Etykiet, false);
                    PomocnePDF.PDF.Wyswietl(sPlik, Properties.Settings.Default.DomyslnaDrukarkaEtykiet);
                    returnValue = true;
                }
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message, "PokazEtykiety");
            }

            return returnValue;
        }



        /// <summary>
        /// Pobiera dane zlecajacego, odbiorcy czy adresu sendera
        /// </summary>
        public static _DaneAdresoweUPS DajDanePodmiotu(string sConStr)
        {
            // Przygotowuje
            _DaneAdresoweUPS DanePodmiotu = new _DaneAdresoweUPS();
            
            // Any error, including a failed connection or procedure call, is rethrown as a plain
            // Exception whose message carries the original message and stack trace, so callers no
            // longer see the original exception type.
            try
            {
                using (SqlConnection conn = new SqlConnection(sConStr))
                {
                    conn.Open();

                    using (SqlCommand sProc = new SqlCommand())
                    {
                        sProc.CommandType = CommandType.StoredProcedure;
                        sProc.Connection = conn;
                        sProc.CommandText = "__UPS_DajDanePodmiotu";

                        // All seven values come back as output parameters of up to 50 characters,
                        // and the procedure takes no inputs, so the result depends only on the
                        // connection string.
                        SqlParameter pNazwaPelna = new SqlParameter("@NazwaPelna", SqlDbType.VarChar, 50);
                        pNazwaPelna.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pNazwaPelna);

                        SqlParameter pAdres = new SqlParameter("@Adres", SqlDbType.VarChar, 50);
                        pAdres.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pAdres);

                        SqlParameter pKod = new SqlParameter("@Kod", SqlDbType.VarChar, 50);
                        pKod.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pKod);

                        SqlParameter pMiasto = new SqlParameter("@Miasto", SqlDbType.VarChar, 50);
                        pMiasto.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pMiasto);
                        
                        SqlParameter pKraj = new SqlParameter("@Kraj", SqlDbType.VarChar, 50);
                        pKraj.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pKraj);

                        SqlParameter pTelefon = new SqlParameter("@Telefon", SqlDbType.VarChar, 50);
                        pTelefon.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pTelefon);

                        SqlParameter pEmail = new SqlParameter("@Email", SqlDbType.VarChar, 50);
                        pEmail.Direction = ParameterDirection.Output;
                        sProc.Parameters.Add(pEmail);
                        
                        sProc.ExecuteNonQuery();

                        // Odczytuje dane i zasilam nimi obiekt
                        DanePodmiotu.Contact = "";
                        // A NULL output value becomes an empty string through ToString, so no
                        // field is left null.
                        DanePodmiotu.Name = pNazwaPelna.Value.ToString();
                        DanePodmiotu.Adres1 = pAdres.Value.ToString();
                        DanePodmiotu.ZipCode = pKod.Value.ToString();
                        DanePodmiotu.City = pMiasto.Value.ToString();
                        // The country code is set to PL whatever the procedure returns in @Kraj,
                        // and Contact is always empty.
                        DanePodmiotu.CountryCode = "PL";
                        DanePodmiotu.Phone = pTelefon.Value.ToString();
                        DanePodmiotu.Email = pEmail.Value.ToString();
                    }
                }
            }
            catch (Exception Exc)
            {
                throw new Exception(String.Format("Błąd:{0}\nŚlad:{1}", Exc.Message, Exc.StackTrace));
            }
            return DanePodmiotu;
        }



        /// <summary>
        /// Wydruk na etykiecioodropwiadarce metką T i zastawkami
        /// </summary>
        public static Boolean WydrukEtykiety(string sConStr, int id_przesylki)
        {
            // True once the PDF was handed to the printer.
            bool returnValue = false;

            // Follows the same flow as PokazEtykiety, except that the PDF is sent straight to the
            // label printer; failures show a message box and return false.
            try
            {
                List<Byte[]> Lista_Etykiet = DajEtykiety(sConStr, id_przesylki);

                if (Lista_Etykiet.Count > 0)
                {
                    string sPlik = UtworzPdfZGIF(Lista_Etykiet, false);
                    PomocnePDF.PDF.Drukuj(sPlik, Properties.Settings.Default.DomyslnaDrukarkaEtykiet);
                    returnValue = true;
                }
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message, "WydrukEtykiety");
            }

            return returnValue;
        }



        /// <summary>
        /// Pobiera listę BLOBów z UPS-owymi etykietami
        /// w obrębie paczki
        /// </summary>
        private static List<Byte[]>DajEtykiety(string sConStr, int id_przesylki)
        {
            // Only the Etykieta column is read, and the list keeps rows in the order the reader
            // returns them.
            List<Byte[]> _ListaEtykiet = new List<byte[]>();
            byte[] image;

            string SQL = "SELECT Lp, Etykieta, NrMonitorowania FROM [dbo].[__UPS_Paczki] WHERE id_przesylki=@id_przesylki";
                
            using (SqlConnection conn = new SqlConnection(sConStr))
            {
                // The connection was just created, so it is always Closed here and Open runs on
                // every call.
                if (conn.State.ToString() == "Closed")
                    conn.Open();

                using (SqlCommand Komenda = new SqlCommand(SQL, conn)) 
                {
                    Komenda.Parameters.Add("@id_przesylki", SqlDbType.Int).Value = id_przesylki;

                    // Errors are not caught here; they reach PokazEtykiety or WydrukEtykiety,
                    // which show them.
                    using (SqlDataReader Dane = Komenda.ExecuteReader())
                    {
                        if (Dane.HasRows)
                        {
                            while (Dane.Read())
                            {
                                // Each Etykieta value must be non-NULL binary, since it is cast
                                // straight to a byte array.
                                image = (byte[])Dane["Etykieta"];
                                _ListaEtykiet.Add(image);
                            }
                        }
                    }
                }
            }
            
            return _ListaEtykiet;
        }


        /// <summary>
        /// Na wejsciu podaje liste GIFow w BLOBie
        /// które należy wrzucić do pliku PDF-a
        /// oraz informację czy należy go rotatować
        /// przy wrzucaniu do PDF/A
        /// </summary>
        private static string UtworzPdfZGIF(List<Byte[]> _Etykiety, bool bCzyObracac = false)
        {
            string sPlik;

            // The temp folder plus a new GUID gives a unique file name on each call, so separate
            // previews do not overwrite each other.
            sPlik = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".pdf";

            // The 288 by 144 point size and the 40-point margins are set at construction;
            // SetPageSize then switches the pages to A4 landscape and keeps those margins.
            iTextSharp.text.Document doc = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(288, 144), 40, 40, 40, 40);
            doc.SetPageSize(iTextSharp.text.PageSize.A4.Rotate());
            // The writer must be attached before Open so that content added afterwards is written
            // to the file at sPlik.
            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, new FileStream(sPlik, FileMode.OpenOrCreate));
            doc.Open();

            for (int x = 0; x < _Etykiety.Count; x++)
            {
                // GetInstance detects the image format from the bytes, so each stored label must
                // be in a format iTextSharp can read.
                iTextSharp.text.Image etykietaUPS = iTextSharp.text.Image.GetInstance(_Etykiety[x]);
                etykietaUPS.RotationDegrees = -90;
                // Setting 600 dpi records the resolution only; the size on the page comes from
                // ScaleToFit next.
                etykietaUPS.SetDpi(600, 600);
                // Scales the image proportionally to fit the full page size, 842 by 595 points for
                // A4 landscape, without subtracting the margins.
                etykietaUPS.ScaleToFit(doc.PageSize.Width, doc.PageSize.Height);
	            doc.Add(etykietaUPS);
            }
                     	
            // Closing the document completes the PDF in the file before the path is returned for
            // viewing or printing.
            doc.Close();
            return sPlik;
        }


        /// <summary>
        /// Powinno zapisać powiązanie pomiędzy przesyłką UPSową
        /// a kontrahentem i dokumentem w bazie HAN
        /// W przypadku kiedy nie znamy id_dok (przeglądarka przesyłek
        /// id_dok będzie 0
        /// </summary>
        public static bool ZapiszPowiazanie(string sConStr, int id_przesylki, int id_kh, int id_dok)
        {
            // Returns true only when the INSERT ran without error; any exception, such as a failed
            // connection or a rejected row, is swallowed and reported only as false.
            bool sql_OK = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(sConStr))
                {
                    if (conn.State.ToString() == "Closed")
                        conn.Open();

                    using (SqlCommand Komenda = new SqlCommand())
                    {
                        Komenda.CommandType = CommandType.Text;
                        Komenda.Connection = conn;

                        // Dodawanie w naglowku
                        Komenda.CommandText = "INSERT INTO [__UPS_Przesylki_Powiazania](id_przesylki, id_kh, id_dokumentu) VALUES(@P1, @P2, @P3)";

                        SqlParameter p1 = new SqlParameter("@P1", SqlDbType.Int);
                        p1.Direction = ParameterDirection.Input;
                        p1.Value = id_przesylki;
                        Komenda.Parameters.Add(p1);

                        SqlParameter p2 = new SqlParameter("@P2", SqlDbType.Int);
                        p2.Direction = ParameterDirection.Input;
                        p2.Value = id_kh;
                        Komenda.Parameters.Add(p2);

                        SqlParameter p3 = new SqlParameter("@P3", SqlDbType.Int);
                        p3.Direction = ParameterDirection.Input;
                        p3.Value = id_dok;
                        Komenda.Parameters.Add(p3);

                        Komenda.ExecuteNonQuery();
                        sql_OK = true;
                    }
                }
            }
            catch
            {
            }

            return sql_OK;
        }


        /// <summary>
        /// Podaje ISO-wą nazwę kraju
        /// </summary>
        public static string DajKodKrajuDla(string sConStr, string sNazwa)
        {
            // Empty when the name is not found or the value is NULL; a failed query is passed on.
            string KodKraju = "";

            try
            {
                using (SqlConnection conn = new SqlConnection(sConStr))
                {
                    if (conn.State.ToString() == "Closed")
                        conn.Open();

                    string SQL = "SELECT Kod FROM vKraje WHERE Nazwa = @Nazwa";
                    using (SqlCommand Komenda = new SqlCommand(SQL, conn))
                    {
                        // A null name is sent as an empty string, so the query still runs and
                        // matches only a row whose Nazwa is empty.
                        Komenda.Parameters.Add("@Nazwa", SqlDbType.NVarChar).Value = sNazwa ?? "";
                        object wynik = Komenda.ExecuteScalar();
                        // ExecuteScalar returns null when no row matches and DBNull for a NULL
                        // Kod, and both become an empty string; if several rows match, the first
                        // row's Kod is used.
                        KodKraju = (wynik == null || wynik == DBNull.Value) ? "" : wynik.ToString();
                    }
                }
            }
            catch (Exception)
            {
                // Query errors pass to the caller unchanged, with their original stack trace.
                throw;
            }

            return KodKraju;
        }

    }
}
