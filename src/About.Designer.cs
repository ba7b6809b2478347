namespace TrifoliumTimer {
  partial class About {

    private void InitializeComponent() {
      this.labelName = new global::System.Windows.Forms.Label();
      this.buttonOK = new global::System.Windows.Forms.Button();
      base.SuspendLayout();
      this.labelName.AutoSize = true;
      this.labelName.Location = new global::System.Drawing.Point(12, 16);
      this.labelName.Name = "labelName";
      this.labelName.TabIndex = 0;
      this.buttonOK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new global::System.Drawing.Point(162, 48);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new global::System.Drawing.Size(72, 26);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      base.AcceptButton = this.buttonOK;
      base.CancelButton = this.buttonOK;
      base.ClientSize = new global::System.Drawing.Size(246, 86);
      base.Controls.Add(this.labelName);
      base.Controls.Add(this.buttonOK);
      base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
      base.MaximizeBox = false;
      base.MinimizeBox = false;
      base.Name = "About";
      base.ShowInTaskbar = false;
      base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "About";
      base.ResumeLayout(false);
      base.PerformLayout();
    }

    private global::System.Windows.Forms.Label labelName;
    private global::System.Windows.Forms.Button buttonOK;
  }
}
