#pragma warning disable 1591
#region DevExpress
namespace DevExpress.XtraTabbedMdi {
	public enum SetNextMdiChildMode {
		Default,
		Windows,
		TabControl
	}
}
#endregion //DevExpress
#pragma warning restore 1591
