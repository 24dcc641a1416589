namespace i_KurierUPS
{
    partial class ctrUslugiUPS
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radGridUslugi = new Telerik.WinControls.UI.RadGridView();
            ((System.ComponentModel.ISupportInitialize)(this.radGridUslugi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridUslugi.MasterTemplate)).BeginInit();
            this.SuspendLayout();
            // 
            // radGridUslugi
            // 
            this.radGridUslugi.BackColor = System.Drawing.SystemColors.Control;
            this.radGridUslugi.Cursor = System.Windows.Forms.Cursors.Default;
            this.radGridUslugi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radGridUslugi.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.radGridUslugi.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radGridUslugi.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radGridUslugi.Location = new System.Drawing.Point(0, 0);
            // 
            // 
            // 
            this.radGridUslugi.MasterTemplate.AllowAddNewRow = false;
            this.radGridUslugi.MasterTemplate.AllowCellContextMenu = false;
            this.radGridUslugi.MasterTemplate.AllowDragToGroup = false;
            this.radGridUslugi.MasterTemplate.AllowEditRow = false;
            this.radGridUslugi.MasterTemplate.AutoSizeColumnsMode = Telerik.WinControls.UI.GridViewAutoSizeColumnsMode.Fill;
            this.radGridUslugi.Name = "radGridUslugi";
            this.radGridUslugi.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.radGridUslugi.Size = new System.Drawing.Size(435, 198);
            this.radGridUslugi.TabIndex = 0;
            this.radGridUslugi.Text = "radGridView1";
            // 
            // ctrUslugiUPS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radGridUslugi);
            this.Name = "ctrUslugiUPS";
            this.Size = new System.Drawing.Size(435, 198);
            ((System.ComponentModel.ISupportInitialize)(this.radGridUslugi.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGridUslugi)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadGridView radGridUslugi;
    }
}
