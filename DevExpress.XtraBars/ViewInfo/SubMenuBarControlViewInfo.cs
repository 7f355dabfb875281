/*
 * Supplies display settings for a submenu bar control by reading them from the container item that
 * owns it, found through BarControl.OwnerLink. When there is no such link, each setting falls back
 * to a default: empty caption, default draw mode or the base appearance.
 */
using System.Windows.Forms;

using DevExpress.Utils;

namespace DevExpress.XtraBars.ViewInfo {
	public class SubMenuBarControlViewInfo : CustomSubMenuBarControlViewInfo {
		public virtual DevExpress.XtraBars.Controls.SubMenuBarControl BarControl { get { return base.BarControl as DevExpress.XtraBars.Controls.SubMenuBarControl; } }
		public SubMenuBarControlViewInfo(BarManager manager, BarDrawParameters parameters, DevExpress.XtraBars.Controls.CustomControl bar)
			: base(manager, parameters, bar) {
		}
		protected override MenuAppearance PopupAppearance {
			get {
				// A submenu opened from a container item link uses that item's menu appearance.
				if(BarControl != null && BarControl.OwnerLink is BarCustomContainerItemLink) {
					BarCustomContainerItemLink cLink = BarControl.OwnerLink as BarCustomContainerItemLink;
					return cLink.Item.MenuAppearance;
				}
				return base.PopupAppearance;
			}
		}
		public BarCustomContainerItem Item {
			get {
				if(ItemLink != null) return ItemLink.Item;
				return null;
			}
		}
		public BarCustomContainerItemLink ItemLink {
			get {
				if(BarControl != null) return BarControl.OwnerLink as BarCustomContainerItemLink;
				return null;
			}
		}
		public override string MenuCaption {
			get {
				if(Item == null) return string.Empty;
				return Item.MenuCaption;
			}
		}
		protected override MenuDrawMode DrawMode {
			get {
				if(Item != null) return Item.MenuDrawMode;
				return MenuDrawMode.Default;
			}
		}
		protected internal override bool ShowMenuCaption {
			get {
				// The caption is shown only when the item exists, its caption is non-empty and the
				// item's own flag is set.
				return Item != null && MenuCaption.Length > 0 && Item.ShowMenuCaption;
			}
		}
	}
}
