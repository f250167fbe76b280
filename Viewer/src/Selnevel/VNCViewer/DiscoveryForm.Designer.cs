namespace Selnevel.VNCViewer
{
    partial class DiscoveryForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscoveryForm));
            this.labelDeviceList = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.listViewInfo = new System.Windows.Forms.ListView();
            this.columnHeaderIP = new System.Windows.Forms.ColumnHeader();
            this.labelDeviceCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelDeviceList
            // 
            resources.ApplyResources(this.labelDeviceList, "labelDeviceList");
            this.labelDeviceList.Name = "labelDeviceList";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonRetry
            // 
            resources.ApplyResources(this.buttonRetry, "buttonRetry");
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.ButtonRetry_Click);
            // 
            // listViewInfo
            // 
            resources.ApplyResources(this.listViewInfo, "listViewInfo");
            this.listViewInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderIP});
            this.listViewInfo.GridLines = true;
            this.listViewInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewInfo.HideSelection = false;
            this.listViewInfo.Name = "listViewInfo";
            this.listViewInfo.UseCompatibleStateImageBehavior = false;
            this.listViewInfo.View = System.Windows.Forms.View.Details;
            this.listViewInfo.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ListViewInfo_ItemSelectionChanged);
            this.listViewInfo.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListViewInfo_MouseDoubleClick);
            // 
            // columnHeaderIP
            // 
            resources.ApplyResources(this.columnHeaderIP, "columnHeaderIP");
            // 
            // labelDeviceCount
            // 
            resources.ApplyResources(this.labelDeviceCount, "labelDeviceCount");
            this.labelDeviceCount.Name = "labelDeviceCount";
            // 
            // DiscoveryForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelDeviceCount);
            this.Controls.Add(this.listViewInfo);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelDeviceList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiscoveryForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.DiscoveryForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDeviceList;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonRetry;
        private System.Windows.Forms.ListView listViewInfo;
        private System.Windows.Forms.ColumnHeader columnHeaderIP;
        private System.Windows.Forms.Label labelDeviceCount;
    }
}
