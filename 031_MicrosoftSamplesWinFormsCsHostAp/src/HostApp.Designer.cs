namespace Microsoft.Samples.WinForms.Cs.HostApp
{
    using Microsoft.Samples.WinForms.Cs.LicensedControl;

    public partial class HostApp
    {
        private System.ComponentModel.Container components;
        private LicensedControl LicensedControl1;
    }
}
