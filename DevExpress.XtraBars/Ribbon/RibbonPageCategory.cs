/*
 * Defines a ribbon page category: a caption, a color and a visibility flag over its own collection
 * of pages, plus pages merged in from another category. The category reaches the ribbon only
 * through the RibbonPageCategoryCollection passed to SetCollection, which also pushes that ribbon
 * down to the pages. MergeCategory undoes any earlier merge. Then each incoming page is either
 * merged into a matching local page or stored as a clone in MergedPages. Visibility changes are
 * relayed to every page, because a page's effective visibility includes the category's flag.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using DevExpress.Utils;
    using DevExpress.Utils.Design;
    using DevExpress.Utils.Editors;
    using DevExpress.XtraBars.Ribbon.ViewInfo;

    [ToolboxItem(false), DesignTimeVisible(false),
    Designer("DevExpress.XtraBars.Ribbon.Design.RibbonPageCategoryDesigner, Devart.XBars.Design", typeof(IDesigner))]
    public class RibbonPageCategory : Component, ISupportMergeOrder
    {
        private bool visible;
        private string text;
        private Color color;
        /// <summary>
        /// Owning category collection; Ribbon is derived from it, so it is null until SetCollection
        /// runs.
        /// </summary>
        private RibbonPageCategoryCollection collection;
        private RibbonPageCollection pages;
        /// <summary>
        /// Created on first read of MergedPages; holds clones of incoming pages that matched no
        /// local page.
        /// </summary>
        private RibbonPageCollection mergedPages;
        /// <summary>
        /// Category currently merged into this one, or null.
        /// </summary>
        private RibbonPageCategory mergedCategory;
        private object tag;
        private int mergeOrder;
        private string name = string.Empty;

        /// <summary>
        /// Pages start with no ribbon and this category as owner; SetRibbon supplies the ribbon
        /// later. The color literal must stay equal to the one in ShouldSerializeColor, or the
        /// default color would be serialized.
        /// </summary>
        public RibbonPageCategory()
        {
            this.color = Color.FromArgb(0xff, 0xe7, 0xc1, 0xfd);
            this.text = string.Empty;
            this.pages = new RibbonPageCollection(null, this);
            this.visible = true;
            this.collection = null;
            this.mergeOrder = -1;
        }

        public RibbonPageCategory(string text, Color color) : this()
        {
            this.text = text;
            this.color = color;
        }

        /// <summary>
        /// Only stores the flag; no page visibility notification is raised from a constructor.
        /// </summary>
        public RibbonPageCategory(string text, Color color, bool visible) : this(text, color)
        {
            this.visible = visible;
        }

        /// <summary>
        /// After base disposal, the pages are destroyed and the category removes itself from the
        /// ribbon's PageCategories if attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.DestroyPages();
                if (this.Ribbon != null)
                {
                    this.Ribbon.PageCategories.Remove(this);
                }
            }
        }

        protected void DestroyPages()
        {
            this.Pages.Destroy();
        }

        /// <summary>
        /// Copies fields directly, sharing the source's collection and mergedCategory references,
        /// and clones every page and merged page through RibbonPage.Clone. Tag is left null.
        /// Because SetCollection is not called, the clone's Pages get no ribbon from this method.
        /// </summary>
        internal RibbonPageCategory Clone()
        {
            RibbonPageCategory res = new RibbonPageCategory();
            res.Name = this.Name;
            res.visible = this.visible;
            res.text = this.text;
            res.color = this.color;
            res.collection = this.collection;
            res.mergedCategory = this.mergedCategory;
            res.mergeOrder = this.mergeOrder;
            foreach(RibbonPage page in this.Pages)
            {
                res.Pages.Add(page.Clone());
            }
            if(this.MergedPages == null) 
            {
                return res;
            }
            foreach(RibbonPage page in this.MergedPages)
            {
                res.MergedPages.Add(page.Clone());
            }
            return res;
        }

        protected internal RibbonPageCategory MergedCategory
        {
            get { return mergedCategory; }
        }
        /// <summary>
        /// The local page is looked up by the incoming page's Text through the collection's string
        /// indexer. A miss stores a clone in MergedPages; a hit merges the incoming page's groups
        /// into the local page.
        /// </summary>
        protected internal virtual void MergePage(RibbonPage mergedPage)
        {
            RibbonPage page = this.Pages[mergedPage.Text];
            if(page == null)
            {
                this.MergedPages.Add(mergedPage.Clone());
            }
            else
            {
                page.MergePage(mergedPage);
            }
        }
        protected virtual void MergePageCollection(RibbonPageCollection coll)
        {
            if(coll == null) return;
            foreach(RibbonPage page in coll)
            {
                this.MergePage(page);
            }
        }
        /// <summary>
        /// The explicit Clear covers the first merge: with no previous category, UnMergeCategory
        /// returns early and would leave MergedPages as it was. Both the other category's pages and
        /// its merged pages are taken.
        /// </summary>
        protected internal virtual void MergeCategory(RibbonPageCategory category)
        {
            this.UnMergeCategory();
            this.mergedCategory = category;
            this.MergedPages.Clear();
            this.MergePageCollection(this.MergedCategory.Pages);
            this.MergePageCollection(this.MergedCategory.MergedPages);
        }
        /// <summary>
        /// Does nothing when no category is merged. Otherwise every local page undoes its own merge
        /// before the merged clones are dropped.
        /// </summary>
        protected internal virtual void UnMergeCategory() 
        {
            if(this.MergedCategory == null) return;
            foreach(RibbonPage page in this.Pages)
            {
                page.UnMergePage();
            }
            this.MergedPages.Clear();
            this.mergedCategory = null;
        }
        [Browsable(false), Description("Provides access to pages that have been merged into the current category.")]
        public virtual RibbonPageCollection MergedPages
        {
            // Created with whatever Ribbon is at first access; SetRibbon later updates only Pages.
            get 
            {
                if(mergedPages == null)
                {
                    mergedPages = new RibbonPageCollection(this.Ribbon, this);
                }
                return mergedPages;
            }
        }
        [Browsable(false)]
        public RibbonPageCategoryCollection Collection
        {
            get { return collection; }
        }
        /// <summary>
        /// Setting the collection changes Ribbon, so the pages are updated at once to resolve the
        /// same ribbon.
        /// </summary>
        internal void SetCollection(RibbonPageCategoryCollection coll)
        {
            this.collection = coll;
            this.SetRibbon();
        }
        protected virtual void SetRibbon()
        {
            this.Pages.SetRibbon(this.Ribbon);
        }
        [DefaultValue(-1), Category("Behavior"), 
        Description("Defines the visual position of the current RibbonPageCategory object after merging this RibbonControl into an MDI parent Ribbon.")]
        public int MergeOrder
        {
            get { return this.mergeOrder; }
            set
            {
                if(MergeOrder == value) return;
                this.mergeOrder = value;
                OnPageCategoryChanged();
            }
        }
        [Browsable(false)]
        public RibbonControl Ribbon
        {
            get { return Collection == null ? null : Collection.Ribbon; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonPageCollection Pages { get { return pages; } }
        [
        Description("Gets or sets an object that contains data on the current RibbonPageCategory object."),
        DefaultValue(null),
        Editor(typeof(UIObjectEditor), typeof(UITypeEditor)),
        TypeConverter(typeof(ObjectEditorTypeConverter)), 
        Category("Data")
        ]
        public object Tag 
        {
            get { return this.tag; }
            set
            {
                this.tag = value;
            }
        }
        [DefaultValue(true), Category("Behavior"), Localizable(true), 
        Description("Gets or sets whether the current category is visible.")]
        public bool Visible
        {
            get {return this.visible;}
            set
            {
                if(Visible == value) return;
                this.visible = value;
                // Only the stored flag is compared, and each page is then told to re-evaluate its
                // visibility.
                OnPageCategoryVisibleChanged();
            }
        }
        /// <summary>
        /// Color is serialized only when it differs from the constructor default.
        /// </summary>
        protected virtual bool ShouldSerializeColor()
        {
            return this.color != Color.FromArgb(0xff, 0xe7, 0xc1, 0xfd);
        }
        [Category("Appearance"), Localizable(true), 
        Description("Gets or sets the color that is used to paint the category's caption and its pages.")]
        public Color Color
        {
            get {return this.color;}
            set 
            {
                if(Color == value) return;
                this.color = value;
                OnPageCategoryChanged();
            }
        }
        [Localizable(true), DefaultValue(""), Category("Appearance"), 
        Description("Gets or sets the text displayed within the category's caption.")]
        public string Text 
        { 
            get { return this.text; }
            set
            {
                if(this.text == value) return;
                this.text = value;
                OnPageCategoryChanged();
            }
        }
        protected virtual void OnPageCategoryChanged()
        {
            if(Ribbon == null) return;
            Ribbon.Refresh();
        }
        /// <summary>
        /// Pages whose own flag is false are notified too, since the call goes to every page in
        /// Pages.
        /// </summary>
        protected virtual void OnPageCategoryVisibleChanged()
        {
            if(Pages == null) return;
            foreach(RibbonPage page in Pages)
            {
                page.OnPageVisibleChanged();
            }
        }

        [Browsable(false), DefaultValue("")]
        public virtual string Name
        {
            // When sited, the site's name wins on every read; writes go through to the site, and
            // null becomes an empty string.
            get { if(Site != null) name = Site.Name; return name; }
            set 
            {
                if(value == null) value = string.Empty;
                name = value;
                if(Site != null) Site.Name = name;
            }
        }
        [Description("Gets an object containing view information on the RibbonPageCategory object.")]
        public virtual RibbonPageCategoryViewInfo CategoryInfo
        {
            // Linear search of the header's category view infos for the entry bound to this
            // category; null when detached or not found.
            get 
            {
                if(Ribbon == null) return null;
                for(int i = 0; i < Ribbon.ViewInfo.Header.PageCategories.Count; i ++) 
                {
                    if(this == Ribbon.ViewInfo.Header.PageCategories[i].Category) return Ribbon.ViewInfo.Header.PageCategories[i];
                }
                return null;
            }
        }

        /// <summary>
        /// Transparent or empty counts as the default here, not the constructor's color;
        /// RibbonTotalPageCategory is built with Color.Empty, so it always matches.
        /// </summary>
        internal bool IsDefaultColor
        {
            get { return Color == Color.Transparent || Color.IsEmpty; }
        }
        /// <summary>
        /// Returns the first page in Pages with exactly this Text, or null. Merged pages are not
        /// searched.
        /// </summary>
        public virtual RibbonPage GetPageByText(string pageText)
        {
            foreach(RibbonPage page in Pages) 
            {
                if(page.Text == pageText) return page;
            }
            return null;
        }
    }
}
