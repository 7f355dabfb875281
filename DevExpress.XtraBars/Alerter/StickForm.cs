/*
 * Keeps a top-level form snapped to the edges of the screen working area while it is moved or
 * resized. It catches WM_WINDOWPOSCHANGING and rewrites the proposed position in the message's
 * WINDOWPOS before default handling runs.
 */
namespace DevExpress.XtraBars.Alerter {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using DevExpress.Utils.Win;

	public class StickForm : DevExpress.Utils.Win.TopFormBase {
		/// <summary>
		/// Snap distance in pixels; 0 turns snapping off.
		/// </summary>
		protected internal int DefaultStickLength = 20;
		protected override void WndProc(ref Message m) {
			// The handler always returns false, so base processing still runs with the edited
			// position.
			if(m.Msg == NativeMethods.WM_WINDOWPOSCHANGING && WmWindowPosChanging(m.LParam)) return;
			base.WndProc(ref m);
		}
		internal Rectangle GetCurrentScreenArea() { return GetCurrentScreenArea(this.Location.X + this.Width / 2, this.Location.Y + this.Height / 2); }
		private Rectangle GetCurrentScreenArea(int x, int y) { return Screen.GetWorkingArea(new Point(x, y)); }
		private bool WmWindowPosChanging(IntPtr lParam) {
			if(DefaultStickLength == 0) return false;
			// WINDOWPOS begins with two window handles, so x, y, cx and cy start at 8 bytes on
			// 32-bit and 16 on 64-bit.
			int offset = IntPtr.Size * 2;
			int left = Marshal.ReadInt32(lParam, offset);
			int top = Marshal.ReadInt32(lParam, offset + 4);
			int width = Marshal.ReadInt32(lParam, offset + 8);
			int height = Marshal.ReadInt32(lParam, offset + 12);
			Rectangle screen = GetCurrentScreenArea(left + width / 2, top + height / 2);
			// Example: proposed left 12 on a screen whose left is 0 gives 12 < 20, so x becomes 0.
			if(Math.Abs(screen.Left - left) < DefaultStickLength) Marshal.WriteInt32(lParam, offset, screen.Left);
			if(Math.Abs(screen.Top - top) < DefaultStickLength) Marshal.WriteInt32(lParam, offset + 4, screen.Top);
			// Right and bottom checks run after left and top, so they win when both apply.
			// Example: right 1920, width 300, left 1605 leaves a gap of 15, so x becomes 1620.
			if(Math.Abs(screen.Right - (left + width)) < DefaultStickLength) Marshal.WriteInt32(lParam, offset, screen.Right - width);
			if(Math.Abs(screen.Bottom - (top + height)) < DefaultStickLength) Marshal.WriteInt32(lParam, offset + 4, screen.Bottom - height);
			return false;
		}
	}
}
