namespace DevExpress.XtraBars.Ribbon
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The pages of a category. Adding a page makes this its collection, through which the page
    /// finds its category and ribbon.
    /// </summary>
    public class RibbonPageCollection : CollectionBase
    {
        private RibbonControl ribbon;
        private readonly RibbonPageCategory category;

        public RibbonPageCollection(RibbonControl ribbon, RibbonPageCategory category)
        {
            this.ribbon = ribbon;
            this.category = category;
        }

        public RibbonControl Ribbon { get { return ribbon; } }
        public RibbonPageCategory Category { get { return category; } }
        public RibbonPage this[int index] { get { return (RibbonPage)List[index]; } }

        /// <summary>The first page with the text, or null.</summary>
        public RibbonPage this[string text]
        {
            get
            {
                foreach (RibbonPage page in List)
                    if (page.Text == text) return page;
                return null;
            }
        }

        public List<RibbonPage> VisiblePages
        {
            get
            {
                List<RibbonPage> pages = new List<RibbonPage>();
                foreach (RibbonPage page in List)
                    if (page.Visible) pages.Add(page);
                return pages;
            }
        }

        public int Add(RibbonPage page) { return List.Add(page); }
        public bool Contains(RibbonPage page) { return List.Contains(page); }
        public int IndexOf(RibbonPage page) { return List.IndexOf(page); }

        /// <summary>A page that is not in the collection is left as it is.</summary>
        public void Remove(RibbonPage page)
        {
            if (Contains(page)) List.Remove(page);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((RibbonPage)value).SetCollection(this);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((RibbonPage)value).SetCollection(null);
        }

        internal void SetRibbon(RibbonControl ribbon)
        {
            this.ribbon = ribbon;
        }

        /// <summary>Disposes every page, each of which leaves the ribbon.</summary>
        public void Destroy()
        {
            foreach (RibbonPage page in new ArrayList(List))
                page.Dispose();
            Clear();
        }
    }
}
