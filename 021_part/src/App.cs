/*
 * Shows a message box, then blocks on console input before the program exits.
 */
using System;
using System.Windows.Forms;

[Serializable]  class App {
   [STAThread]  public static void Main() {
      MessageBox.Show("Hi There!", "Custom Attributes");
      Console.Write("Press Enter to close window...");
      Console.Read();
   }
}
