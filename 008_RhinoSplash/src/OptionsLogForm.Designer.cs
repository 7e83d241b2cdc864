namespace RhinoSplash
{
  public partial class OptionsLogForm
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.button1 = new System.Windows.Forms.Button();
      this.comboBox1 = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.dataLogLines = new System.Windows.Forms.DataGridView();
      this.Date = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.LogLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.HostID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.UserID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.UserEmail = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.dataLogLines)).BeginInit();
      this.SuspendLayout();
      // 
      // button1
      // 
      this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button1.Location = new System.Drawing.Point(388, 408);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(75, 23);
      this.button1.TabIndex = 1;
      this.button1.Text = "Close";
      this.button1.UseVisualStyleBackColor = true;
      // 
      // comboBox1
      // 
      this.comboBox1.FormattingEnabled = true;
      this.comboBox1.Items.AddRange(new object[] {
            "Debug",
            "Success",
            "Warning",
            "Error"});
      this.comboBox1.Location = new System.Drawing.Point(179, 7);
      this.comboBox1.Name = "comboBox1";
      this.comboBox1.Size = new System.Drawing.Size(284, 21);
      this.comboBox1.TabIndex = 3;
      this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 7);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(160, 13);
      this.label1.TabIndex = 4;
      this.label1.Text = "Show events of at least severity:";
      // 
      // dataLogLines
      // 
      this.dataLogLines.AllowUserToAddRows = false;
      this.dataLogLines.AllowUserToDeleteRows = false;
      this.dataLogLines.AllowUserToOrderColumns = true;
      this.dataLogLines.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataLogLines.BackgroundColor = System.Drawing.Color.White;
      this.dataLogLines.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.dataLogLines.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataLogLines.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Date,
            this.LogLevel,
            this.Message,
            this.HostID,
            this.UserID,
            this.UserEmail});
      this.dataLogLines.Location = new System.Drawing.Point(12, 34);
      this.dataLogLines.Name = "dataLogLines";
      this.dataLogLines.ReadOnly = true;
      this.dataLogLines.RowHeadersVisible = false;
      this.dataLogLines.Size = new System.Drawing.Size(451, 368);
      this.dataLogLines.TabIndex = 5;
      // 
      // Date
      // 
      this.Date.HeaderText = "Date";
      this.Date.Name = "Date";
      this.Date.ReadOnly = true;
      // 
      // LogLevel
      // 
      this.LogLevel.HeaderText = "Log Level";
      this.LogLevel.Name = "LogLevel";
      this.LogLevel.ReadOnly = true;
      // 
      // Message
      // 
      this.Message.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.Message.HeaderText = "Message";
      this.Message.Name = "Message";
      this.Message.ReadOnly = true;
      // 
      // HostID
      // 
      this.HostID.HeaderText = "Host ID";
      this.HostID.Name = "HostID";
      this.HostID.ReadOnly = true;
      this.HostID.Visible = false;
      // 
      // UserID
      // 
      this.UserID.HeaderText = "User ID";
      this.UserID.Name = "UserID";
      this.UserID.ReadOnly = true;
      this.UserID.Visible = false;
      // 
      // UserEmail
      // 
      this.UserEmail.HeaderText = "Email";
      this.UserEmail.Name = "UserEmail";
      this.UserEmail.ReadOnly = true;
      this.UserEmail.Visible = false;
      // 
      // OptionsLogForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(475, 443);
      this.Controls.Add(this.dataLogLines);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.comboBox1);
      this.Controls.Add(this.button1);
      this.Name = "OptionsLogForm";
      this.Text = "McNeel Update Log Viewer";
      ((System.ComponentModel.ISupportInitialize)(this.dataLogLines)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.ComboBox comboBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DataGridView dataLogLines;
    private System.Windows.Forms.DataGridViewTextBoxColumn Date;
    private System.Windows.Forms.DataGridViewTextBoxColumn LogLevel;
    private System.Windows.Forms.DataGridViewTextBoxColumn Message;
    private System.Windows.Forms.DataGridViewTextBoxColumn HostID;
    private System.Windows.Forms.DataGridViewTextBoxColumn UserID;
    private System.Windows.Forms.DataGridViewTextBoxColumn UserEmail;
  }
}
