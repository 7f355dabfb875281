/*
 * Defines a pseudo-category, captioned with the localized all-pages string and given an empty
 * color. Its Pages hides the base collection with a RibbonPageTotalCollection that spans every
 * category of the ribbon.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;

    using DevExpress.XtraBars.Localization;

    [ListBindable(false)]
    public class RibbonTotalPageCategory : RibbonPageCategory
    {
        private RibbonPageTotalCollection totalCollection;

        /// <summary>
        /// SetCollection runs before the total view exists, so its SetRibbon call reaches the base
        /// page collection, not the total view.
        /// </summary>
        public RibbonTotalPageCategory(RibbonPageCategoryCollection coll) : base(BarLocalizer.Active.GetLocalizedString(BarString.RibbonAllPages), Color.Empty) 
        {
            this.SetCollection(coll);
            totalCollection = new RibbonPageTotalCollection(this);
        }
        public new RibbonPageTotalCollection Pages 
        {
            get { return totalCollection; }
        }

        /// <summary>
        /// Empty when this category is hidden; otherwise the pages whose effective Visible is true,
        /// in total-collection order, merged pages included.
        /// </summary>
        public virtual ArrayList GetVisiblePages()
        {
            ArrayList list = new ArrayList();
            if(!Visible) return list;
            foreach(RibbonPage page in Pages)
            {
                if(page.Visible)
                    list.Add(page);
            }
            return list;
        }
        public virtual RibbonPage GetFirstVisiblePage()
        {
            ArrayList list = GetVisiblePages();
            if(list.Count == 0) return null;
            return list[0] as RibbonPage;
        }
        /// <summary>
        /// Needed because the base method iterates the base Pages, which the new Pages hides. This
        /// one searches the total view, including merged pages.
        /// </summary>
        public override RibbonPage GetPageByText(string pageText)
        {
            foreach(RibbonPage page in Pages) 
            {
                if(page.Text == pageText) return page;
            }
            return null;
        }
    }
}
