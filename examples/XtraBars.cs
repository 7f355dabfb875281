/*
 * Drives DevExpress bar components and prints what they report, without a user. For a ribbon it
 * lists pages across the default and custom categories, then hides, merges and unmerges a
 * category, exercises key tips in normal, headerless and minimized states, and disposes a page. It
 * then traces an alert's timer and fade until the alert disposes itself. Next it keeps a second
 * alert open with a FormClosing handler that cancels, and moves a sticky form through synthesized
 * WM_WINDOWPOSCHANGING messages. Last, it compares the caption a submenu view info calculates with
 * and without an owning item.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Utils.Win;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.ViewInfo;

namespace Examples
{
	/// <summary>A ribbon's pages and categories, and the alert, sticky and submenu windows, as an application uses them.</summary>
	public static class XtraBars
	{
		/// <summary>Adds a page with groups of the texts.</summary>
		public static RibbonPage Page(RibbonPageCollection pages, string text, params string[] groups)
		{
			// Groups are added before the page joins the collection. The page is returned so that
			// callers can set a key tip or image on it.
			RibbonPage page = new RibbonPage(text);
			foreach (string group in groups)
				page.Groups.Add(new RibbonPageGroup(group));
			pages.Add(page);
			return page;
		}

		private static void PrintPages(RibbonControl ribbon)
		{
			// Prints every page that All Pages holds, visible or not.
			foreach (RibbonPage page in ribbon.TotalPageCategory.Pages)
				Console.WriteLine("  {0,-8} visible={1,-5} category={2,-13} index={3} keytip={4,-2} image={5}", page.Text, page.Visible,
					page.Category.Text == string.Empty ? "(default)" : page.Category.Text, page.PageIndex, page.KeyTip,
					page.GetImage() == null ? "none" : page.Image != null ? "Image" : "ImageIndex " + page.ImageIndex);
		}

		public static void Ribbon()
		{
			using (Form form = new Form { Size = new Size(700, 200) })
			{
				RibbonControl ribbon = new RibbonControl { Dock = DockStyle.Top };
				ImageList images = new ImageList();
				// A single blank 16x16 bitmap gives View's ImageIndex 0 something to resolve to.
				images.Images.Add(new Bitmap(16, 16));
				ribbon.Images = images;
				form.Controls.Add(ribbon);
				form.Show();

				Page(ribbon.Pages, "Home", "Clipboard", "Font").KeyTip = "h";
				Page(ribbon.Pages, "View", "Zoom").ImageIndex = 0;
				RibbonPageCategory table = new RibbonPageCategory("Table Tools", Color.Orange), picture = new RibbonPageCategory("Picture Tools", Color.Green);
				ribbon.PageCategories.Add(table);
				ribbon.PageCategories.Add(picture);
				RibbonPage design = Page(table.Pages, "Design", "Rows", "Styles");
				design.KeyTip = "jd";
				Page(table.Pages, "Layout", "Merge").Image = new Bitmap(16, 16);
				Page(picture.Pages, "Format", "Adjust");
				// Picture Tools is hidden after its Format page exists, so the listing and
				// GetVisiblePages below show the effect of a hidden category.
				picture.Visible = false;
				Console.WriteLine("== pages, with 'Picture Tools' hidden");
				PrintPages(ribbon);
				RibbonTotalPageCategory all = ribbon.TotalPageCategory;
				Console.WriteLine("== '{0}': {1}; visible: {2}; IndexOf(Design) = {3}", all.Text, string.Join(", ", all.Pages.Cast<RibbonPage>().Select(p => p.Text)),
					string.Join(", ", all.GetVisiblePages().Cast<RibbonPage>().Select(p => p.Text)), all.Pages.IndexOf(design));

				// A second ribbon acts as the child whose same-named Table Tools is merged into
				// the parent's. Its Design shares a name with the parent's page, and its Data page
				// does not.
				RibbonControl child = new RibbonControl();
				RibbonPageCategory childTable = new RibbonPageCategory("Table Tools", Color.Orange);
				child.PageCategories.Add(childTable);
				Page(childTable.Pages, "Design", "Rows", "Borders");
				Page(childTable.Pages, "Data", "Sort");
				table.MergeCategory(childTable);
				Console.WriteLine("== merged the child's 'Table Tools': pages {0}, merged pages {1}", string.Join(", ", table.Pages.Cast<RibbonPage>().Select(p => p.Text)),
					string.Join(", ", table.MergedPages.Cast<RibbonPage>().Select(p => p.Text)));
				// "(+child's)" marks parent groups that took in a child group. The index shows
				// where the first merged page sits in All Pages.
				Console.WriteLine("  Design groups: {0}; merged groups: {1}; IndexOf(merged Data) = {2}",
					string.Join(", ", design.Groups.Cast<RibbonPageGroup>().Select(g => g.Text + (g.MergedGroup == null ? string.Empty : " (+child's)"))),
					string.Join(", ", design.MergedGroups.Cast<RibbonPageGroup>().Select(g => g.Text)), all.Pages.IndexOf(table.MergedPages[0]));
				// After unmerging, the line prints the remaining merged pages, Design's merged
				// groups, and whether Rows still has a MergedGroup.
				table.UnMergeCategory();
				Console.WriteLine("== unmerged: merged pages {0}, Design merged groups {1}, Rows took in: {2}", table.MergedPages.Count, design.MergedGroups.Count,
					design.Groups[0].MergedGroup != null);

				// The page is used through its key tip interface, the way a pressed key tip would
				// be. The lines after it print the selection and the key tip state.
				ISupportRibbonKeyTip keyTip = design;
				keyTip.Click();
				Console.WriteLine("== clicked Design's key tip: selected {0}, panel key tips {1}, ShowPoint {2}, Alignment {3}", ribbon.SelectedPage.Text,
					ribbon.KeyTipManager.PanelKeyTipsVisible, keyTip.ShowPoint, keyTip.Alignment);
				// ShowPoint and Alignment are read again with the headers hidden, next to Home's
				// point for comparison.
				ribbon.ShowPageHeadersMode = ShowPageHeadersMode.Hide;
				Console.WriteLine("  without page headers: ShowPoint {0} (first group's center, on screen), Alignment {1}; Home's ShowPoint {2}",
					keyTip.ShowPoint, keyTip.Alignment, ((ISupportRibbonKeyTip)ribbon.Pages[0]).ShowPoint);
				// Minimizing first means Home's click is checked against the popup form and that
				// form's own key tip manager, not only the ribbon's.
				ribbon.Minimized = true;
				((ISupportRibbonKeyTip)ribbon.Pages[0]).Click();
				Console.WriteLine("  minimized, clicked Home's: selected {0}, ribbon's key tips {1}, popup shown {2} with key tips {3}", ribbon.SelectedPage.Text,
					ribbon.KeyTipManager.PanelKeyTipsVisible, ribbon.MinimizedRibbonPopupForm.Visible, ribbon.MinimizedRibbonPopupForm.Control.KeyTipManager.PanelKeyTipsVisible);

				RibbonPage view = ribbon.Pages[1];
				// The line after checks that disposal took View out of the default pages and All
				// Pages and cleared its Ribbon.
				view.Dispose();
				Console.WriteLine("== disposed View: default pages {0}; in All Pages {1}; its ribbon {2}", string.Join(", ", ribbon.Pages.Cast<RibbonPage>().Select(p => p.Text)),
					all.Pages.Contains(view), view.Ribbon == null ? "none" : "still set");
			}
		}

		public static void Alert()
		{
			// A fast display speed and a 400 ms AutoFormDelay keep the alert's show, wait and hide
			// phases short enough for a busy loop.
			AlertControl alerts = new AlertControl { FormDisplaySpeed = AlertFormDisplaySpeed.Fast, AutoFormDelay = 400 };
			AlertForm first = alerts.Show(null, "Mail", "A new message arrived");
			AlertTimerState state = AlertTimerState.NoTimer;
			string line = "== alert shown";
			// -1 is outside the 0 to 1 opacity range, so the first reading is always recorded.
			double opacity = -1;
			// Pumps messages until the alert disposes itself. Each change of timer state prints
			// the previous line and starts a new one with the state and its interval. Each change
			// of opacity is appended, giving one line per phase.
			while (!first.IsDisposed)
			{
				if (first.Timer.State != state)
				{
					Console.WriteLine(line);
					line = string.Format("  {0,-5} every {1,3} ms, opacity", state = first.Timer.State, first.Timer.Interval);
				}
				if (first.Opacity != opacity)
					line += string.Format(" {0:0.0}", opacity = first.Opacity);
				Application.DoEvents();
			}
			Console.WriteLine(line);
			Console.WriteLine("  closed and disposed");

			AlertForm second = null;
			// From here on, every alert this control closes has its closing cancelled.
			alerts.FormClosing += (sender, e) =>
			{
				e.Cancel = true;
				Console.WriteLine("  FormClosing ({0}) cancelled by the handler", e.CloseReason);
			};
			second = alerts.Show(null, "Backup", "Finished");
			second.CustomClosing = true;
			DateTime until = DateTime.Now.AddSeconds(1.5);
			// One and a half seconds of pumping gives the second alert's timer time to try to
			// close it.
			while (DateTime.Now < until)
				Application.DoEvents();
			Console.WriteLine("== the second alert stays open: visible {0}, state {1}, CustomClosing {2}", second.Visible, second.Timer.State, second.CustomClosing);
			// The alert is still open, so it is disposed explicitly.
			second.Dispose();

			using (StickForm form = new StickForm { StartPosition = FormStartPosition.Manual, Size = new Size(200, 100), Location = new Point(300, 300) })
			{
				form.Show();
				Rectangle area = Screen.GetWorkingArea(form.Location);
				Console.WriteLine("== sticky form in working area {0}", area);
				// With the 200x100 form, Right - 210 and Bottom - 110 place it 10 px in from the
				// right and bottom edges, mirroring the top-left target. The third point lies away
				// from every edge. Each line prints where the form agreed to go.
				foreach (Point position in new[] { new Point(area.Left + 10, area.Top + 10), new Point(area.Right - 210, area.Bottom - 110), new Point(area.Left + 300, area.Top + 300) })
					Console.WriteLine("  moved to {0} -> {1}", position, Move(form, position));
			}

			BarCustomContainerItem item = new BarCustomContainerItem { MenuCaption = "Recent files", MenuDrawMode = MenuDrawMode.LargeImagesText, ShowMenuCaption = true };
			foreach (SubMenuBarControl bar in new[] { new SubMenuBarControl { OwnerLink = new BarCustomContainerItemLink(item) }, new SubMenuBarControl() })
			{
				// The first bar links to the item and the second has no owner. The line compares
				// what each calculates, including whether the appearance is the item's
				// MenuAppearance.
				SubMenuBarControlViewInfo viewInfo = new SubMenuBarControlViewInfo(new BarManager(), new BarDrawParameters(), bar);
				viewInfo.CalcViewInfo();
				Console.WriteLine("== submenu {0}: MenuCaption '{1}', shown caption '{2}', draw mode {3}, owner's appearance {4}", bar.OwnerLink == null ? "without owner" : "of an item",
					viewInfo.MenuCaption, viewInfo.Caption, viewInfo.CalculatedDrawMode, viewInfo.Appearance == item.MenuAppearance);
			}
		}

		/// <summary>Does Windows' part, which Mono doesn't: hands the form a WM_WINDOWPOSCHANGING for the position and reads back what it wrote.</summary>
		public static Point Move(Form form, Point position)
		{
			// A WINDOWPOS holds two pointer-sized handles (hwnd, hwndInsertAfter), then five
			// 32-bit ints: x, y, cx, cy and flags. On 64-bit the ints start at 16, so 36 bytes are
			// allocated.
			int offset = IntPtr.Size * 2;
			IntPtr windowPos = Marshal.AllocHGlobal(offset + 20);
			try
			{
				Marshal.WriteIntPtr(windowPos, form.Handle);
				Marshal.WriteIntPtr(windowPos, IntPtr.Size, IntPtr.Zero);
				// Flags of 0 set no SWP_ flags, so both the position and the size count as
				// changing.
				int[] values = { position.X, position.Y, form.Width, form.Height, 0 };
				for (int i = 0; i < values.Length; i++)
					Marshal.WriteInt32(windowPos, offset + i * 4, values[i]);
				Message message = Message.Create(form.Handle, NativeMethods.WM_WINDOWPOSCHANGING, IntPtr.Zero, windowPos);
				// WindowTarget hands the message to the form's window procedure, which may rewrite
				// x and y inside the buffer.
				form.WindowTarget.OnMessage(ref message);
				// Reading x and y back after handling gives the position the form accepted.
				return new Point(Marshal.ReadInt32(windowPos, offset), Marshal.ReadInt32(windowPos, offset + 4));
			}
			finally
			{
				// The finally block frees the unmanaged buffer even if the form's handling throws.
				Marshal.FreeHGlobal(windowPos);
			}
		}
	}
}
