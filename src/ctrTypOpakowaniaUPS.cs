/*
 * Binds the grid to whatever DB_UPS_Opakowania.DajOpakowania returns for the given connection
 * string, then hides its id column.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace i_KurierUPS
{
    public partial class ctrTypOpakowaniaUPS : UserControl
    {
        public ctrTypOpakowaniaUPS()
        {
            InitializeComponent();
        }

        public void ZasilGrida(string sConStr)
        {
            DB_UPS_Opakowania Opakowania = new DB_UPS_Opakowania();
            this.radGridOpakowania.DataSource = Opakowania.DajOpakowania(sConStr);

            // Columns come from binding, so this must follow the DataSource assignment.
            this.radGridOpakowania.Columns["id"].IsVisible = false;
        }
    }
}
