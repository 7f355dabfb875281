namespace DevExpress.XtraBars.Alerter {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>The window of one alert: its caption and text, faded in and out by its timer.</summary>
	public class AlertForm : StickForm {
		readonly AlertControl alertControl;
		readonly AlertTimer timer;
		public AlertForm(AlertControl alertControl, string caption, string text) {
			this.alertControl = alertControl;
			this.timer = new AlertTimer(this);
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			Size = new Size(250, 80);
			Controls.Add(new Label { Text = text, Dock = DockStyle.Fill });
			Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Font = new Font(Font, FontStyle.Bold) });
		}
		public AlertControl AlertControl { get { return alertControl; } }
		internal AlertTimer Timer { get { return timer; } }
		public int AutoFormDelay { get { return alertControl.AutoFormDelay; } }
		public AlertFormDisplaySpeed FormDisplaySpeed { get { return alertControl.FormDisplaySpeed; } }
		public double DefaultOpacity { get { return 1.0; } }
		/// <summary>Set when the alert is closed before its time; it then fades out quickly.</summary>
		public bool CustomClosing { get; set; }
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			Opacity = 0;
			timer.State = AlertTimerState.Start;
		}
		protected override void Dispose(bool disposing) {
			if(disposing) timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
