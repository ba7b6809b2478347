/*
 * Shows product name and version in a dialog closed by OK.
 */
using System.Windows.Forms;

namespace TrifoliumTimer {
  public partial class About : Form {

    public About() {
      InitializeComponent();

      labelName.Text = Application.ProductName + " " + Application.ProductVersion;
    }
  }
}
