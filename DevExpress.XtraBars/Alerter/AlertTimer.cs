/*
 * Drives an alert form's life cycle with a WinForms timer: fade in, stay shown, fade out, then
 * close. Setting State stops the timer, picks a new interval and restarts it unless the state is
 * NoTimer. Each tick in Start raises the form's opacity by 0.1 until it reaches DefaultOpacity and
 * moves to Live. One Live tick moves to Hide, and Hide ticks lower the opacity until the form is
 * closed and disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.Skins;
using DevExpress.Utils.Design;

namespace DevExpress.XtraBars.Alerter {
	internal class DefaultSkinProvider : ISkinProvider {
		public string SkinName {
			get { return "Blue"; }
		}
	}
    [System.ComponentModel.ToolboxItem(false)]
	internal class AlertTimer : System.Windows.Forms.Timer {
		AlertTimerState state;
		AlertForm form;
		public AlertTimer(AlertForm form) {
			this.form = form;
		}
		public AlertTimerState State {
			get { return state; }
			// Entering Hide first raises FormClosing, with reason Custom when CustomClosing is set
			// and Finished otherwise; a cancel clears CustomClosing and keeps the current state.
			set {
				if(form == null) return;
				if(state == value) return;
				if(value == AlertTimerState.Hide) {
					AlertFormClosingEventArgs e = new AlertFormClosingEventArgs(form, (form.CustomClosing ? AlertFormCloseReason.Custom : AlertFormCloseReason.Finished));
					form.AlertControl.RaiseFormClosing(e);
					if(e.Cancel) {
						form.CustomClosing = false;
						return;
					}
				}
				state = value;
				Stop();
				// Live fires once after the form's display delay; Start and Hide tick at the
				// fade-step rate.
				if(state == AlertTimerState.Live) Interval = form.AutoFormDelay;
				else Interval = AppearanceInterval;
				if(state != AlertTimerState.NoTimer) Start();
			}
		}
		int AppearanceInterval {
			get { 
				// Each tick moves opacity by 0.1, so a full 0-to-1 fade at Slow takes ten ticks ×
				// 120 ms = 1200 ms; a custom close uses 5 ms and fades out almost at once.
				if(form.CustomClosing) return 5;
				switch(form.FormDisplaySpeed) {
					case AlertFormDisplaySpeed.Slow:
						return 120;
					case AlertFormDisplaySpeed.Fast:
						return 30;
					default:
						return 60;
				}
			}
		}
		protected override void OnTick(EventArgs e) {
			base.OnTick(e);
			if(form == null) return;
			if(State == AlertTimerState.Hide) {
				if(form.Opacity <= 0) {
					form.Close();
					form.Dispose();
				}
				form.Opacity -= 0.1;
			}
			if(State == AlertTimerState.Live) {
				// A Live tick means the display delay has elapsed.
				State = AlertTimerState.Hide;
			}
			if(State == AlertTimerState.Start) {
				form.Opacity += 0.1;
				if(form.Opacity >= form.DefaultOpacity) {
					form.Opacity = form.DefaultOpacity;
					State = AlertTimerState.Live;
				}
			}
		}
	}
}
