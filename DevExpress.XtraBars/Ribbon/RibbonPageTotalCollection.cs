/*
 * Provides a read-only IList view of every page across all of a ribbon's categories, rebuilt on
 * each access rather than stored. GetItems walks the ribbon's categories in GetPageCategories
 * order, adding each category's own pages and then its merged pages. Count, indexing, enumeration
 * and the IList Contains and IndexOf all work on that fresh list. The IList mutators do nothing
 * and Add returns -1, so changes have to be made through individual categories.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    [ListBindable(false)]
    public class RibbonPageTotalCollection : IList
    {
        private RibbonTotalPageCategory totalCategory;
        public RibbonPageTotalCollection(RibbonTotalPageCategory totalCategory)
        {
            this.totalCategory = totalCategory;
        }
        #region IList implementation
        int IList.Add(object value)
        {
            return -1;
        }
        void IList.Clear()
        {
        }
        bool IList.Contains(object value)
        {
            return GetItems().Contains(value);
        }
        int IList.IndexOf(object value)
        {
            return GetItems().IndexOf(value);
        }
        void IList.Insert(int index, object value)
        {
        }
        void IList.Remove(object value)
        {
        }
        void IList.RemoveAt(int index)
        {
        }
        bool IList.IsFixedSize { get { return true; } }
        bool IList.IsReadOnly { get { return true; } }
        #endregion

        #region ICollection implementation
        void ICollection.CopyTo(Array array, int index)
        {
        }
        int ICollection.Count { get { return GetItems().Count; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return null; } }
        #endregion
        public int Count
        {
            get { return ((ICollection)this).Count; }
        }
        #region IEnumerable implementation
        /// <summary>
        /// Reads go through a freshly built list, so looping by index rebuilds the list on every
        /// step; writes through this indexer are ignored.
        /// </summary>
        object IList.this[int index] { get { return GetItems()[index]; } set { } }
        public IEnumerator GetEnumerator()
        {
            return GetItems().GetEnumerator();
        }
        #endregion
        [Description("")]
        public RibbonPage this[int index]
        {
            get
            {
                return ((IList)this)[index] as RibbonPage;
            }
        }
        RibbonControl Ribbon
        {
            get { return totalCategory == null ? null : totalCategory.Ribbon; }
        }
        /// <summary>
        /// Returns a new list each call, empty while the owning category has no ribbon. Example:
        /// category A with pages a1 and a2 plus merged page m1, then category B with b1, gives a1,
        /// a2, m1, b1.
        /// </summary>
        protected IList GetItems()
        {
            ArrayList list = new ArrayList();
            if (Ribbon == null) return list;
            
            RibbonPageCategory[] cats = totalCategory.Ribbon.GetPageCategories();
            foreach(RibbonPageCategory cat in cats)
            {
                foreach(RibbonPage page in cat.Pages)
                {
                    list.Add(page);
                }
                foreach(RibbonPage page in cat.MergedPages)
                {
                    list.Add(page);
                }
            }
            return list;
        }
        /// <summary>
        /// Destroys only each category's own Pages; merged pages are left to the categories.
        /// </summary>
        public void Destroy()
        {
            foreach(RibbonPageCategory cat in totalCategory.Ribbon.GetPageCategories())
            {
                cat.Pages.Destroy();
            }
        }
        /// <summary>
        /// Searches both own and merged pages of every category, stopping at the first category
        /// that holds the page.
        /// </summary>
        public bool Contains(RibbonPage page) 
        {
            RibbonPageCategory[] cats = totalCategory.Ribbon.GetPageCategories();
            foreach(RibbonPageCategory cat in cats)
            {
                if(cat.Pages.Contains(page)) return true;
                if(cat.MergedPages != null && cat.MergedPages.Contains(page)) return true;
            }
            return false;
        }
        /// <summary>
        /// Offsets add up the Pages counts of the earlier categories only. Example: the first
        /// category has 3 pages; the page at index 1 of the second category gives 3 + 1 = 4. Merged
        /// pages are neither searched nor counted, so a merged page gives -1.
        /// </summary>
        public int IndexOf(RibbonPage page) 
        {
            int index = 0;
            RibbonPageCategory[] cats = totalCategory.Ribbon.GetPageCategories();
            foreach(RibbonPageCategory cat in cats)
            {
                if(cat.Pages.Contains(page))
                {
                    return cat.Pages.IndexOf(page) + index;
                }
                index += cat.Pages.Count;
            }
            return -1;
        }
    }
}
