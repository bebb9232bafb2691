namespace BX_SetIPParm_Dll_space
{
    partial class Form1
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
            this.listView_IP = new System.Windows.Forms.ListView();
            this.columnHeader_IP = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Port = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Mac = new System.Windows.Forms.ColumnHeader();
            this.label_IP = new System.Windows.Forms.Label();
            this.textBox_IP = new System.Windows.Forms.TextBox();
            this.label_Port = new System.Windows.Forms.Label();
            this.textBox_Port = new System.Windows.Forms.TextBox();
            this.btn_Find = new System.Windows.Forms.Button();
            this.btn_Read = new System.Windows.Forms.Button();
            this.btn_Set = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listView_IP
            // 
            this.listView_IP.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_IP,
            this.columnHeader_Port,
            this.columnHeader_Mac});
            this.listView_IP.FullRowSelect = true;
            this.listView_IP.HideSelection = false;
            this.listView_IP.Location = new System.Drawing.Point(12, 12);
            this.listView_IP.MultiSelect = false;
            this.listView_IP.Name = "listView_IP";
            this.listView_IP.Size = new System.Drawing.Size(460, 180);
            this.listView_IP.TabIndex = 0;
            this.listView_IP.View = System.Windows.Forms.View.Details;
            this.columnHeader_IP.Width = 130;
            this.columnHeader_Port.Width = 80;
            this.columnHeader_Mac.Width = 220;
            // 
            // label_IP
            // 
            this.label_IP.Location = new System.Drawing.Point(12, 208);
            this.label_IP.Name = "label_IP";
            this.label_IP.Size = new System.Drawing.Size(80, 20);
            // 
            // textBox_IP
            // 
            this.textBox_IP.Location = new System.Drawing.Point(95, 205);
            this.textBox_IP.Name = "textBox_IP";
            this.textBox_IP.Size = new System.Drawing.Size(130, 21);
            this.textBox_IP.TabIndex = 1;
            // 
            // label_Port
            // 
            this.label_Port.Location = new System.Drawing.Point(245, 208);
            this.label_Port.Name = "label_Port";
            this.label_Port.Size = new System.Drawing.Size(60, 20);
            // 
            // textBox_Port
            // 
            this.textBox_Port.Location = new System.Drawing.Point(310, 205);
            this.textBox_Port.Name = "textBox_Port";
            this.textBox_Port.Size = new System.Drawing.Size(80, 21);
            this.textBox_Port.TabIndex = 2;
            // 
            // btn_Find
            // 
            this.btn_Find.Location = new System.Drawing.Point(95, 245);
            this.btn_Find.Name = "btn_Find";
            this.btn_Find.Size = new System.Drawing.Size(80, 28);
            this.btn_Find.TabIndex = 3;
            this.btn_Find.Click += new System.EventHandler(this.btn_Find_Click);
            // 
            // btn_Read
            // 
            this.btn_Read.Location = new System.Drawing.Point(200, 245);
            this.btn_Read.Name = "btn_Read";
            this.btn_Read.Size = new System.Drawing.Size(80, 28);
            this.btn_Read.TabIndex = 4;
            this.btn_Read.Click += new System.EventHandler(this.btn_Read_Click);
            // 
            // btn_Set
            // 
            this.btn_Set.Location = new System.Drawing.Point(305, 245);
            this.btn_Set.Name = "btn_Set";
            this.btn_Set.Size = new System.Drawing.Size(80, 28);
            this.btn_Set.TabIndex = 5;
            this.btn_Set.Click += new System.EventHandler(this.btn_Set_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(484, 290);
            this.Controls.Add(this.listView_IP);
            this.Controls.Add(this.label_IP);
            this.Controls.Add(this.textBox_IP);
            this.Controls.Add(this.label_Port);
            this.Controls.Add(this.textBox_Port);
            this.Controls.Add(this.btn_Find);
            this.Controls.Add(this.btn_Read);
            this.Controls.Add(this.btn_Set);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView listView_IP;
        private System.Windows.Forms.ColumnHeader columnHeader_IP;
        private System.Windows.Forms.ColumnHeader columnHeader_Port;
        private System.Windows.Forms.ColumnHeader columnHeader_Mac;
        private System.Windows.Forms.Label label_IP;
        private System.Windows.Forms.TextBox textBox_IP;
        private System.Windows.Forms.Label label_Port;
        private System.Windows.Forms.TextBox textBox_Port;
        private System.Windows.Forms.Button btn_Find;
        private System.Windows.Forms.Button btn_Read;
        private System.Windows.Forms.Button btn_Set;
    }
}
