/*
 * A fixed-size dialog with a status label above a progress bar. Its two public setters write the
 * controls directly, so callers on other threads must marshal them onto the form's thread.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Samples
{
	/// <summary>
	/// Shows the setup's progress while it works; other threads move it through Invoke with the
	/// two delegates.
	/// </summary>
	public class WaitWindow : Form
	{
		public delegate void ChangeProgressMeter(int value);
		public delegate void ChangeLabelText(string text);

		private ProgressBar progressMeter;
		private Label statusLabel;

		public WaitWindow()
		{
			statusLabel = new Label();
			statusLabel.Location = new Point(8, 8);
			statusLabel.Size = new Size(304, 32);
			progressMeter = new ProgressBar();
			progressMeter.Location = new Point(8, 48);
			progressMeter.Size = new Size(304, 20);
			// ChangeProgressMeterStatus accepts 0 to 100, because the bar's Minimum stays 0; a
			// value outside that range throws ArgumentOutOfRangeException.
			progressMeter.Maximum = 100;
			ClientSize = new Size(320, 80);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Text = "Setup";
			Controls.Add(statusLabel);
			Controls.Add(progressMeter);
		}

		public void ChangeProgressMeterStatus(int value)
		{
			progressMeter.Value = value;
		}

		public void ChangeStatusLabelText(string text)
		{
			statusLabel.Text = text;
		}
	}
}
