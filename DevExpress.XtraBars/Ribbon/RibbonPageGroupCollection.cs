/*
 * Holds the groups of one page and reports each insertion or removal to that page after it has
 * happened, as a CollectionChangeEventArgs with the group. Lookups by text or name scan the list
 * in order and return the first match.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System.Collections;
    using System.ComponentModel;

    /// <summary>The groups of a page; each addition or removal is reported to the page.</summary>
    public class RibbonPageGroupCollection : CollectionBase
    {
        private readonly RibbonPage page;

        public RibbonPageGroupCollection(RibbonPage page)
        {
            this.page = page;
        }

        public RibbonPageGroup this[int index] { get { return (RibbonPageGroup)List[index]; } }
        public int Add(RibbonPageGroup group) { return List.Add(group); }

        public RibbonPageGroup GetGroupByText(string text)
        {
            // Exact, case-sensitive match; null when no group has the text.
            foreach (RibbonPageGroup group in List)
                if (group.Text == text) return group;
            return null;
        }

        public RibbonPageGroup GetGroupByName(string name)
        {
            foreach (RibbonPageGroup group in List)
                if (group.Name == name) return group;
            return null;
        }

        protected override void OnInsertComplete(int index, object value)
        {
            // The page is told only after the group is in the list, so it sees the list already
            // updated.
            page.OnGroupCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            page.OnGroupCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, value));
        }

        public void Destroy()
        {
            // Iterates a snapshot, so the loop is unaffected if disposing a group changes the
            // list.
            foreach (RibbonPageGroup group in new ArrayList(List))
                group.Dispose();
            Clear();
        }
    }
}
