// Plain stand-in for the ribbon control (the renderer the ribbon pages and categories live in): it
// owns the default category, the category collection and the "All Pages" category, keeps the
// selected page, images and modes, lays out a simple view info (a header per visible page, a
// panel with a box per group of the selected page), and records key tips and its minimized popup
// instead of drawing them.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace DevExpress.XtraBars.Ribbon
{
	public class RibbonControl : Control
	{
		private readonly RibbonPageCategoryCollection pageCategories;
		private readonly RibbonPageCategory defaultPageCategory = new RibbonPageCategory();
		private readonly RibbonTotalPageCategory totalPageCategory;
		private readonly RibbonViewInfo viewInfo = new RibbonViewInfo();
		private readonly RibbonKeyTipManager keyTipManager = new RibbonKeyTipManager();
		private MinimizedRibbonPopupForm minimizedRibbonPopupForm;

		public RibbonControl()
		{
			Size = new Size(600, 120);
			pageCategories = new RibbonPageCategoryCollection(this);
			defaultPageCategory.SetCollection(pageCategories);
			totalPageCategory = new RibbonTotalPageCategory(pageCategories);
		}

		public RibbonPageCategoryCollection PageCategories { get { return pageCategories; } }
		public RibbonPageCategory DefaultPageCategory { get { return defaultPageCategory; } }
		public RibbonTotalPageCategory TotalPageCategory { get { return totalPageCategory; } }

		/// <summary>The pages of the default category.</summary>
		public RibbonPageCollection Pages { get { return defaultPageCategory.Pages; } }

		/// <summary>
		/// A plain property in this stub. In DevExpress, setting SelectedPage also raises
		/// SelectedPageChanged and updates the ribbon.
		/// </summary>
		public RibbonPage SelectedPage { get; set; }
		public object Images { get; set; }
		/// <summary>
		/// Only a stored flag in this stub. In DevExpress, setting Minimized collapses the ribbon
		/// to its page headers.
		/// </summary>
		public bool Minimized { get; set; }
		public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
		public RibbonViewInfo ViewInfo { get { return viewInfo; } }
		public RibbonKeyTipManager KeyTipManager { get { return keyTipManager; } }

		public MinimizedRibbonPopupForm MinimizedRibbonPopupForm
		{
			get { return minimizedRibbonPopupForm ?? (minimizedRibbonPopupForm = new MinimizedRibbonPopupForm()); }
		}

		/// <summary>The default category first, then the ribbon's categories.</summary>
		public RibbonPageCategory[] GetPageCategories()
		{
			List<RibbonPageCategory> categories = new List<RibbonPageCategory> { defaultPageCategory };
			foreach (RibbonPageCategory category in pageCategories)
				categories.Add(category);
			return categories.ToArray();
		}

		public void CheckViewInfo()
		{
			if (!viewInfo.IsReady)
				viewInfo.Calc(this);
		}

		public override void Refresh()
		{
			viewInfo.IsReady = false;
			CheckViewInfo();
			base.Refresh();
		}

		public void RefreshHeight()
		{
			Refresh();
		}

		/// <summary>A hidden selected page gives way to the first visible one.</summary>
		protected internal virtual void OnPageVisibleChanged(RibbonPage page)
		{
			if (SelectedPage != null && !SelectedPage.Visible)
				SelectedPage = totalPageCategory.GetFirstVisiblePage();
			Refresh();
		}

		protected internal virtual void OnPageChanged(RibbonPage page)
		{
			Refresh();
		}

		public void ShowMinimizedRibbon()
		{
			MinimizedRibbonPopupForm.Show();
		}
	}

	/// <summary>Records which key tips are shown.</summary>
	public class RibbonKeyTipManager
	{
		public bool PanelKeyTipsVisible { get; private set; }
		public void ActivatePanelKeyTips() { PanelKeyTipsVisible = true; }
		public void HideKeyTips() { PanelKeyTipsVisible = false; }
	}

	/// <summary>The popup a minimized ribbon shows its panel in.</summary>
	public class MinimizedRibbonPopupForm : Form
	{
		private readonly RibbonControl control = new RibbonControl();

		public MinimizedRibbonPopupForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
		}

		public RibbonControl Control { get { return control; } }
	}
}

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
	public class RibbonViewInfo
	{
		public const int HeaderHeight = 26, PanelHeight = 92, GroupWidth = 120;

		public RibbonViewInfo()
		{
			Header = new RibbonHeaderViewInfo();
			Panel = new RibbonPanelViewInfo();
		}

		public bool IsReady { get; set; }
		public RibbonHeaderViewInfo Header { get; private set; }
		public RibbonPanelViewInfo Panel { get; private set; }

		/// <summary>Headers of the visible pages of the visible categories, left to right, then the selected page's groups.</summary>
		public void Calc(RibbonControl ribbon)
		{
			Header.Pages.Clear();
			Header.PageCategories.Clear();
			Panel.Groups.Clear();
			Font font = ribbon.Font;
			int x = 0, ascent = font.Height * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetLineSpacing(font.Style);
			foreach (RibbonPageCategory category in ribbon.GetPageCategories())
			{
				if (!category.Visible) continue;
				Header.PageCategories.Add(new RibbonPageCategoryViewInfo(category));
				List<RibbonPage> pages = new List<RibbonPage>();
				foreach (RibbonPage page in category.Pages) pages.Add(page);
				foreach (RibbonPage page in category.MergedPages) pages.Add(page);
				foreach (RibbonPage page in pages)
				{
					if (!page.Visible) continue;
					Size text = TextRenderer.MeasureText(page.Text, font);
					Header.Pages.Add(new RibbonPageViewInfo(page, new Rectangle(x, 0, text.Width + 20, HeaderHeight), text, ascent));
					x += text.Width + 20;
				}
			}
			Panel.Bounds = new Rectangle(0, HeaderHeight, ribbon.Width, PanelHeight);
			if (ribbon.SelectedPage != null)
				foreach (RibbonPageGroupCollection groups in new[] { ribbon.SelectedPage.Groups, ribbon.SelectedPage.MergedGroups })
					foreach (RibbonPageGroup group in groups)
						Panel.Groups.Add(new RibbonPageGroupViewInfo(group, new Rectangle(Panel.Groups.Count * GroupWidth, HeaderHeight, GroupWidth, PanelHeight)));
			IsReady = true;
		}
	}

	public class RibbonHeaderViewInfo
	{
		public RibbonHeaderViewInfo()
		{
			Pages = new List<RibbonPageViewInfo>();
			PageCategories = new List<RibbonPageCategoryViewInfo>();
		}

		public List<RibbonPageViewInfo> Pages { get; private set; }
		public List<RibbonPageCategoryViewInfo> PageCategories { get; private set; }
	}

	public class RibbonPanelViewInfo
	{
		public RibbonPanelViewInfo()
		{
			Groups = new List<RibbonPageGroupViewInfo>();
		}

		public Rectangle Bounds { get; set; }
		public List<RibbonPageGroupViewInfo> Groups { get; private set; }
	}

	public class RibbonPageViewInfo
	{
		private readonly Size textSize;
		private readonly int textAscent;

		public RibbonPageViewInfo(RibbonPage page, Rectangle bounds, Size textSize, int textAscent)
		{
			Page = page;
			Bounds = bounds;
			this.textSize = textSize;
			this.textAscent = textAscent;
		}

		public RibbonPage Page { get; private set; }
		public Rectangle Bounds { get; private set; }
		public Size GetTextSize() { return textSize; }
		public int GetTextAscentHeight() { return textAscent; }
	}

	public class RibbonPageCategoryViewInfo
	{
		public RibbonPageCategoryViewInfo(RibbonPageCategory category)
		{
			Category = category;
		}

		public RibbonPageCategory Category { get; private set; }
	}

	public class RibbonPageGroupViewInfo
	{
		public RibbonPageGroupViewInfo(RibbonPageGroup group, Rectangle bounds)
		{
			Group = group;
			Bounds = bounds;
		}

		public RibbonPageGroup Group { get; private set; }
		public Rectangle Bounds { get; private set; }
	}
}
