// Stand-in for Telerik's RadGridView (Telerik UI for WinForms is not served by any registry here).
// A plain WinForms grid on System.Windows.Forms.DataGridView with only the members that
// ctrTypOpakowaniaUPS and ctrUslugiUPS call.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode
    {
        None,
        Fill
    }

    public class RadGridView : DataGridView
    {
        private GridViewTemplate _MasterTemplate;
        private List<string> _Ukryte = new List<string>();

        public RadGridView()
        {
            _MasterTemplate = new GridViewTemplate(this);
        }

        public GridViewTemplate MasterTemplate
        {
            get { return _MasterTemplate; }
        }

        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // Columns are made from the binding context; a grid not yet on a form has none.
                if (BindingContext == null)
                    BindingContext = new BindingContext();
                base.DataSource = value;
            }
        }

        public new GridViewColumnCollection Columns
        {
            get { return new GridViewColumnCollection(this); }
        }

        internal bool CzyWidoczna(string sNazwa)
        {
            return base.Columns[sNazwa].Visible;
        }

        internal void UstawWidocznosc(string sNazwa, bool bWidoczna)
        {
            _Ukryte.Remove(sNazwa);
            if (!bWidoczna)
                _Ukryte.Add(sNazwa);
            base.Columns[sNazwa].Visible = bWidoczna;
        }

        // The grid makes its columns anew when it is put on a form; a hidden column stays hidden.
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            if (_Ukryte.Contains(e.Column.Name))
                e.Column.Visible = false;
        }
    }

    public class GridViewTemplate : ISupportInitialize
    {
        private DataGridView _Grid;

        public GridViewTemplate(DataGridView grid)
        {
            _Grid = grid;
        }

        public bool AllowAddNewRow
        {
            get { return _Grid.AllowUserToAddRows; }
            set { _Grid.AllowUserToAddRows = value; }
        }

        public bool AllowEditRow
        {
            get { return !_Grid.ReadOnly; }
            set { _Grid.ReadOnly = !value; }
        }

        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get { return _Grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill ? GridViewAutoSizeColumnsMode.Fill : GridViewAutoSizeColumnsMode.None; }
            set { _Grid.AutoSizeColumnsMode = value == GridViewAutoSizeColumnsMode.Fill ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; }
        }

        // DataGridView has neither grouping nor a cell context menu of its own.
        public bool AllowDragToGroup { get; set; }

        public bool AllowCellContextMenu { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class GridViewColumnCollection
    {
        private RadGridView _Grid;

        public GridViewColumnCollection(RadGridView grid)
        {
            _Grid = grid;
        }

        public GridViewDataColumn this[string sNazwa]
        {
            get { return new GridViewDataColumn(_Grid, sNazwa); }
        }
    }

    public class GridViewDataColumn
    {
        private RadGridView _Grid;
        private string _Nazwa;

        public GridViewDataColumn(RadGridView grid, string sNazwa)
        {
            _Grid = grid;
            _Nazwa = sNazwa;
        }

        public bool IsVisible
        {
            get { return _Grid.CzyWidoczna(_Nazwa); }
            set { _Grid.UstawWidocznosc(_Nazwa, value); }
        }
    }
}
