// Plain stand-ins for the bar machinery that the submenu view info derives from and reads:
// the bar manager, draw parameters, bar controls, container items and their links, and the menu
// appearance. The base view info calculates what a submenu shows; nothing is painted.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarManager : Component { }
	public class MenuAppearance { }
	public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText }

	public class BarItemLink { }

	public class BarCustomContainerItem
	{
		public BarCustomContainerItem()
		{
			MenuCaption = string.Empty;
			MenuAppearance = new MenuAppearance();
		}

		public string MenuCaption { get; set; }
		public MenuDrawMode MenuDrawMode { get; set; }
		public bool ShowMenuCaption { get; set; }
		public MenuAppearance MenuAppearance { get; set; }
	}

	public class BarCustomContainerItemLink : BarItemLink
	{
		public BarCustomContainerItemLink(BarCustomContainerItem item)
		{
			Item = item;
		}

		public BarCustomContainerItem Item { get; private set; }
	}
}

namespace DevExpress.XtraBars.Controls
{
	public class CustomControl : Control { }

	public class SubMenuBarControl : CustomControl
	{
		/// <summary>The link of the item whose submenu this is, or null.</summary>
		public BarItemLink OwnerLink { get; set; }
	}
}

namespace DevExpress.XtraBars.ViewInfo
{
	public class BarDrawParameters { }

	public class CustomSubMenuBarControlViewInfo
	{
		private readonly DevExpress.XtraBars.Controls.CustomControl bar;
		private readonly MenuAppearance defaultAppearance = new MenuAppearance();

		public CustomSubMenuBarControlViewInfo(BarManager manager, BarDrawParameters parameters, DevExpress.XtraBars.Controls.CustomControl bar)
		{
			this.bar = bar;
		}

		public virtual DevExpress.XtraBars.Controls.CustomControl BarControl { get { return bar; } }
		public virtual string MenuCaption { get { return string.Empty; } }
		protected virtual MenuAppearance PopupAppearance { get { return defaultAppearance; } }
		protected virtual MenuDrawMode DrawMode { get { return MenuDrawMode.Default; } }
		protected internal virtual bool ShowMenuCaption { get { return false; } }

		/// <summary>What the submenu shows, calculated by CalcViewInfo.</summary>
		public string Caption { get; private set; }
		public MenuDrawMode CalculatedDrawMode { get; private set; }
		public MenuAppearance Appearance { get; private set; }

		public void CalcViewInfo()
		{
			Caption = ShowMenuCaption ? MenuCaption : null;
			CalculatedDrawMode = DrawMode;
			Appearance = PopupAppearance;
		}
	}
}
