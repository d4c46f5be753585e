/*
 * Declares a Windows Forms control whose empty constructor leaves all behavior to Control.
 */
using System.Windows.Forms;

namespace Microsoft.Samples.WinForms.VB.HelloWorldControl
{
	public class HelloWorldControl : System.Windows.Forms.Control
	{
		public HelloWorldControl() {
		}
	}
}
