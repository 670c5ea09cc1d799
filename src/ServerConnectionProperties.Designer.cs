namespace GenericConnection
{
    partial class ServerConnectionProperties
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
          this.ConnectionProperties = new System.Windows.Forms.DataGridView();
          this.MakeConnection = new System.Windows.Forms.Button();
          this.ConnectSuccess = new System.Windows.Forms.CheckBox();
          ((System.ComponentModel.ISupportInitialize)(this.ConnectionProperties)).BeginInit();
          this.SuspendLayout();
          // 
          // ConnectionProperties
          // 
          this.ConnectionProperties.AllowUserToAddRows = false;
          this.ConnectionProperties.AllowUserToDeleteRows = false;
          this.ConnectionProperties.Location = new System.Drawing.Point(13, 13);
          this.ConnectionProperties.Name = "ConnectionProperties";
          this.ConnectionProperties.Size = new System.Drawing.Size(240, 387);
          this.ConnectionProperties.TabIndex = 0;
          this.ConnectionProperties.Text = "dataGridView1";
          // 
          // MakeConnection
          // 
          this.MakeConnection.Location = new System.Drawing.Point(12, 406);
          this.MakeConnection.Name = "MakeConnection";
          this.MakeConnection.Size = new System.Drawing.Size(75, 23);
          this.MakeConnection.TabIndex = 1;
          this.MakeConnection.Text = "Connect";
          this.MakeConnection.Click += new System.EventHandler(this.MakeConnection_Click);
          // 
          // ConnectSuccess
          // 
          this.ConnectSuccess.AutoSize = true;
          this.ConnectSuccess.Enabled = false;
          this.ConnectSuccess.Location = new System.Drawing.Point(93, 410);
          this.ConnectSuccess.Name = "ConnectSuccess";
          this.ConnectSuccess.Size = new System.Drawing.Size(63, 17);
          this.ConnectSuccess.TabIndex = 2;
          this.ConnectSuccess.Text = "Success";
          // 
          // ServerConnectionProperties
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(267, 441);
          this.Controls.Add(this.ConnectSuccess);
          this.Controls.Add(this.MakeConnection);
          this.Controls.Add(this.ConnectionProperties);
          this.Name = "ServerConnectionProperties";
          this.Text = "ServerConnection Properties";
          this.SizeChanged += new System.EventHandler(this.ServerConnection_SizeChanged);
          ((System.ComponentModel.ISupportInitialize)(this.ConnectionProperties)).EndInit();
          this.ResumeLayout(false);
          this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView ConnectionProperties;
        private System.Windows.Forms.Button MakeConnection;
        private System.Windows.Forms.CheckBox ConnectSuccess;
    }
}
