namespace Microsoft.Samples.WinForms.Cs.HostApp
{
    using System.Drawing;
    using System.Windows.Forms;

    using Microsoft.Samples.WinForms.Cs.LicensedControl;

    //this is the host class that uses the licensed control in this sample
    public partial class HostApp : Form
    {
        /// <summary>
        /// Building the form creates the licensed control, so a missing or invalid license surfaces
        /// here as an exception from the constructor.
        /// </summary>
        public HostApp() => InitializeComponent();

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only an explicit dispose releases the container; finalizer calls must not touch
            // other managed objects.
            if (disposing)
            {
                components.Dispose();
            }
        }

        //what follows is the method invoked by the InitializeComponent method associated with all componentized Forms
        //notice that the LicensedControl object has been instantiated
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            LicensedControl1 = new LicensedControl();
            LicensedControl1.Dock = DockStyle.Fill;
            LicensedControl1.Size = new Size(600, 450);
            LicensedControl1.TabIndex = 0;
            LicensedControl1.Text = "Hello from the licensed control!";

            AutoScaleBaseSize = new Size(5, 13);
            Text = "Control Example";
            ClientSize = new Size(600, 450);
            Controls.Add(LicensedControl1);
        }

        //stardard Main method, which runs a Form based application
        public static void Main(string[] args) => Application.Run(new HostApp());
    }
}
