/*
 * Shows one alert per Show call: it builds an AlertForm tied to this control, gives it the owner
 * and shows it. The form reads AutoFormDelay and FormDisplaySpeed from the control through its
 * properties, so changes reach alerts already open. Closing goes through RaiseFormClosing with an
 * AlertFormClosingEventArgs carrying the form and reason.
 */
namespace DevExpress.XtraBars.Alerter {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	public enum AlertFormDisplaySpeed { Slow, Moderate, Fast }
	public enum AlertTimerState { NoTimer, Start, Live, Hide }
	public enum AlertFormCloseReason { Finished, Custom }

	public class AlertFormClosingEventArgs : CancelEventArgs {
		public AlertFormClosingEventArgs(AlertForm form, AlertFormCloseReason closeReason) {
			AlertForm = form;
			CloseReason = closeReason;
		}
		public AlertForm AlertForm { get; private set; }
		public AlertFormCloseReason CloseReason { get; private set; }
	}

	/// <summary>
	/// Shows alert windows that fade in, stay for AutoFormDelay milliseconds and fade out; handlers
	/// of FormClosing may keep a window open.
	/// </summary>
	public class AlertControl : Component {
		public AlertControl() {
			FormDisplaySpeed = AlertFormDisplaySpeed.Moderate;
			// Defaults: moderate speed and 7000 ms on screen.
			AutoFormDelay = 7000;
		}
		public AlertFormDisplaySpeed FormDisplaySpeed { get; set; }
		public int AutoFormDelay { get; set; }
		public event EventHandler<AlertFormClosingEventArgs> FormClosing;
		protected internal virtual void RaiseFormClosing(AlertFormClosingEventArgs e) {
			// Handlers run in subscription order on the same arguments, so a later handler sees
			// and can override an earlier one's Cancel.
			if(FormClosing != null) FormClosing(this, e);
		}
		public AlertForm Show(Form owner, string caption, string text) {
			AlertForm form = new AlertForm(this, caption, text);
			form.Owner = owner;
			form.Show();
			return form;
		}
	}
}
