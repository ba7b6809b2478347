/*
 * Starts the timer window on the UI thread, handing it the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace TrifoliumTimer {
  static class Program {
    [STAThread]
    static void Main(string[] args) {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new Form1(args));
    }
  }
}
