/*
 * A user control that shows services in a grid. Set UstawConnectionString first, then call
 * ZasilGrida, which binds the grid to DB_UPS_Uslugi.DajUslugi and hides the id column.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

namespace i_KurierUPS
{
    public partial class ctrUslugiUPS : UserControl
    {
        string sConStr = "";

        public string UstawConnectionString
        {
            set { sConStr = value; }
        }

        public ctrUslugiUPS()
        {
            InitializeComponent();
            
        }


        public void ZasilGrida()
        {
            DB_UPS_Uslugi USLUGI = new DB_UPS_Uslugi();
            radGridUslugi.DataSource = USLUGI.DajUslugi(sConStr);
            radGridUslugi.Columns["id"].IsVisible = false;
        }



        
    }
}
