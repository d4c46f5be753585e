namespace WebIPSetting
{
	public partial class Form1
	{
		/// <summary>
		/// Required method for Designer support: creates the controls and joins their handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.urlBox = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.grantAll = new System.Windows.Forms.RadioButton();
			this.denyAll = new System.Windows.Forms.RadioButton();
			this.ipLabel = new System.Windows.Forms.Label();
			this.ipBox = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// label1
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.Text = "URL of the virtual directory:";
			// urlBox
			this.urlBox.Location = new System.Drawing.Point(8, 24);
			this.urlBox.Size = new System.Drawing.Size(280, 20);
			this.urlBox.Text = "http://localhost/QuickStart";
			this.urlBox.TextChanged += new System.EventHandler(this.urlBox_TextChanged);
			// groupBox1
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] { this.grantAll, this.denyAll });
			this.groupBox1.Location = new System.Drawing.Point(8, 52);
			this.groupBox1.Size = new System.Drawing.Size(280, 68);
			this.groupBox1.Text = "By default, all computers are";
			// grantAll
			this.grantAll.Location = new System.Drawing.Point(16, 18);
			this.grantAll.Size = new System.Drawing.Size(240, 20);
			this.grantAll.Text = "Granted access";
			this.grantAll.CheckedChanged += new System.EventHandler(this.grantAll_CheckedChanged);
			// denyAll
			this.denyAll.Location = new System.Drawing.Point(16, 40);
			this.denyAll.Size = new System.Drawing.Size(240, 20);
			this.denyAll.Text = "Denied access";
			this.denyAll.CheckedChanged += new System.EventHandler(this.denyAll_CheckedChanged);
			// ipLabel
			this.ipLabel.Location = new System.Drawing.Point(8, 128);
			this.ipLabel.Size = new System.Drawing.Size(280, 16);
			this.ipLabel.Text = "IP Addresses";
			// ipBox
			this.ipBox.Location = new System.Drawing.Point(8, 144);
			this.ipBox.Multiline = true;
			this.ipBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.ipBox.Size = new System.Drawing.Size(280, 112);
			// button3
			this.button3.Location = new System.Drawing.Point(8, 264);
			this.button3.Size = new System.Drawing.Size(88, 24);
			this.button3.Text = "Retrieve";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// button2
			this.button2.Location = new System.Drawing.Point(104, 264);
			this.button2.Size = new System.Drawing.Size(88, 24);
			this.button2.Text = "Update";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// button1
			this.button1.Location = new System.Drawing.Point(200, 264);
			this.button1.Size = new System.Drawing.Size(88, 24);
			this.button1.Text = "Close";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// Form1
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 320);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.urlBox, this.groupBox1, this.ipLabel, this.ipBox,
				this.button3, this.button2, this.button1, this.statusBar });
			this.Text = "Web IP Setting";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
