/*
 * Loads the shipments in a date range for data binding. It calls the __UPS_DajPrzesylki procedure
 * with DataOd and DataDo, and whatever Pomocne.GetData returns for that command becomes the
 * DataSource of a new BindingSource.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using Pomocne;


namespace i_KurierUPS
{
    public class DB_UPS_Przesylki
    {
        public BindingSource DajPrzesylki(DateTime dataOd, DateTime dataDo, string sConStr)
        {
            // Tworze obiekt query pobierajacy zrodlo danych
            BindingSource bsPrzesylki = new BindingSource();

            // Wolam procedure skladowana
            using (SqlConnection sqlConn = new SqlConnection(sConStr))
            {
                if (sqlConn.State.ToString() == "Closed")
                    sqlConn.Open();

                using (SqlCommand sqlComm = new SqlCommand("__UPS_DajPrzesylki", sqlConn))
                {
                    sqlComm.Connection = sqlConn;
                    sqlComm.CommandType = CommandType.StoredProcedure;

                    sqlComm.Parameters.Add("DataOd", SqlDbType.DateTime);
                    sqlComm.Parameters["DataOd"].Value = dataOd;

                    sqlComm.Parameters.Add("DataDo", SqlDbType.DateTime);
                    sqlComm.Parameters["DataDo"].Value = dataDo;

                    // GetData has to read the results inside this block, because the connection is
                    // disposed as soon as the block ends.
                    bsPrzesylki.DataSource = Pomocne.Pomocne.GetData(sqlComm);
                }
            }

            return bsPrzesylki;
        }
    }
}
