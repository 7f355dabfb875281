namespace DevExpress.XtraBars.Ribbon
{
    using System.ComponentModel;

    /// <summary>
    /// A group of a page. A group of a merged child page with the same text merges into it, and
    /// is released again when the page is unmerged.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class RibbonPageGroup : Component
    {
        private string name = string.Empty;

        public RibbonPageGroup() : this(string.Empty)
        {
        }

        public RibbonPageGroup(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value ?? string.Empty; }
        }

        /// <summary>The same-text group of a merged child page that this group took in, or null.</summary>
        public RibbonPageGroup MergedGroup { get; private set; }

        internal RibbonPageGroup Clone()
        {
            return new RibbonPageGroup(Text) { Name = Name, MergedGroup = MergedGroup };
        }

        protected internal virtual void MergeGroup(RibbonPageGroup group)
        {
            MergedGroup = group;
        }

        protected internal virtual void UnMergeGroup()
        {
            MergedGroup = null;
        }
    }
}
