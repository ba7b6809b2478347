namespace TrifoliumTimer {
  partial class NumInputDialog {

    private void InitializeComponent() {
      this.numericUpDown = new global::System.Windows.Forms.NumericUpDown();
      this.buttonOK = new global::System.Windows.Forms.Button();
      this.buttonCancel = new global::System.Windows.Forms.Button();
      ((global::System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
      base.SuspendLayout();
      this.numericUpDown.Font = new global::System.Drawing.Font("Arial", 14.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
      this.numericUpDown.Location = new global::System.Drawing.Point(12, 12);
      this.numericUpDown.Maximum = 99;
      this.numericUpDown.Minimum = 0;
      this.numericUpDown.Name = "numericUpDown";
      this.numericUpDown.Size = new global::System.Drawing.Size(150, 29);
      this.numericUpDown.TabIndex = 0;
      this.buttonOK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new global::System.Drawing.Point(12, 50);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new global::System.Drawing.Size(72, 26);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new global::System.EventHandler(this.buttonOK_Click);
      this.buttonCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new global::System.Drawing.Point(90, 50);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new global::System.Drawing.Size(72, 26);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      base.AcceptButton = this.buttonOK;
      base.CancelButton = this.buttonCancel;
      base.ClientSize = new global::System.Drawing.Size(174, 88);
      base.Controls.Add(this.numericUpDown);
      base.Controls.Add(this.buttonOK);
      base.Controls.Add(this.buttonCancel);
      base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
      base.MaximizeBox = false;
      base.MinimizeBox = false;
      base.Name = "NumInputDialog";
      base.ShowInTaskbar = false;
      base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "TrifoliumTimer";
      ((global::System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
      base.ResumeLayout(false);
    }

    private global::System.Windows.Forms.NumericUpDown numericUpDown;
    private global::System.Windows.Forms.Button buttonOK;
    private global::System.Windows.Forms.Button buttonCancel;
  }
}
