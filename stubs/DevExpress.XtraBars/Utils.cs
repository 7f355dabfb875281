// Plain stand-ins for the control library's utilities that the bar controls use: alignment, image lists,
// design-time editors, converters and attributes (empty), the top-level form base, the window
// message it reacts to, the skin provider and the localizer.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum HorzAlignment { Default, Near, Center, Far }

	public static class ImageCollection
	{
		/// <summary>The image at the index of an ImageList, or null.</summary>
		public static Image GetImageListImage(object images, int index)
		{
			ImageList list = images as ImageList;
			return list != null && index >= 0 && index < list.Images.Count ? list.Images[index] : null;
		}
	}
}

namespace DevExpress.Utils.Design
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ImageListAttribute : Attribute
	{
		public ImageListAttribute(string imageListPropertyName) { }
	}

	public class ImageIndexesEditor : UITypeEditor { }
}

namespace DevExpress.Utils.Editors
{
	public class UIObjectEditor : UITypeEditor { }
	public class ObjectEditorTypeConverter : TypeConverter { }
}

namespace DevExpress.Utils.Win
{
	public class TopFormBase : Form { }

	public static class NativeMethods
	{
		public const int WM_WINDOWPOSCHANGING = 0x0046;
	}
}

namespace DevExpress.Skins
{
	public interface ISkinProvider
	{
		string SkinName { get; }
	}
}

namespace DevExpress.XtraBars.Localization
{
	public enum BarString { RibbonAllPages }

	public class BarLocalizer
	{
		private static readonly BarLocalizer active = new BarLocalizer();
		public static BarLocalizer Active { get { return active; } }

		public virtual string GetLocalizedString(BarString id)
		{
			return id == BarString.RibbonAllPages ? "All Pages" : id.ToString();
		}
	}
}
