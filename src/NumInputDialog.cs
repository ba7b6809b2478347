using System;
using System.Windows.Forms;

namespace TrifoliumTimer {
  public partial class NumInputDialog : Form {
    public int number;

    public NumInputDialog(int value) {
      InitializeComponent();

      // Normalised hours can pass 99, the most the box takes.
      numericUpDown.Value = Math.Min(value, numericUpDown.Maximum);
    }

    private void buttonOK_Click(object sender, EventArgs e) {
      number = (int)numericUpDown.Value;
    }
  }
}
