/*
 * Holds the categories of one ribbon. CollectionBase's insert and remove hooks point each category
 * at this collection or clear that link, so a category's collection follows its membership.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System.Collections;

    /// <summary>The ribbon's page categories; a category added here belongs to the ribbon.</summary>
    public class RibbonPageCategoryCollection : CollectionBase
    {
        private readonly RibbonControl ribbon;

        public RibbonPageCategoryCollection(RibbonControl ribbon)
        {
            this.ribbon = ribbon;
        }

        public RibbonControl Ribbon { get { return ribbon; } }
        public RibbonPageCategory this[int index] { get { return (RibbonPageCategory)List[index]; } }
        public int Add(RibbonPageCategory category) { return List.Add(category); }

        public void Remove(RibbonPageCategory category)
        {
            // A category that is not in the list is ignored rather than raising an error.
            if (List.Contains(category)) List.Remove(category);
        }

        /// <summary>
        /// Runs after the item is in the list, so the category is linked only once it is a member.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            ((RibbonPageCategory)value).SetCollection(this);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((RibbonPageCategory)value).SetCollection(null);
        }
    }
}
