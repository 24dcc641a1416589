using System.Data;
using System.Data.SqlClient;

namespace Pomocne
{
    /// <summary>
    /// Pomocnicze funkcje bazodanowe
    /// </summary>
    public class Pomocne
    {
        /// <summary>
        /// Wykonuje polecenie na jego połączeniu i zwraca wiersze jako DataTable
        /// </summary>
        public static DataTable GetData(SqlCommand sqlComm)
        {
            DataTable dt = new DataTable();

            using (SqlDataReader Dane = sqlComm.ExecuteReader())
            {
                dt.Load(Dane);
            }

            return dt;
        }

        /// <summary>
        /// Otwiera połączenie, wykonuje zapytanie (lub procedurę) z parametrami
        /// i zwraca wynik jako DataTable
        /// </summary>
        public static DataTable Result(string sSQL, SqlParameter[] Parametry, string sConStr, bool bCzyProcedura)
        {
            using (SqlConnection conn = new SqlConnection(sConStr))
            {
                conn.Open();

                using (SqlCommand Komenda = new SqlCommand(sSQL, conn))
                {
                    Komenda.CommandType = bCzyProcedura ? CommandType.StoredProcedure : CommandType.Text;

                    if (Parametry != null)
                        Komenda.Parameters.AddRange(Parametry);

                    return GetData(Komenda);
                }
            }
        }
    }

    /// <summary>
    /// Pozycja listy: wartość i tekst pokazywany w kontrolce
    /// </summary>
    public class ListDef
    {
        private string _Wartosc;
        private string _Tekst;

        public ListDef(string sWartosc, string sTekst)
        {
            _Wartosc = sWartosc;
            _Tekst = sTekst;
        }

        public string Wartosc
        {
            get { return _Wartosc; }
        }

        public string Tekst
        {
            get { return _Tekst; }
        }

        public override string ToString()
        {
            return _Tekst;
        }
    }
}
