namespace Microsoft.Samples.WinForms.Cs.LicensedControl
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    // a control that may only be created where its licence is valid; LicFileLicenseProvider looks for
    // the licence file beside the control's assembly
    [LicenseProvider(typeof(LicFileLicenseProvider))]
    public class LicensedControl : Control
    {
        private License license;

        public LicensedControl()
        {
            // throws LicenseException when no valid licence is found
            license = LicenseManager.Validate(typeof(LicensedControl), this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && license != null)
            {
                license.Dispose();
                license = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle);
        }
    }
}
