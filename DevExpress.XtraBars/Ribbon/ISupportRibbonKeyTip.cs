namespace DevExpress.XtraBars.Ribbon
{
    using System.Drawing;

    /// <summary>An element of the ribbon that shows a key tip and is clicked through it.</summary>
    public interface ISupportRibbonKeyTip
    {
        string ItemCaption { get; }
        string ItemKeyTip { get; set; }
        string ItemUserKeyTip { get; set; }
        int FirstIndex { get; set; }
        bool KeyTipEnabled { get; }
        bool HasDropDownButton { get; }
        Point ShowPoint { get; }
        ContentAlignment Alignment { get; }
        void Click();
    }

    /// <summary>An element placed by its merge order when a child ribbon merges into its parent.</summary>
    public interface ISupportMergeOrder
    {
        int MergeOrder { get; set; }
    }

    /// <summary>When the ribbon shows its page headers.</summary>
    public enum ShowPageHeadersMode
    {
        Default,
        Show,
        Hide,
        ShowOnMultiplePages
    }
}
