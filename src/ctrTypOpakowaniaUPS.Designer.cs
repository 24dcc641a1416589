namespace i_KurierUPS
{
    partial class ctrTypOpakowaniaUPS
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radGridOpakowania = new Telerik.WinControls.UI.RadGridView();
            ((System.ComponentModel.ISupportInitialize)(this.radGridOpakowania)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridOpakowania.MasterTemplate)).BeginInit();
            this.SuspendLayout();
            // 
            // radGridOpakowania
            // 
            this.radGridOpakowania.BackColor = System.Drawing.SystemColors.Control;
            this.radGridOpakowania.Cursor = System.Windows.Forms.Cursors.Default;
            this.radGridOpakowania.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radGridOpakowania.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.radGridOpakowania.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radGridOpakowania.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radGridOpakowania.Location = new System.Drawing.Point(0, 0);
            // 
            // radGridOpakowania
            // 
            this.radGridOpakowania.MasterTemplate.AllowAddNewRow = false;
            this.radGridOpakowania.MasterTemplate.AllowDragToGroup = false;
            this.radGridOpakowania.MasterTemplate.AutoSizeColumnsMode = Telerik.WinControls.UI.GridViewAutoSizeColumnsMode.Fill;
            this.radGridOpakowania.Name = "radGridOpakowania";
            this.radGridOpakowania.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.radGridOpakowania.Size = new System.Drawing.Size(434, 150);
            this.radGridOpakowania.TabIndex = 0;
            this.radGridOpakowania.Text = "radGridView1";
            // 
            // ctrTypOpakowaniaUPS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radGridOpakowania);
            this.Name = "ctrTypOpakowaniaUPS";
            this.Size = new System.Drawing.Size(434, 150);
            ((System.ComponentModel.ISupportInitialize)(this.radGridOpakowania.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridOpakowania)).EndInit();
            this.ResumeLayout(false);
        }

        private Telerik.WinControls.UI.RadGridView radGridOpakowania;
    }
}
