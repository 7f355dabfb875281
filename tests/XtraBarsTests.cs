/*
 * Drives DevExpress bar, ribbon and alert classes directly and asserts the state they compute.
 * Ribbon builds a default-category Home page and a "Tools" category holding Design and Layout; the
 * tests use it for page ownership, the All Pages category, merging and key tips. The alert tests
 * step a timer subclass by hand to follow its states. The last tests check how a sticky form snaps
 * through XtraBars.Move and what a submenu's view info takes from its owner item.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraBars.ViewInfo;
using Examples;
using Xunit;

namespace Tests
{
	public class XtraBarsTests
	{
		private static RibbonPage Page(RibbonPageCollection pages, string text, params string[] groups)
		{
			return XtraBars.Page(pages, text, groups);
		}

		/// <summary>
		/// The category is handed out so tests can reach its pages; Design gets the group texts
		/// "Rows" and "Styles", and Layout gets none.
		/// </summary>
		private static RibbonControl Ribbon(out RibbonPageCategory category)
		{
			RibbonControl ribbon = new RibbonControl();
			Page(ribbon.Pages, "Home", "Clipboard");
			category = new RibbonPageCategory("Tools", Color.Orange);
			ribbon.PageCategories.Add(category);
			Page(category.Pages, "Design", "Rows", "Styles");
			Page(category.Pages, "Layout");
			return ribbon;
		}

		[Fact]
		public void PagesBelongToTheirCategoryAndRibbon()
		{
			RibbonPageCategory tools;
			RibbonControl ribbon = Ribbon(out tools);
			RibbonPage home = ribbon.Pages[0], layout = tools.Pages[1];
			// Layout's PageIndex counts within its category, and a page that belongs to no ribbon
			// reports -1.
			Assert.Equal(new object[] { ribbon, tools, 1, true }, new object[] { layout.Ribbon, layout.Category, layout.PageIndex, home.IsInDefaultCategory });
			Assert.Equal(-1, new RibbonPage().PageIndex);

			// A page shows only when both its own flag and its category are visible: hiding Layout
			// while Tools is hidden keeps it hidden when Tools returns, and it reappears only once
			// both are true.
			tools.Visible = false;
			layout.Visible = false;
			tools.Visible = true;
			Assert.False(layout.Visible);
			tools.Visible = false;
			Assert.False(layout.Visible);
			layout.Visible = true;
			tools.Visible = true;
			Assert.True(layout.Visible);

			// KeyTip is stored in upper case, and null becomes the empty string.
			layout.KeyTip = "ly";
			Assert.Equal("LY", layout.KeyTip);
			layout.KeyTip = null;
			Assert.Equal(string.Empty, layout.KeyTip);

			ImageList images = new ImageList();
			images.Images.Add(new Bitmap(8, 8));
			ribbon.Images = images;
			// With no ImageIndex there is no image. Index 0 takes the image from the ribbon's
			// Images, and an explicit Image takes precedence. A page outside any ribbon returns
			// null even with an index set.
			Assert.Null(layout.GetImage());
			layout.ImageIndex = 0;
			Assert.NotNull(layout.GetImage());
			Bitmap image = new Bitmap(4, 4);
			layout.Image = image;
			Assert.Same(image, layout.GetImage());
			Assert.Null(new RibbonPage { ImageIndex = 0 }.GetImage());

			// Disposing a page removes it from the ribbon and clears its Ribbon.
			home.Dispose();
			Assert.Empty(ribbon.Pages);
			Assert.Null(home.Ribbon);
		}

		[Fact]
		public void AllPagesShowsEveryCategorysPagesWithMergedPagesOutsideItsIndex()
		{
			RibbonPageCategory tools;
			RibbonControl ribbon = Ribbon(out tools);
			RibbonTotalPageCategory all = ribbon.TotalPageCategory;
			Assert.Equal("All Pages", all.Text);
			RibbonPageCategory child = new RibbonPageCategory("Tools", Color.Orange);
			Page(child.Pages, "Data");
			tools.MergeCategory(child);
			RibbonPage merged = tools.MergedPages[0];

			// All Pages lists default pages, then category pages, then merged pages. A merged page
			// has IndexOf -1, yet Contains and GetPageByText still find it.
			Assert.Equal(new[] { "Home", "Design", "Layout", "Data" }, all.Pages.Cast<RibbonPage>().Select(p => p.Text));
			Assert.Equal(new[] { 0, 2, -1 }, new[] { all.Pages.IndexOf(ribbon.Pages[0]), all.Pages.IndexOf(tools.Pages[1]), all.Pages.IndexOf(merged) });
			Assert.True(all.Pages.Contains(merged));
			Assert.Same(merged, all.GetPageByText("Data"));
			tools.Visible = false;
			// Hiding Tools leaves only Home visible, and hiding All Pages itself leaves no first
			// visible page.
			Assert.Equal(new[] { "Home" }, all.GetVisiblePages().Cast<RibbonPage>().Select(p => p.Text));
			all.Visible = false;
			Assert.Null(all.GetFirstVisiblePage());
		}

		[Fact]
		public void MergingTakesSameTextPagesAndGroupsInAndClonesTheOthersUntilUnmerged()
		{
			RibbonPageCategory tools;
			Ribbon(out tools);
			RibbonPage design = tools.Pages[0];
			RibbonPageCategory child = new RibbonPageCategory("Tools", Color.Orange);
			RibbonPage childDesign = Page(child.Pages, "Design", "Rows", "Borders"), childData = Page(child.Pages, "Data");

			// Merging twice gives the same result as merging once. Child Design shares Tools' page
			// text, so it merges into that page instead of adding one. Data has no match and is
			// cloned, so the child's own page stays in the child category.
			tools.MergeCategory(child);
			tools.MergeCategory(child);
			Assert.Equal(new[] { "Design", "Layout" }, tools.Pages.Cast<RibbonPage>().Select(p => p.Text));
			Assert.Equal(new[] { "Data" }, tools.MergedPages.Cast<RibbonPage>().Select(p => p.Text));
			Assert.NotSame(childData, tools.MergedPages[0]);
			Assert.Same(child, childData.Category);
			// The child's "Rows" group, whose text matches, becomes the MergedGroup of Design's
			// "Rows". "Borders" has no match and is cloned into MergedGroups.
			Assert.Same(childDesign.Groups[0], design.Groups[0].MergedGroup);
			Assert.Equal(new[] { "Borders" }, design.MergedGroups.Cast<RibbonPageGroup>().Select(g => g.Text));
			Assert.NotSame(childDesign.Groups[1], design.MergedGroups[0]);

			// Unmerging clears the merged pages, the merged groups and the group links.
			tools.UnMergeCategory();
			Assert.Empty(tools.MergedPages);
			Assert.Empty(design.MergedGroups);
			Assert.Null(design.Groups[0].MergedGroup);
		}

		[Fact]
		public void APagesKeyTipSelectsItAndShowsThePanelKeyTips()
		{
			RibbonPageCategory tools;
			RibbonControl ribbon = Ribbon(out tools);
			ISupportRibbonKeyTip design = tools.Pages[0], home = ribbon.Pages[0];
			// A key-tip click selects the page and shows the panel key tips. With headers shown,
			// the tip is centred on the page header at the top of the ribbon, in screen
			// coordinates.
			design.Click();
			Assert.Same(design, ribbon.SelectedPage);
			Assert.True(ribbon.KeyTipManager.PanelKeyTipsVisible);
			Rectangle header = ((RibbonPage)design).PageInfo.Bounds;
			Assert.Equal(ContentAlignment.TopCenter, design.Alignment);
			Assert.Equal(ribbon.PointToScreen(new Point(header.X + header.Width / 2, 0)).X, design.ShowPoint.X);

			// With headers hidden, the tip moves to the middle: half a group width across, at
			// header height. The unselected Home page gives Point.Empty.
			ribbon.ShowPageHeadersMode = ShowPageHeadersMode.Hide;
			Assert.Equal(ContentAlignment.MiddleCenter, design.Alignment);
			Assert.Equal(ribbon.PointToScreen(new Point(RibbonViewInfo.GroupWidth / 2, RibbonViewInfo.HeaderHeight)), design.ShowPoint);
			Assert.Equal(Point.Empty, home.ShowPoint);
			ribbon.SelectedPage.Groups.Clear();
			ribbon.Refresh();
			// Once the selected page has no groups, the tip falls back to x = 50.
			Assert.Equal(ribbon.PointToScreen(new Point(50, RibbonViewInfo.HeaderHeight)), design.ShowPoint);

			// On a minimized ribbon, the click opens the popup form, and the key tips show there
			// instead of on the ribbon. The popup is disposed at the end.
			ribbon.Minimized = true;
			home.Click();
			Assert.False(ribbon.KeyTipManager.PanelKeyTipsVisible);
			Assert.True(ribbon.MinimizedRibbonPopupForm.Visible);
			Assert.True(ribbon.MinimizedRibbonPopupForm.Control.KeyTipManager.PanelKeyTipsVisible);
			ribbon.MinimizedRibbonPopupForm.Dispose();
		}

		/// <summary>
		/// Exposes the protected OnTick so the tests can step the timer without waiting for real
		/// time.
		/// </summary>
		private class TickTimer : AlertTimer
		{
			public TickTimer(AlertForm form) : base(form) { }
			public void Tick() { OnTick(EventArgs.Empty); }
		}

		[Fact]
		public void TheAlertTimerFadesInLivesFadesOutAndCloses()
		{
			AlertControl alerts = new AlertControl { AutoFormDelay = 300 };
			// Show starts its form's timer in the Start state.
			AlertForm form = alerts.Show(null, "Mail", "new");
			Assert.Equal(AlertTimerState.Start, form.Timer.State);
			form.Dispose();

			// The form starts fully transparent; the Start state ticks every 60 ms.
			form = new AlertForm(alerts, "Mail", "new") { Opacity = 0 };
			TickTimer timer = new TickTimer(form);
			timer.State = AlertTimerState.Start;
			Assert.Equal(60, timer.Interval);
			int ticks = 0;
			// Fading in takes 10 or 11 ticks. The limit of 20 stops the loop if the state never
			// changes.
			while (timer.State == AlertTimerState.Start && ticks++ < 20)
				timer.Tick();
			Assert.InRange(ticks, 10, 11);
			// In the Live state, the interval becomes AutoFormDelay (300) and the form is fully
			// opaque.
			Assert.Equal(new object[] { AlertTimerState.Live, 300, 1.0 }, new object[] { timer.State, timer.Interval, form.Opacity });
			timer.Tick();
			Assert.Equal(AlertTimerState.Hide, timer.State);
			// The Hide state keeps fading on each tick until the form disposes itself, by then at
			// opacity 0 or below.
			while (!form.IsDisposed)
				timer.Tick();
			Assert.True(form.Opacity <= 0);
		}

		[Fact]
		public void AnAlertsSpeedSetsItsIntervalsAndACancelledHideKeepsItAlive()
		{
			AlertControl alerts = new AlertControl();
			AlertForm form = new AlertForm(alerts, "Mail", "new");
			TickTimer timer = new TickTimer(form);
			foreach (AlertFormDisplaySpeed speed in new[] { AlertFormDisplaySpeed.Slow, AlertFormDisplaySpeed.Fast })
			{
				// Moving to NoTimer and then back to Start makes the timer read the speed again:
				// Slow gives 120 and Fast gives 30, against 60 by default.
				alerts.FormDisplaySpeed = speed;
				timer.State = AlertTimerState.NoTimer;
				timer.State = AlertTimerState.Start;
				Assert.Equal(speed == AlertFormDisplaySpeed.Slow ? 120 : 30, timer.Interval);
			}
			// CustomClosing overrides the speed and gives an interval of 5.
			form.CustomClosing = true;
			timer.State = AlertTimerState.NoTimer;
			timer.State = AlertTimerState.Start;
			Assert.Equal(5, timer.Interval);

			AlertFormCloseReason reason = AlertFormCloseReason.Finished;
			// The handler records the reason and cancels the close. Because of that, Hide puts the
			// timer back into Start and resets CustomClosing to false, with reason Custom.
			alerts.FormClosing += (sender, e) => { reason = e.CloseReason; e.Cancel = true; };
			timer.State = AlertTimerState.Hide;
			Assert.Equal(new object[] { AlertFormCloseReason.Custom, AlertTimerState.Start, false }, new object[] { reason, timer.State, form.CustomClosing });
			form.Dispose();
		}

		[Fact]
		public void AStickFormSnapsToTheNearEdgesOfTheWorkingArea()
		{
			using (StickForm form = new StickForm { StartPosition = FormStartPosition.Manual, Location = new Point(300, 300), Size = new Size(200, 100) })
			{
				form.Show();
				Rectangle area = Screen.GetWorkingArea(form.Location);
				// A point 10 px from the top-left corner snaps to it. A point 10 px short of the
				// bottom-right snaps the form flush there. A point far from every edge is left as
				// it is.
				Assert.Equal(area.Location, XtraBars.Move(form, new Point(area.Left + 10, area.Top + 10)));
				Assert.Equal(new Point(area.Right - 200, area.Bottom - 100), XtraBars.Move(form, new Point(area.Right - 210, area.Bottom - 110)));
				Assert.Equal(new Point(area.Left + 300, area.Top + 300), XtraBars.Move(form, new Point(area.Left + 300, area.Top + 300)));

				form.Size = new Size(area.Width - 10, area.Height - 10);
				// When the form almost fills the area, both sets of edges are close; a point 4 px
				// from the top-left ends up flush with the right and bottom edges.
				Assert.Equal(new Point(area.Right - form.Width, area.Bottom - form.Height), XtraBars.Move(form, new Point(area.Left + 4, area.Top + 4)));
				// A stick length of 0 turns snapping off, so the point comes back unchanged.
				form.DefaultStickLength = 0;
				Assert.Equal(new Point(area.Left + 4, area.Top + 4), XtraBars.Move(form, new Point(area.Left + 4, area.Top + 4)));
			}
		}

		[Fact]
		public void ASubmenuTakesCaptionDrawModeAndAppearanceFromItsOwnerItem()
		{
			BarCustomContainerItem item = new BarCustomContainerItem { MenuCaption = "Recent", MenuDrawMode = MenuDrawMode.LargeImagesText, ShowMenuCaption = true };
			// A submenu with an owner link takes its caption, draw mode and appearance from the
			// owner item. Turning ShowMenuCaption off makes Caption null.
			SubMenuBarControlViewInfo owned = new SubMenuBarControlViewInfo(new BarManager(), new BarDrawParameters(), new SubMenuBarControl { OwnerLink = new BarCustomContainerItemLink(item) });
			owned.CalcViewInfo();
			Assert.Equal(new object[] { "Recent", MenuDrawMode.LargeImagesText, item.MenuAppearance }, new object[] { owned.Caption, owned.CalculatedDrawMode, owned.Appearance });
			item.ShowMenuCaption = false;
			owned.CalcViewInfo();
			Assert.Null(owned.Caption);

			// Without an owner, the submenu has an empty MenuCaption, a null Caption, the Default
			// draw mode and an appearance of its own.
			SubMenuBarControlViewInfo alone = new SubMenuBarControlViewInfo(new BarManager(), new BarDrawParameters(), new SubMenuBarControl());
			alone.CalcViewInfo();
			Assert.Equal(new object[] { string.Empty, null, MenuDrawMode.Default }, new object[] { alone.MenuCaption, alone.Caption, alone.CalculatedDrawMode });
			Assert.NotSame(item.MenuAppearance, alone.Appearance);
		}
	}
}
