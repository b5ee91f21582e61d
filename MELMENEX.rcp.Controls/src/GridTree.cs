/*
 * Shows a tree as rows of a SourceGrid2 grid, where the cell in column 0 of each row carries an
 * Item or Node in its Tag, and that item's Level gives its depth. Collapsing a node removes the
 * rows below it that are deeper than the node's column. Visual models and the node image list are
 * built on first use and then cached. The collapsed and expanded models take images 0 and 1 of the
 * list, so the list's load order matters. Column widths follow a splitter position, and the last
 * (editor) column fills the rest of the client width.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;



namespace MELMENEX.rcp.Controls
{
    /// <summary>
    /// Summary description for GridTree.
    /// </summary>
    public class GridTree : SourceGrid2.Grid
    {
        /// <summary>
        /// Only read by BlockParameterChangedEvent, which passes the flag on through FunctionView
        /// while this field is non-null.
        /// </summary>
        private FunctionView fctView;
        /// <summary>
        /// Created on first read of Nodes; CollapseNode stores states in it, keyed by ItemID, when
        /// the user collapses a node.
        /// </summary>
        private Nodes nodes;

        #region private
        // Flag um „ParameterChanged“-Event zu unterdrücken
        protected bool blockParameterChangedEvent;
        /// <summary>
        /// The four visual models are built lazily by their properties and reused for every cell
        /// that gets them.
        /// </summary>
        private SourceGrid2.VisualModels.Common visualModelNodeCollapsed;
        private SourceGrid2.VisualModels.Common visualModelNodeExpanded;
        private SourceGrid2.VisualModels.Common visualModelEditor;
        private SourceGrid2.VisualModels.Common visualModelNeutral;

        /// <summary>
        /// Built on first read of ImageList; images 0 and 1 are read by the collapsed and expanded
        /// node models.
        /// </summary>
        private System.Windows.Forms.ImageList imageList;
        private bool initialized;
        private int maxLevel;
        /// <summary>
        /// Lower bound for the editor column width in CalculateEditorColumnWidth; a larger computed
        /// width there is used as it is.
        /// </summary>
        private int minWidth = 10;
        private int maxWidth = 50;
        #endregion

        public GridTree()
        {
        }

        #region public Properties
        public FunctionView FunctionView
        {
            get { return fctView; }
            set { fctView = value;}
        }

        /// <summary>
        /// Never returns null, because the collection is created on first access.
        /// </summary>
        public Nodes Nodes
        {
            get
            {
                if (nodes == null)
                    nodes = new Nodes();
                return nodes;
            }
        } //Nodes


        public virtual bool BlockParameterChangedEvent
        {
            get { return blockParameterChangedEvent; }
            // Stores the flag locally and also forwards it through FunctionView, but only when a
            // function view is set.
            set 
            {
                blockParameterChangedEvent = value;
                if (fctView != null)
                    FunctionView.FunctionViewsBlockParameterChangedEvent = value;
            }
        }

        /// <summary>
        /// The editor is always the last column, so an empty grid gives -1, which callers must
        /// guard against.
        /// </summary>
        public virtual int EditorColumn
        {
            get { return ColumnsCount - 1; }
        } // EditorColumn
        #endregion
        #region protected Properties

        /// <summary>
        /// Applied as the cell border by InitVisualModel; derived grids can override it to draw
        /// borders.
        /// </summary>
        protected virtual SourceGrid2.RectangleBorder Border
        {
            get { return SourceGrid2.RectangleBorder.NoBorder; }
        }
        #endregion
        #region Visual Models

        #region InitVisualModel
        /// <summary>
        /// Copies the grid's BackColor at the time of the call, so cached models keep that colour
        /// if BackColor changes later.
        /// </summary>
        public void InitVisualModel(SourceGrid2.VisualModels.Common visualModel)
        {
            visualModel.Border = Border;
            visualModel.BackColor = BackColor;
            visualModel.SelectionBorder = SourceGrid2.RectangleBorder.NoBorder;
            visualModel.FocusBackColor = System.Drawing.Color.DarkGray;
            visualModel.FocusForeColor = System.Drawing.Color.White;
            visualModel.SelectionBackColor = System.Drawing.Color.DarkGray;
            visualModel.SelectionForeColor = System.Drawing.Color.White;
        }
        #endregion
        #region VisualModelEditor
        /// <summary>
        /// Reading this builds ImageList first if needed, because it takes image index 0.
        /// </summary>
        protected SourceGrid2.VisualModels.Common VisualModelNodeCollapsed
        {
            get
            {
                if (visualModelNodeCollapsed == null)
                {
                    visualModelNodeCollapsed = new SourceGrid2.VisualModels.Common(false);
                    InitVisualModel(visualModelNodeCollapsed);
                    visualModelNodeCollapsed.Image = ImageList.Images[0];
                }
                return visualModelNodeCollapsed;
            }
        }
        protected SourceGrid2.VisualModels.Common VisualModelNodeExpanded
        {
            get
            {
                if (visualModelNodeExpanded == null)
                {
                    visualModelNodeExpanded = new SourceGrid2.VisualModels.Common(false);
                    InitVisualModel(visualModelNodeExpanded);
                    visualModelNodeExpanded.Image = ImageList.Images[1];
                }
                return visualModelNodeExpanded;
            }
        }
        /// <summary>
        /// Starts from the shared colours and then sets a white-on-black focus, so a focused editor
        /// cell does not use the dark-gray focus the other models get.
        /// </summary>
        protected virtual SourceGrid2.VisualModels.Common VisualModelEditor
        {
            get
            {
                if (visualModelEditor == null)
                {
                    visualModelEditor = new SourceGrid2.VisualModels.Common(false);
                    InitVisualModel(visualModelEditor);
                    // Focus-Farben
                    visualModelEditor.FocusBackColor = System.Drawing.Color.White;
                    visualModelEditor.FocusForeColor = System.Drawing.Color.Black;
                }
                return visualModelEditor;
            }
        }
        #endregion
        #region VisualModelNeutral
        protected SourceGrid2.VisualModels.Common VisualModelNeutral
        {
            get
            {
                if (visualModelNeutral == null)
                {
                    visualModelNeutral = new SourceGrid2.VisualModels.Common(false);
                    InitVisualModel(visualModelNeutral);
                }
                return visualModelNeutral;
            }
        }
        #endregion
        #endregion    
        #region SetVisualDefaults
        /// <summary>
        /// Adds the Unselectable behavior so clicking the cell does not select it.
        /// </summary>
        protected void SetVisualDefaults(SourceGrid2.Cells.Real.Cell cell)
        {
            cell.Behaviors.Add(SourceGrid2.BehaviorModels.Unselectable.Default);
        }
        #endregion

        #region TagCol
        protected int TagCol
        {
            get { return 0; }
        }
        #endregion

        #region GetLevel
        /// <summary>
        /// Casting the Tag throws if the tag column holds something other than an Item.
        /// </summary>
        protected int GetLevel(int row)
        {
            return ((Item)this[row, TagCol].Tag).Level;
        } // GetLevel
        #endregion
        #region GetNode
        public Node GetNode(int row)
        {
            return (Node)this[row, TagCol].Tag;
        } // GetNode
        #endregion
        #region GetItem
        public Item GetItem(int row)
        {
            return (Item)this[row, TagCol].Tag;
        } // GetItem
        #endregion

        #region ImageList
        public System.Windows.Forms.ImageList ImageList
        {
			get 
			{

				if (imageList == null)
				{

					imageList = new System.Windows.Forms.ImageList();
					Assembly assembly = Assembly.GetExecutingAssembly();
                    // Each bitmap is added with Magenta as its transparent colour. The order of
                    // these calls fixes the image indexes, and the resource names must match the
                    // embedded resources exactly.
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.Collapsed.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.Expanded.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.Device.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.Channel.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ObjectSendReceive.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ObjectReceive.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ObjectSend.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ObjectNeutral.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ActionWithoutGroupSpeaker.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.ActionWithGroupSpeaker.bmp")), Color.Magenta);
                    imageList.Images.Add(Image.FromStream(assembly.GetManifestResourceStream("RCPControls.bmp.InterneGruppenaddresse.bmp")), Color.Magenta);
                }
                return imageList;
            }
        }
       
        #endregion

        #region CollapseNode
        /// <summary>
        /// The cell's column serves as the node's level. Example: a node at row 3, column 1,
        /// followed by rows of level 2, 3 and then 1, removes rows 4 and 5 and stops at row 6.
        /// </summary>
        internal virtual void CollapseNode(SourceGrid2.Cells.Real.Cell cell, bool byUser)
        {
            Node node = (Node)this[cell.Row, TagCol].Tag;
            // Neutral nodes have no children to hide, so their state and rows are left as they
            // are.
            if (node.State == NodeState.Neutral)
                return;
            
            SourceGrid2.Grid grid = (SourceGrid2.Grid)cell.Grid;
            
            // Zeilen löschen
            int start = cell.Row;
            int level = cell.Column;
            int r = start + 1;
            int cnt = 0;
            // Counts the consecutive deeper rows. If every remaining row is deeper, the count runs
            // to the end of the grid.
            for (int i = r; i < grid.RowsCount; i++)
            {
                if (GetLevel(i) <= level)
                {
                    break;
                }
                else
                {
                    cnt++;
                }
            }
            if (cnt > 0)
            {
                grid.Rows.RemoveRange(r, cnt);
            }
            
            // The state is always set. The remembered state and the image change only happen for
            // user actions, so other callers must set the cell's visual model themselves.
            node.State = NodeState.Collapsed;
            if (byUser)
            {
                Nodes[node.ItemID] = NodeState.Collapsed; // remember by user
                cell.VisualModel = VisualModelNodeCollapsed;
            }
        } // CollapseNode
        #endregion
        #region Double_Click
        /// <summary>
        /// Starte die Standardaktion 
        /// </summary>
        protected void StartDefaultAction(ContextMenu menu)
        {
            // Only the first menu item flagged DefaultItem is clicked; if no item is flagged,
            // nothing happens.
            foreach (MenuItem mi in menu.MenuItems)
            {
                if (mi.DefaultItem)
                {
                    mi.PerformClick();
                    break;
                }
            }
        } // StartDefaultAction
        #endregion
        #region Properties
        public bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }


        public int MaxLevel
        {
            get { return maxLevel; }
            set { maxLevel = value; }
        }
        #endregion
        #region ResizeColumn
        public virtual void ResizeColumn(Splitter splitter)
        {
            // Column 0 is never resized here, because the loop below stops at column 1.
            if ((ColumnsCount == 0) ||
                (this is GridMatrix))
                return;

            int sp = splitter.SplitPosition;
            // Walks from the column just left of the editor toward column 1 and acts on the first
            // column that still reaches past the splitter.
            for (int i = EditorColumn - 1; i > 0; i--)
            {
                if ((this.Columns[i].Right > sp) &&
                    (this.Columns[i].Width > 0))
                {
                    // A column that lies wholly right of the splitter is hidden by setting its
                    // width to 0, and the walk moves left to the next column.
                    if (this.Columns[i].Left >= sp)
                    {
                        Columns[i].Width = 0;
                        continue;
                    }
                    else
                    {
                        // A column the splitter cuts through is trimmed to end at the splitter,
                        // and the walk stops.
                        this.Columns[i].Width = sp - this.Columns[i].Left;
                    }
                    break;
                } // if
                
                // Reached when column i does not extend past the splitter, for example when the
                // splitter moves right. The space from column MaxLevel's left edge to the splitter
                // is then shared among columns MaxLevel up to the one before the editor. Example:
                // sp 143, Columns[2].Left 40, MaxLevel 2, EditorColumn 5 gives required 103, delta
                // 3, val 34.
                int delta = (EditorColumn - MaxLevel);
                int required = sp - this.Columns[MaxLevel].Left;
                int val = required / delta;
                for (int j = MaxLevel; j < EditorColumn; j++)
                {
                    if (j == MaxLevel)
                        this.Columns[j].Width = val + (required - val * delta);
                    else
                        this.Columns[j].Width = val;
                }
                break;
            }
            // Runs after every resize so the editor column refills whatever width is left.
            CalculateEditorColumnWidth();
        } // ResizeColumn

        
        protected int MinNodeWidth
        {
            get { return 10; }
        }
        #endregion
        #region CalculateEditorColumnWidth
        public void CalculateEditorColumnWidth()
        {
            int editorColumn = EditorColumn;
            // The second test holds whenever the first does, so only an empty grid skips the
            // sizing.
            if ((ColumnsCount > 0) && (ColumnsCount > editorColumn))
            {
                // The usable right edge is the client's right edge, minus the vertical scrollbar
                // width when there is a scrollbar.
                int sbWidth = ClientRectangle.Right;
                if (this.VScrollBar != null)
                    sbWidth = sbWidth - this.VScrollBar.Width;
                
                // Example: right edge 300, scrollbar 17 and editor left 200 give 83, so the editor
                // column gets 83; with editor left 280 the value is 3, so minWidth 10 is used
                // instead.
                int val = sbWidth - Columns[editorColumn].Left;
                if ((val >= minWidth) && (val <= maxWidth))
                {
                    this.Columns[editorColumn].Width = val;
                }
                else if (val > maxWidth)
                {
                    this.Columns[editorColumn].Width = val;
                }
                else if (val < minWidth)
                {
                    this.Columns[editorColumn].Width = minWidth;
                }
            }
        } // CalculateEditorColumnWidth
        #endregion
    }
}
