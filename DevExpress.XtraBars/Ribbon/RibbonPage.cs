/*
 * Defines a ribbon page: a component that holds its own groups plus a lazily created set of groups
 * merged in from another page, and reports its property changes to the owning ribbon. The page
 * reaches its ribbon and its category only through the RibbonPageCollection passed to
 * SetCollection. Until then, change notifications, image lookup and the view-info search do
 * nothing or return null. MergePage first undoes any earlier merge. Then each incoming group is
 * either merged into a local group with the same text or cloned into MergedGroups, and UnMergePage
 * reverses both. The ISupportRibbonKeyTip members give the key tip manager the caption, the key
 * tip text and a screen position.
 */
namespace DevExpress.XtraBars.Ribbon
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using DevExpress.Utils;
    using DevExpress.Utils.Editors;
    using DevExpress.Utils.Design;
    using DevExpress.XtraBars;

    using DevExpress.XtraBars.Ribbon.ViewInfo;

    [DesignTimeVisible(false),
    Designer("DevExpress.XtraBars.Ribbon.Design.RibbonPageDesigner, Devart.XBars.Design", typeof(IDesigner)),
    ToolboxItem(false)]
    public class RibbonPage : Component, ISupportRibbonKeyTip, ISupportMergeOrder
    {
        private object tag;
        private string text;
        private string userKeyTip;
        private string itemKeyTip;
        private int firstIndex;
        private RibbonPageGroupCollection groups;
        /// <summary>
        /// Created on first read of MergedGroups; holds clones of incoming groups whose text
        /// matched no local group.
        /// </summary>
        private RibbonPageGroupCollection mergedGroups;
        /// <summary>
        /// Page currently merged into this one, or null; set by MergePage and cleared by
        /// UnMergePage.
        /// </summary>
        private RibbonPage mergedPage;
        /// <summary>
        /// Owning page collection. Ribbon, Category, PageIndex and every change notification are
        /// derived from it, so a page with no collection is detached.
        /// </summary>
        private RibbonPageCollection collection;
        private bool visible;
        /// <summary>
        /// Set when Dispose starts and never cleared. A second Dispose call returns at once, and
        /// page-changed and visible-changed notifications are suppressed while the page is torn
        /// down.
        /// </summary>
        private bool destroying;
        private Image image;
        private int imageIndex;
        private int imageToTextIndent;
        private HorzAlignment imageAlign;
        private int mergeOrder;
        private string name = string.Empty;

        /// <summary>
        /// The defaults match the DefaultValue attributes of the properties: visible, no image,
        /// ImageIndex -1, ImageToTextIndent -1, MergeOrder -1. The group collection is created with
        /// this page as its owner.
        /// </summary>
        public RibbonPage(string text)
        {
            this.visible = true;
            this.groups = new RibbonPageGroupCollection(this);
            this.text = text;
            this.userKeyTip = string.Empty;
            this.itemKeyTip = string.Empty;
            this.collection = null;
            this.firstIndex = 0;
            this.imageIndex = -1;
            this.image = null;
            this.imageToTextIndent = -1;
            this.imageAlign = HorzAlignment.Default;
            this.mergeOrder = -1;
        }

        public RibbonPage() : this(string.Empty)
        {
        }

        /// <summary>
        /// Groups are destroyed before the page removes itself from the ribbon's Pages. Because
        /// destroying is already true, any notification this page raises during that work is
        /// dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(this.destroying)
            {
                return;
            }
            this.destroying = true;
            if (disposing)
            {
                this.DestroyGroups();
                if (this.Ribbon != null)
                {
                    this.Ribbon.Pages.Remove(this);
                }
            }
            base.Dispose(disposing);
        }

        [Description("Gets the collection of pages that contains the current RibbonPage object.")]
        public RibbonPageCollection Collection
        {
            get
            {
                return this.collection;
            }
        }

        /// <summary>
        /// Only assigns the field and raises no notification, so the ribbon is not refreshed by
        /// this call.
        /// </summary>
        internal void SetCollection(RibbonPageCollection collection)
        {
            this.collection = collection;
        }

        /// <summary>
        /// Most fields are copied directly, bypassing setters. The clone shares the source's
        /// collection and mergedPage references but is not added to that collection. Each group and
        /// merged group is cloned through RibbonPageGroup.Clone. Because collection is assigned
        /// before Image, ImageIndex and ImageAlign go through their setters, a changed value there
        /// can notify the source's ribbon. ImageToTextIndent keeps the constructor default of -1.
        /// </summary>
        internal RibbonPage Clone()
        {
            RibbonPage res = new RibbonPage();
            res.Name = this.Name;
            res.tag = this.tag;
            res.text = this.text;
            res.userKeyTip = this.userKeyTip;
            res.itemKeyTip = this.itemKeyTip;
            res.firstIndex = this.firstIndex;
            res.mergedPage = this.mergedPage;
            res.collection = this.collection;
            res.visible = this.visible;
            res.Image = this.Image;
            res.ImageIndex = this.ImageIndex;
            res.ImageAlign = this.ImageAlign;
            res.mergeOrder = this.mergeOrder;
            foreach(RibbonPageGroup group in this.Groups)
            {
                res.Groups.Add(group.Clone());
            }
            if(this.MergedGroups == null) 
            {
                return res;
            }
            foreach(RibbonPageGroup group in this.MergedGroups)
            {
                res.MergedGroups.Add(group.Clone());
            }
            return res;
        }

        [Description("Defines the visual position of the current RibbonPage object after merging this RibbonControl into an MDI parent Ribbon."), 
        Category("Behavior"), DefaultValue(-1)]
        public int MergeOrder 
        {
            get { return mergeOrder; }
            set
            {
                // Every setter in this class returns early on an unchanged value, so assigning the
                // current value raises no ribbon refresh.
                if(MergeOrder == value) return;
                mergeOrder = value;
                OnPageChanged();
            }
        }

        [Category("Appearance"), DefaultValue(HorzAlignment.Default), 
        Description("Gets or sets the alignment of the image displayed within the page's header.")]
        public HorzAlignment ImageAlign
        {
            get { return this.imageAlign; }
            set
            {
                if(ImageAlign == value) return;
                this.imageAlign = value;
                OnImageAlignChanged();
            }
        }
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("Gets or sets an image displayed within the ribbon page's header.")]
        public Image Image
        {
            get { return this.image; }
            set
            {
                if(Image == value) return;
                this.image = value;
                OnImageChanged();
            }
        }
        [DefaultValue(-1), Category("Appearance")]
        [Description("Gets or sets an image displayed within the ribbon page's header.")]
        [ImageList("Images")]
        [Editor(typeof(ImageIndexesEditor), typeof(UITypeEditor))]
        public int ImageIndex
        {
            get { return this.imageIndex; }
            set
            {
                if(ImageIndex == value) return;
                this.imageIndex = value;
                OnImageIndexChanged();
            }
        }
        [DefaultValue(-1), Category("Appearance"), Description("Gets or sets the distance between the page header's image and text.")]
        public int ImageToTextIndent
        {
            get { return imageToTextIndent; }
            set
            {
                if(ImageToTextIndent == value) return;
                imageToTextIndent = value;
                OnImageToTextIndentChanged();
            }
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Images
        {
            // The image list comes from the ribbon; null while detached, which GetImage checks
            // before resolving ImageIndex.
            get { return Ribbon == null ? null : Ribbon.Images; }
        }
        
        [Browsable(false)]
        public int PageIndex
        {
            // Position within the category's Pages collection, not within the whole ribbon; -1
            // when the page has no category.
            get { return Category == null ? -1 : Category.Pages.IndexOf(this); }
        }
        /// <summary>
        /// An explicit Image wins over ImageIndex. The index is resolved only while attached,
        /// against Ribbon.Images. Example: Image null, ImageIndex 2 and an attached ribbon give
        /// entry 2 of Ribbon.Images through ImageCollection.GetImageListImage.
        /// </summary>
        public Image GetImage()
        {
            if(Image != null) return Image;
            if(Ribbon == null) return null;
            return ImageCollection.GetImageListImage(Images, ImageIndex);
        }
        [Description("Gets or sets the page category with which the current RibbonPage object is associated.")]
        public RibbonPageCategory Category
        {
            // Null when the page is detached or when its collection has no category.
            get { return Collection == null || Collection.Category == null ? null : Collection.Category; }
        }
        protected virtual void DestroyGroups()
        {
            Groups.Destroy();
        }

        protected internal RibbonPage MergedPage
        {
            get { return mergedPage; }
        }
        protected virtual void MergeGroupCollection(RibbonPageGroupCollection coll)
        {
            foreach(RibbonPageGroup group in coll)
            {
                MergeGroup(group);
            }
        }
        /// <summary>
        /// Groups are matched by Text, not by Name, and only the local Groups are searched. A match
        /// merges into the existing group; otherwise a clone goes to MergedGroups, so the incoming
        /// group is never moved. Example: local "Edit" and "View", incoming "View" and "Tools" —
        /// "View" is merged in place and a clone of "Tools" is added.
        /// </summary>
        protected internal virtual void MergeGroup(RibbonPageGroup mergedGroup)
        {
            RibbonPageGroup existedGroup = this.Groups.GetGroupByText(mergedGroup.Text);
            if(existedGroup == null)
            {
                MergedGroups.Add(mergedGroup.Clone());
            }
            else
            {
                existedGroup.MergeGroup(mergedGroup);
            }
        }
        /// <summary>
        /// Unmerging first keeps repeated merges from piling up. Both the other page's own groups
        /// and its merged groups are taken, so groups that page received from a third page arrive
        /// here too.
        /// </summary>
        protected internal virtual void MergePage(RibbonPage page)
        {
            UnMergePage();
            mergedPage = page;
            MergeGroupCollection(MergedPage.Groups);
            MergeGroupCollection(MergedPage.MergedGroups);
        }
        /// <summary>
        /// Does nothing when no page is merged. Otherwise the merged clones are dropped, and every
        /// local group is asked to undo its own merge, including groups that received nothing.
        /// </summary>
        protected internal virtual void UnMergePage()
        {
            if(MergedPage == null) return;
            mergedPage = null;
            MergedGroups.Clear();
            foreach(RibbonPageGroup group in Groups)
            {
                group.UnMergeGroup();
            }
        }
        [Browsable(false), Description("Provides access to groups that have been merged into the current page.")]
        public virtual RibbonPageGroupCollection MergedGroups
        {
            // Created on first access, so the getter never returns null.
            get 
            {
                if(mergedGroups == null)
                {
                    mergedGroups = new RibbonPageGroupCollection(this);
                }
                return mergedGroups;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public RibbonControl Ribbon { get { return Collection == null ? null : Collection.Ribbon; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonPageGroupCollection Groups { get { return groups; } }
        public RibbonPageGroup GetGroupByName(string name)
        {
            return Groups.GetGroupByName(name);
        }
        [Category("Behavior"), DefaultValue(true), 
        Description("Gets or sets whether the page is visible. ")]
        public bool Visible
        {
            get
            {
                // The effective visibility also needs the category to be visible. The setter
                // compares against the stored flag, so a page hidden while its category is hidden
                // stays hidden when the category is shown again.
                if (Category == null)
                {
                    return this.visible;
                }
                return (Category.Visible && this.visible);
            }
            set
            {
                if (this.visible == value)
                {
                    return;
                }
                this.visible = value;
                OnPageVisibleChanged();
            }
        }
        [TypeConverter(typeof(ObjectEditorTypeConverter)), DefaultValue(null), Category("Data"), 
        Editor(typeof(UIObjectEditor), typeof(UITypeEditor)),
        Description("Gets or sets an object that contains data on the current RibbonPage object.")]
        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        [Localizable(true), Category("Appearance"), 
        Description("Gets or sets the text displayed within the page's header.")]
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if (this.text == value)
                {
                    return;
                }
                this.text = value;
                OnPageChanged();
            }
        }
        /// <summary>
        /// Designer serialization pairs with ResetText: Text is written only when non-empty, and
        /// reset restores the empty string the parameterless constructor uses.
        /// </summary>
        protected internal virtual bool ShouldSerializeText()
        {
            return !string.IsNullOrEmpty(Text);
        }
        protected internal virtual void ResetText()
        {
            Text = string.Empty;
        }
        /// <summary>
        /// Also called by RibbonPageCategory for each of its pages when the category's visibility
        /// changes, because the effective Visible includes the category's flag.
        /// </summary>
        protected internal virtual void OnPageVisibleChanged()
        {
            if (destroying)
            {
                return;
            }
            if (Ribbon != null)
            {
                this.Ribbon.OnPageVisibleChanged(this);
            }
        }
        protected virtual void OnPageChanged()
        {
            if (destroying)
            {
                return;
            }
            if (Ribbon != null)
            {
                this.Ribbon.OnPageChanged(this);
            }
        }
        /// <summary>
        /// Turns any change in the group collection into a page-changed notification; the details
        /// in e are not used.
        /// </summary>
        protected internal virtual void OnGroupCollectionChanged(CollectionChangeEventArgs e)
        {
            OnPageChanged();
        }
        [DefaultValue(""), Browsable(false)]
        public virtual string Name
        {
            // When sited, the site's name is authoritative and is copied into the field on every
            // read. Setting the name writes through to the site, and null is stored as an empty
            // string.
            get
            {
                if (Site != null)
                {
                    name = Site.Name;
                }
                return name;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                name = value;
                if (Site != null)
                    Site.Name = name;
            }
        }

        [Description("Gets the information used to render the ribbon page.")]
        public virtual RibbonPageViewInfo PageInfo
        {
            // Linear search of the header's page view infos for the entry bound to this page.
            // Returns null when detached or when the header has no entry for this page.
            get
            {
                if (Ribbon == null) return null;
                for(int i = 0; i < Ribbon.ViewInfo.Header.Pages.Count; i ++) 
                {
                    if(this == Ribbon.ViewInfo.Header.Pages[i].Page) return Ribbon.ViewInfo.Header.Pages[i];
                }
                return null;
            }
        }

        string ISupportRibbonKeyTip.ItemCaption
        {
            get
            {
                return Text;
            }
        }

        string ISupportRibbonKeyTip.ItemKeyTip
        {
            get
            {
                return this.itemKeyTip;
            }
            set
            {
                this.itemKeyTip = value;
            }
        }

        string ISupportRibbonKeyTip.ItemUserKeyTip
        {
            get
            {
                return this.userKeyTip;
            }
            set
            {
                // Stored upper-cased, and null becomes empty. KeyTip reads and writes through this
                // member, so setting KeyTip to "h" reads back "H".
                if (value != null)
                {
                    this.userKeyTip = value.ToUpper();
                }
                else
                {
                    this.userKeyTip = string.Empty;
                }
            }
        }

        int ISupportRibbonKeyTip.FirstIndex
        {
            get
            {
                return this.firstIndex;
            }
            set
            {
                this.firstIndex = value;
            }
        }

        /// <summary>
        /// Selects the page, then marks the view info stale, rebuilds it and repaints, so the
        /// layout matches the new page before panel key tips are activated. When the ribbon is
        /// minimized, the current key tips are hidden and the panel is shown in the minimized
        /// popup. The popup's own key tip manager then shows the panel key tips.
        /// </summary>
        void ISupportRibbonKeyTip.Click()
        {
            Ribbon.SelectedPage = this;
            Ribbon.ViewInfo.IsReady = false;
            Ribbon.CheckViewInfo();
            Ribbon.Invalidate();
            if (Ribbon.Minimized)
            {
                Ribbon.KeyTipManager.HideKeyTips();
                Ribbon.ShowMinimizedRibbon();
                Ribbon.MinimizedRibbonPopupForm.Control.KeyTipManager.ActivatePanelKeyTips();
            }
            else
            {
                Ribbon.KeyTipManager.ActivatePanelKeyTips();
            }
        }

        bool ISupportRibbonKeyTip.KeyTipEnabled
        {
            get
            {
                return true;
            }
        }

        bool ISupportRibbonKeyTip.HasDropDownButton
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// False when headers are always hidden, or in ShowOnMultiplePages mode with at most one
        /// visible page. Example: ShowOnMultiplePages with exactly one visible page gives false, so
        /// the key tip is placed on the panel instead.
        /// </summary>
        internal bool ShowPageHeaders
        {
            get
            {
                if (Ribbon.ShowPageHeadersMode == ShowPageHeadersMode.Hide)
                {
                    return false;
                }
                else if (Ribbon.ShowPageHeadersMode == ShowPageHeadersMode.ShowOnMultiplePages && Ribbon.Pages.VisiblePages.Count <= 1)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Without headers, only the selected page gets a position and the others get Point.Empty.
        /// The tip is then centered horizontally on the first group's top edge, or at a fixed x of
        /// 50 on the panel's top when there are no groups. Points are converted from ribbon client
        /// to screen coordinates.
        /// </summary>
        Point ISupportRibbonKeyTip.ShowPoint
        {
            get
            {
                if (!this.ShowPageHeaders)
                {
                    if (this != Ribbon.SelectedPage)
                    {
                        return Point.Empty;
                    }
                    Point pt = Point.Empty;
                    if (Ribbon.ViewInfo.Panel.Groups.Count == 0)
                    {
                        pt = new Point(50, Ribbon.ViewInfo.Panel.Bounds.Y);
                    }
                    else
                    {
                        pt = new Point(Ribbon.ViewInfo.Panel.Groups[0].Bounds.X, Ribbon.ViewInfo.Panel.Groups[0].Bounds.Y);
                        pt.Offset(Ribbon.ViewInfo.Panel.Groups[0].Bounds.Width / 2, 0);
                    }
                    return Ribbon.PointToScreen(pt);
                }
                RibbonPageViewInfo pageInfo = this.PageInfo;
                if (pageInfo == null)
                {
                    return Point.Empty;
                }

                // With headers, the tip sits at the header's horizontal center and at the text
                // baseline: top plus half the spare height plus the ascent. Example: Y 20, height
                // 30, text height 14, ascent 11 gives y = 20 + 8 + 11 = 39.
                int textHeight = pageInfo.GetTextSize().Height;
                return Ribbon.PointToScreen(new Point(pageInfo.Bounds.X + pageInfo.Bounds.Width / 2, pageInfo.Bounds.Top + ((pageInfo.Bounds.Height - textHeight) / 2) + pageInfo.GetTextAscentHeight()));
            }
        }

        ContentAlignment ISupportRibbonKeyTip.Alignment
        {
            get
            {
                // TopCenter for header positions and MiddleCenter for the panel position, matching
                // the two branches of ShowPoint.
                if (this.ShowPageHeaders)
                {
                    return ContentAlignment.TopCenter;
                }
                return ContentAlignment.MiddleCenter;
            }
        }
        [Category("Appearance"), DefaultValue(""),
        Description("Gets or sets the Key Tip for a Ribbon Page.")]
        public string KeyTip
        {
            get
            {
                return ((ISupportRibbonKeyTip)this).ItemUserKeyTip;
            }
            set
            {
                ((ISupportRibbonKeyTip)this).ItemUserKeyTip = value;
            }
        }
        [Description("Gets or sets whether the current page belongs to the default page category.")]
        public virtual bool IsInDefaultCategory
        {
            // Also true when detached, because the null Ribbon check comes first.
            get { return Ribbon == null || Category == Ribbon.DefaultPageCategory; }
        }
        protected virtual void OnImageToTextIndentChanged()
        {
            if(Ribbon == null) return;
            Ribbon.Refresh();
        }
        /// <summary>
        /// Image and ImageIndex changes call RefreshHeight, while indent and alignment changes call
        /// only Refresh. All four are ignored while detached.
        /// </summary>
        protected virtual void OnImageChanged()
        {
            if(Ribbon == null) return;
            Ribbon.RefreshHeight();
        }
        protected virtual void OnImageIndexChanged()
        {
            if(Ribbon == null) return;
            Ribbon.RefreshHeight();
        }
        protected virtual void OnImageAlignChanged()
        {
            if(Ribbon == null) return;
            Ribbon.Refresh();
        }
    }
}
