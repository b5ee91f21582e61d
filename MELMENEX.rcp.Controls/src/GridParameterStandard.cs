/*
 * Shows a parameter list as a tree grid in which parameters with visible children, and groups,
 * become expandable node rows and the other parameters become item rows whose value cell and
 * editor depend on the parameter type. The public InsertParameters is the entry point: it saves
 * the scroll position, clears the grid to six empty columns, inserts rows recursively through
 * InsertParameter, InsertNode and InsertItem, then restores the scroll position. ExpandNode
 * records each expanded node in Nodes by item ID, and InsertNode reads that record back, so nodes
 * that were open are opened again when the grid is rebuilt. The change handlers keep the last list
 * in Parameters and rebuild from it, and the validation handlers check float, time and timer
 * input, show a message and cancel the edit when the input is rejected. String cells also keep the
 * project font's character set in step with their text.
 */
using System;
using System.ComponentModel;

using System.Diagnostics;

using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SourceGrid2;

using SourceGrid2.BehaviorModels;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells.Virtual;
using SourceGrid2.DataModels;

using SourceGrid2.VisualModels;

using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.RCPData;

using MELMENEX.pp.Utilities;
using MELMENEX.pp.Persistence;
using System.Reflection;

namespace MELMENEX.rcp.Controls {
  /// <summary>
  /// A GridMatrix subclass takes other paths at several points: horizontal scroll restore, no
  /// splitter line, no focus clearing on click and no numeric Validated handler.
  /// </summary>
  public class GridParameterStandard : GridTree {

    #region constructor
    /// <summary>
    /// Any click on the grid runs GridParameterStandard_Click, which clears the focus cell for tree
    /// grids.
    /// </summary>
    public GridParameterStandard() {
      InitializeComponent();
      this.Click += new EventHandler(GridParameterStandard_Click);
    }
    #endregion

    #region properties

    private IDevice device;
    public IDevice Device { 
      get {
        return device;
      }
      set {
        device = value;
      }
    }
		private int pendingColumn;
    #endregion
    #region private functions
    #region initialization
		// Windows-Formulardesigner muß aufgerufen werden.
		private void InitializeComponent()
		{
    }
    /// <summary>
    /// Set by ParametersChangedHandler when no rebuild is running, and cleared just before
    /// ParametersChangedFinishedHandler rebuilds.
    /// </summary>
    private bool parametersChanged;
    private bool ParametersChanged {
      get {
        return parametersChanged;
      }
      set {
        this.parametersChanged = value;
      }
    }
    /// <summary>
    /// Changes reported while block is true come from the rebuild itself, so they are not counted
    /// as pending. The handler always returns false.
    /// </summary>
    public bool ParametersChangedHandler(object sender,IDescription description) {
      if (!block) {
        ParametersChanged = true;
      }
      return false;
    }
    /// <summary>
    /// If BlockParameterChangedEvent is set, the handler returns before touching the flag, so a
    /// pending change stays marked. Otherwise the grid is rebuilt from the stored list. The finally
    /// clause resets block even when the rebuild throws, so later change notices are counted again.
    /// </summary>
    public void ParametersChangedFinishedHandler(object sender,IDescription description) {
      if (BlockParameterChangedEvent) return;

      ParametersChanged = false;
      try {
        block = true;
        InsertParameters(Parameters);
      } finally {
        block = false;
      }
  	}

    /// <summary>
    /// True only while ParametersChangedFinishedHandler is running InsertParameters.
    /// </summary>
    private bool block;
    /// <summary>
    /// The last list passed to the public InsertParameters, which the finished handler reuses. When
    /// it is null, the rebuild returns at once.
    /// </summary>
    IParametersList parameters;
    private IParametersList Parameters {
      get {
        return parameters;
      }
      set {
        parameters = value;
      }
    }
    /// <summary>
    /// Taken from the list's ParentOfList on every rebuild.
    /// </summary>
    private IData parentOfActualList;
    public IData ParentOfActualList {
      get {
        return parentOfActualList;
      }
      set {
        parentOfActualList = value;
      }
    }
    /// <summary>
    /// Counts node rows since the current rebuild began. The node that makes the count 1 is always
    /// expanded.
    /// </summary>
    private int nodeCount;
    /// <summary>
    /// Returns without changes while the control is hidden or the list is null, so the old rows and
    /// the stored Parameters stay as they were. In every other case the grid is cleared and
    /// rebuilt.
    /// </summary>
    public void InsertParameters(IParametersList parameters) {
      if (!Visible || parameters == null) return;

      int verticalValue = 0;
      int actualRowEditMode = -1;
      int actualColEditMode = -1;
			// A GridMatrix keeps its horizontal scroll value in verticalValue. It also keeps the
			// position of a cell that is being edited, so editing can resume after the rebuild.
			if ( this is GridMatrix ) {
				if ( parameters == null) return;
				if (RowsCount > 0 && HScrollBar != null) {
					if (FocusCell != null && FocusCell.IsEditing()) {
						actualRowEditMode = FocusCell.Row;
						actualColEditMode = FocusCell.Column;
					} 
					verticalValue = HScrollBar.Value;
				}
			} else {
				if ( VScrollBar != null ) {
					verticalValue = VScrollBar.Value;
				}
			}

      // The list must be a ParametersList at run time. Any other IParametersList makes this cast
      // throw InvalidCastException before the grid is changed.
      ParentOfActualList = ((ParametersList) parameters).ParentOfList;
      this.Parameters = parameters;
      // Redim(0,0) discards every row and column, and Redim(0,ColumnCount) then restores six empty
      // columns with no rows. MaxLevel is reset in between so the new rows can raise it again.
      Redim(0,0);
      MaxLevel = 0;

      Redim(0,ColumnCount);

      // Starts at -1 because each insert increments the row before Rows.Insert, so the first row
      // is 0.
      int row = -1;
      nodeCount = 0;
      InsertParameters(parameters,ref row,0);

			// Tree grids fit the column to the header splitter now and once more after 200 ms.
			// timer_Tick stops and disposes the one-shot timer on its first tick.
			if ( !(this is GridMatrix) && ColumnCount > 0 ) {
				ResizeColumn(HeaderColumnSplitter);
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() ;
				timer.Interval = 200 ;
				timer.Tick +=new EventHandler(timer_Tick) ;
				timer.Start();
			}
				
      // The vertical value is clamped because the rebuilt grid can be shorter. For example, a
      // saved value of 500 with a new Maximum of 320 restores 320.
      if (this is GridMatrix && HScrollBar != null) {
        HScrollBar.Value = verticalValue;
      } else {
        if (VScrollBar != null) {
          VScrollBar.Value = Math.Min(VScrollBar.Maximum, verticalValue);
        }
      }
      // Only a GridMatrix that was editing sets these values. The same row and column are focused
      // again, so the rebuilt grid must still have that cell.
      if (actualRowEditMode > -1) {
        SetFocusCell(this[actualRowEditMode, actualColEditMode]);
      }
    }
    /// <summary>
    /// Each parameter is placed under the rows of the one before it, because row is passed on by
    /// reference.
    /// </summary>
    void InsertParameters(IParametersList parameters,ref int row,int col) {
      foreach (IParameter parameter in parameters) {
        InsertParameter(parameter,ref row,col);
      }
    }
    /// <summary>
    /// Virtual so that subclasses can change how node rows are built. Here it simply delegates to
    /// InsertNode.
    /// </summary>
    protected virtual void InsertDefault(ref int row,int col,IParameter parameter) {
      InsertNode(ref row,col,parameter,parameter.Text, parameter.Init, null);
    }
    /// <summary>
    /// Hidden parameters add no row. A GROUP, or any parameter with a visible child, becomes a node
    /// unless it is a MATRIX. A MATRIX goes to InsertMatrix, which takes row by value, so the
    /// shared counter does not move. Everything else becomes an item row. For example, a LIST with
    /// two visible children becomes a node, and a GROUP with no children is still a node.
    /// </summary>
    public void InsertParameter(IParameter parameter,ref int row,int col) {

      if (!parameter.Visible) return; 

      // Redraw is turned off for node and matrix inserts only. The finally clause restores the
      // earlier value, including after the early return.
      bool redraw = Redraw;
      try {
        if (HasVisibleChildren(parameter) || parameter.Type == ParamType.GROUP) {
          if (parameter.Type != ParamType.MATRIX) {
            Redraw = false;
            InsertDefault(ref row,col,parameter);
            return;
          }
        }
        if (parameter.Type == ParamType.MATRIX) {
          Redraw = false;
          InsertMatrix(row,parameter);
        } else {
          InsertItem(ref row,col,parameter,parameter.Text, parameter.Init, null);
        }
      } finally {
        Redraw = redraw;
      }
    }

    /// <summary>
    /// While true, collapse requests are ignored, whether they come from a user click or from code.
    /// </summary>
    bool forbidCollapse;
    private bool ForbidCollapse {
      get {
        return forbidCollapse;
      }
      set {
        forbidCollapse = value;
      }
    }

    /// <summary>
    /// Node_Click reaches this override, so ForbidCollapse also blocks collapses made by the user.
    /// </summary>
    internal override void CollapseNode(Cell cell,bool byUser) {
      if (!ForbidCollapse) {
        base.CollapseNode(cell,byUser);
      }
    }

    /// <summary>
    /// The setter only ever raises the value: setting 3 and then 2 leaves 3.
    /// </summary>
    int maxColUsed;
    private int MaxColUsed {
      get {
        return maxColUsed;
      }
      set {
        if (maxColUsed < value) maxColUsed = value;
      }
    }
    /// <summary>
    /// Matrix parameters get no rows here unless a subclass overrides this method.
    /// </summary>
    protected virtual void InsertMatrix(int row,IParameter matrixParameter) {

    }
    /// <summary>
    /// Returns false for an empty child list or when every child is hidden.
    /// </summary>
    private bool HasVisibleChildren(IParameter parameter) {
      if (parameter.Parameters.Count == 0) return false;
      foreach (IParameter childParameter in parameter.Parameters) {
        if (childParameter.Visible) return true;
      }
      return false;
    }

    /// <summary>
    /// Selects only the clicked cell, then toggles the node in that row. A collapsed node inserts
    /// its children directly below the clicked row, and an expanded node goes through CollapseNode
    /// with byUser true. Any other state throws.
    /// </summary>
    private void Node_Click(object sender,PositionEventArgs e) {
      Cell cell;
      cell = (Cell) e.Cell;
      Selection.Clear();
      this[cell.Row,cell.Column].Select=true;
      Node node = GetNode(cell.Row);
      switch (node.State) {
        case NodeState.Collapsed: {
                int row = cell.Row;
                ExpandNode(ref row,cell);
                break;
              }
        case NodeState.Expanded: {
            // Die Eltern-Node soll collapsed werden.
            //
            CollapseNode(cell,true);
            break ;
          }
        default:
          throw new InvalidOperationException("Unbekannter NodeState.");
      }
    }

    /// <summary>
    /// The node's Tag must be an IParameter. Its children are inserted one column to the right of
    /// the clicked cell. Because row is passed by reference, on return it points at the last
    /// inserted descendant, so callers go on inserting below the whole subtree. Writing Nodes keeps
    /// the node open across rebuilds.
    /// </summary>
    private void ExpandNode(ref int row,Cell cell) {
      Node node = GetNode(cell.Row);
      int level = cell.Column;

      // Jetzt werden alle untergeordneten Parameter eingetragen.
      //
      IParameter parameter = (IParameter) node.Tag;
      InsertParameters(parameter.Parameters,ref row,++level);
      cell.VisualModel = VisualModelNodeExpanded;
      node.State = NodeState.Expanded;
      Nodes[node.ItemID] = NodeState.Expanded;
    }
    /// <summary>
    /// Fixed at six columns for the Redim in InsertParameters.
    /// </summary>
    int ColumnCount {
      get {
        return 6;
      }
    }
    #endregion

    /// <summary>
    /// For a node in column 0, the label at column 1 spans ColSpan - 1 columns and ends just before
    /// EditorColumn. An item in column 0 spans ColSpan columns and ends at the same place.
    /// </summary>
    private int ColSpan {
      get {
        return EditorColumn;
      }
    }

    /// <summary>
    /// Hilfsroutine zur GUID-Ermittlung eines Objektes aus der Parameterliste.
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    private Guid GetItemID(object o) {
      // The parameter's ItemID is the key under which Nodes keeps the expanded state.
      return ((IParameter) o).ItemID;
    }
    /// <summary>
    /// Routine zur Einfügung einer Node
    /// </summary>
    /// <param name="row">Reihenindex beginnend bei 0,letzte Reihe.</param>
    /// <param name="col">Spalte,in der die Node eingetragen werden muß.</param>
    /// <param name="o">Parameter</param>
    /// <param name="name">Anzuzeigender Text</param>
    /// <param name="imageObject"></param>
    private void InsertNode(ref int row,int col,Object o,string name,long init,Image imageObject) {
      // The pre-increment inserts the new row below the previous one and leaves row pointing at it
      // for the caller. The tag column holds a Node that starts out Collapsed. The expander is at
      // col, the label is at col+1, and non-group parameters get a value cell in EditorColumn.
      Rows.Insert(++row);

      // Keeps the deepest used column plus one. For example, a node in column 2 raises MaxLevel to
      // at least 3.
      MaxLevel = Math.Max(MaxLevel, col + 1);

      Node node = new Node(o,GetItemID(o),NodeState.Collapsed,col);
      // Für die Level-Strukturierung ist die erste Spalte zuständig.
      //
      this[row,TagCol] = new Cell();
      this[row,TagCol].Tag = node;

      SetVisualDefaults((Cell) this[row,TagCol]);

      // When the node sits in the tag column, the tag cell is also the expander. Otherwise the tag
      // cell is neutral and a separate expander cell is created at col.
      if (TagCol == col) {
        ((CellVirtual) this[row,TagCol]).VisualModel = VisualModelNodeCollapsed;
      } else {
        ((CellVirtual) this[row,TagCol]).VisualModel = VisualModelNeutral;

        this[row,col] = new Cell();
        SetVisualDefaults((Cell) this[row,col]);
        ((CellVirtual) this[row,col]).VisualModel = VisualModelNodeCollapsed;
      }

      // A click on the expander runs Node_Click, which toggles the node.
      CustomEvents cellEvents = new CustomEvents();
      cellEvents.Click += new PositionEventHandler(Node_Click);
      ((CellVirtual) this[row,col]).Behaviors.Add(cellEvents);

      // Every inserted node sets the width of its expander column again.
      Columns[col].Width = 2 * MinNodeWidth;
      this[row,col + 1] = new Cell();
      Common cellVisualModelLine = new Common();
      cellVisualModelLine.Border = RectangleBorder.NoBorder;
      cellVisualModelLine.BackColor = BackColor;

      ((CellVirtual) this[row,col + 1]).VisualModel = cellVisualModelLine;
      this[row,col + 1].ColumnSpan = ColSpan - 1;
      // A node with an image gets a new Common model with only the image set, in place of the
      // borderless model that uses the grid's background.
      if (imageObject != null) {
        Common cellVisualModel = new Common();
        cellVisualModel.Image = imageObject;
        ((CellVirtual) this[row,col + 1]).VisualModel = cellVisualModel;
      }      
      this[row,col + 1].Value = name;

      // Das ist die erste Spalte der Node,
      // die soll nicht anwählbar sein.
      //
			((CellVirtual) this[row,col + 1]).Behaviors.Add(Unselectable.Default);
      // A click on the label selects it and clears the focus cell, the same as for item text.
      CustomEvents middleCellEvents = new CustomEvents();
      middleCellEvents.Click += new PositionEventHandler(Item_Click);
      ((CellVirtual) this[row,col + 1]).Behaviors.Add(middleCellEvents);

      IParameter parameter = (IParameter) o;
      // Groups have no value to edit, so their value column stays empty. Other nodes, which are
      // parameters with visible children, show an editor.
      if (parameter.Type != ParamType.GROUP) {
        this[row,EditorColumn] = SetEditor(parameter);
      }

      // Any text containing a line break sets the row height to MinHeight (30), whatever the
      // number of lines.
      if (name.IndexOf("\n") > -1) {
        Rows[row].Height = MinHeight;
      }
      // A node is expanded at once if Nodes records it as Expanded, or if it is the first node of
      // this rebuild. ExpandNode inserts the children below and moves row past them, so the whole
      // open subtree is rebuilt in order.
      Guid guid = GetItemID(o);
      nodeCount ++;
      if (Nodes[guid] == NodeState.Expanded || nodeCount == 1) {
        ((CellVirtual) this[row,col]).VisualModel = VisualModelNodeExpanded;
        ExpandNode(ref row,(Cell) this[row,col]);
      } else {
        ((CellVirtual) this[row,col]).VisualModel = VisualModelNodeCollapsed;
      }
      return;
    }
    /// <summary>
    /// Routine zur Einfügung einer Item.
    /// </summary>
    /// <param name="row">Reihenindex beginnend bei 0,letzte Reihe.</param>
    /// <param name="col">Spalte,in der die Node eingetragen werden muß.</param>
    /// <param name="o">Parameter</param>
    /// <param name="name">Anzuzeigender Text</param>
    /// <param name="image"></param>
    private void InsertItem(ref int row,int col,Object o,string name,long init, Image image) {
      // Builds a leaf row: the tag column holds an Item, the text sits at col spanning ColSpan
      // columns, and the value cell in EditorColumn comes from SetEditor.
      Rows.Insert(++row);

      Item item = new Item(o,col);

      this[row,TagCol] = new Cell();
      this[row,TagCol].Tag = item;
      SetVisualDefaults((Cell) this[row,TagCol]);
      
      if (TagCol == col) {
        ((CellVirtual) this[row,TagCol]).VisualModel = VisualModelItem;
      } else {
        ((CellVirtual) this[row,TagCol]).VisualModel = VisualModelNeutral;
        // The neutral tag cell fills the indent. For example, an item at column 3 gets a tag cell
        // spanning 3 columns, while at column 1 the span stays 1.
        if (col > 1) {
          this[row,TagCol].ColumnSpan = col;
        }
        this[row,col] = new Cell();
        this[row,col].VisualModel = VisualModelItem;
      }
      this[row,col].Value = name;
      this[row,col].ColumnSpan = ColSpan;

			((CellVirtual) this[row,col]).Behaviors.Add(Unselectable.Default);
      // A click on the text clears the focus cell, so a click on the name never starts the editor.
      CustomEvents cellEvents = new CustomEvents();
      cellEvents.Click += new PositionEventHandler(Item_Click);
      ((CellVirtual) this[row,col]).Behaviors.Add(cellEvents);

      if (image != null) {
        ((Common) this[row,col].VisualModel).Image = image;
      }
      IParameter parameter = (IParameter) o;
      this[row,EditorColumn] = SetEditor(parameter);

      // Dirty Work
      //
      switch (parameter.Type) {
        // Bitmap rows take the height of their bitmap cell.
        case ParamType.BITMAP:
        case ParamType.USER_BITMAP:
          Rows[row].Height = ((ParameterBitmapCell) this[row,EditorColumn]).Height;
          break;
      }
      // Man kann von dem Zellobjekt auf das TagObjekt zugreifen und damit validieren.
			this[row,EditorColumn].Tag = o;

      // Multi-line text sets the row height to MinHeight, as it does for nodes.
      if (name.IndexOf("\n") > -1) {
        Rows[row].Height = MinHeight;
      }
      return;
    }

    /// <summary>
    /// Selects only the clicked cell and clears the focus cell.
    /// </summary>
    private void Item_Click(object sender,PositionEventArgs e) {
      Cell cell;
      cell = (Cell) e.Cell;
      Selection.Clear();
      this[cell.Row,cell.Column].Select=true;
      SetFocusCell(null);
    }

    /// <summary>
    /// Created on first use and then shared by every item row of this grid that uses it.
    /// </summary>
    private SourceGrid2.VisualModels.Common visualModelItem;
    private Common VisualModelItem {
      get {
        if (visualModelItem == null ) {
          visualModelItem = new Common(false);
          InitVisualModel(visualModelItem);
        }
        return visualModelItem;
      }
    }

    /// <summary>
    /// Works from FocusCell, not from the event's cell, and finds the parameter through the Item in
    /// that row. A value that Convert.ToInt64 rejects, such as one above Int64.MaxValue, is only
    /// written to Trace, and the parameter keeps its old value.
    /// </summary>
    private void CellValueValidated(object sender, CellEventArgs e) {
      CellVirtual cell = (CellVirtual) FocusCell;
      IParameter parameter = (IParameter) GetItem(cell.Row).Tag;
      try {
        parameter.Value = Convert.ToInt64(cell.Value);
      } catch (Exception exception) {
        Trace.WriteLine(exception.Message);
      }
    }

    /// <summary>
    /// Several types share one cell class: the enum, numeric, string and timer types. Unlisted
    /// types get a plain ParameterCell. BITMAP requires the variable to be a Variable_Bitmap,
    /// because it takes its image list from there.
    /// </summary>
    private Cell CreateCell(IParameter parameter) {
        Cell cell = null;
        switch (parameter.Type) {
        case ParamType.BITMAP:
          Variable_Bitmap variableBitmap = (Variable_Bitmap) parameter.Variable;
          cell = new ParameterBitmapCell(variableBitmap.ImageList);
          break;
        case ParamType.USER_BITMAP:
          cell = new ParameterUserBitmapCell();
          break;
        case ParamType.FLOAT:
          cell = new ParameterFloatCell(parameter.FloatValue,typeof(float));
          break;
        case ParamType.TIME:
          cell = new ParameterTimeCell();
          break;
        case ParamType.BITARRAY:
        case ParamType.LIST:
        case ParamType.OPTION:
          cell = new ParameterEnumCell();
          break;
        case ParamType.INT:
          cell = new ParameterNumericCell();
          break;
        case ParamType.LONG:
          cell = new ParameterNumericCell();
          break;
        case ParamType.STRING:
        case ParamType.TEXT200:
        case ParamType.TEXT020:
        case ParamType.TEXT010:
        case ParamType.CHANNEL:
        case ParamType.MatrixScene:
          cell = new ParameterStringCell();
          ((ParameterStringCell) cell).GridFunctionView = FunctionView.GridFunctionView;
          break;
        case ParamType.TIMER4:
        case ParamType.TIMER5:
        case ParamType.TIMER9:
          cell = new ParameterTimerCell();
          break;
        case ParamType.NODE:
          cell = new Cell();
          break;
        default:
          cell = new ParameterCell();
          break;
      }

      return cell;
    }

    /// <summary>
    /// Builds the value cell of a parameter: the cell from CreateCell with the parameter in Tag,
    /// its value as that cell type shows it, the matching editor and its validators.
    /// </summary>
    protected internal Cell SetEditor(IParameter parameter) {
      // CreateCell must run first, because every case below casts the cell to the class chosen
      // there. The shared editor visual model set here is replaced by a clone for the bitmap
      // types.
      Cell cell = CreateCell(parameter);
      cell.Tag = parameter;
      cell.VisualModel = VisualModelEditor;
      switch (parameter.Type) {
        // The selection handler writes the chosen list index back into the cell's InternalIndex.
        // The parameter value is truncated to int for ExternalIndex.
        case ParamType.BITMAP: {
            EditorParameterBitmap editor = new EditorParameterBitmap();
            editor.ImageList = ((ParameterBitmapCell) cell).ImageList;
            cell.DataModel = editor;
            // Each bitmap cell shows its own image, so it gets its own copy of the visual model.
            cell.VisualModel = (Common) VisualModelEditor.Clone(false);
            ((ParameterBitmapCell) cell).ExternalIndex = (int) parameter.Value;
            ((BitmapComboBox) editor.GetEditorComboBox(this)).SelectedIndexChanged += new EventHandler(GridParameterStandard_SelectedImageChanged);
            break;
          }
        case ParamType.USER_BITMAP: {
            EditorParameterUserBitmap editor = new EditorParameterUserBitmap();
            cell.DataModel = editor;
            // The index is clamped at both ends: Math.Min applies the maximum first, then Math.Max
            // applies the minimum. For a range of 0 to 99, a value of 150 gives 99 and a value of
            // -5 gives 0.
            cell.VisualModel = (Common) VisualModelEditor.Clone(false);
            // A value outside the symbol range shows the symbol at the range minimum.
            ((Common) cell.VisualModel).Image = RCPData.InnerProject.RCPUserBitmaps[(int) Math.Max(RCPInit.SymbolValueRangeMin, Math.Min(RCPInit.SymbolValueRangeMax, parameter.Value))].PreviewImage;
            ((BitmapComboBox) editor.GetEditorComboBox(this)).SelectedIndexChanged += new EventHandler(GridParameterStandard_SelectedUserBitmapChanged);
            break;
          }
        // A rejected value shows the range message and cancels the edit. An edit exception shows
        // the same message.
        case ParamType.FLOAT:
          // The cell brings its own float text box editor.
          ((EditorTextBox) cell.DataModel).Validating += new ValidatingCellEventHandler(floatCell_ValidatingValue);
          ((EditorTextBox) cell.DataModel).EditException += new EditExceptionEventHandler(floatCell_EditException);
          break;
        // Text is checked by timeCell_ValidatingValue, which cancels the edit for an invalid time.
        case ParamType.TIME:
          cell.DataModel = new EditorTextBox(typeof(string));
          ((ParameterTimeCell) cell).SetInternalValue(parameter.Value);
          ((EditorTextBox) cell.DataModel).Validating += new ValidatingCellEventHandler(timeCell_ValidatingValue);
          ((EditorTextBox) cell.DataModel).Validated += new CellEventHandler(timeCell_ValidatedValue);
          break;
        case ParamType.BITARRAY:
        case ParamType.LIST:
        // Options are added in their list order. The option whose key equals the parameter value
        // sets both the cell value and the index, and with duplicate keys the last match wins. For
        // example, keys 0, 1, 2 with texts "Off", none and "On", and a value of 1, give the values
        // {"Off","1","On"}, Index 1 and Value "1". If no key matches, the value and index stay as
        // the new cell had them.
        case ParamType.OPTION: {
            IOptionStruct options = ((IVariable_Enum) parameter.Variable).Option;
            object[] values = new object[options.Count];
            for (int i = 0; i < options.Count; i++) {
              ((ParameterEnumCell) cell).Add(options[i]);
              // An option without a text shows its key, as ParameterEnumCell.Add looks it up.
              values[i] = options[i].Value != null ? options[i].Value : options[i].Key.ToString();
              if (options[i].Key == parameter.Value) {
                cell.Value = values[i];
                ((ParameterEnumCell) cell).Index = i;
              }
            }
            ((ParameterEnumCell) cell).StandardValues = values;
            EditorParameterEnum editor = new EditorParameterEnum(typeof(string), values, true);
            cell.DataModel = editor;
            // All enum editors share one combo box, so the handler is only added once.
            ComboBoxEnum comboBox = (ComboBoxEnum) editor.GetEditorComboBox(ScrollablePanel);
            // Removing an equal delegate first (same method, same grid) drops any earlier
            // subscription, so rebuilding many enum cells never stacks the handler.
            comboBox.SelectedIndexChanged -= new EventHandler(GridParameterStandard_SelectedOptionChanged);
            comboBox.SelectedIndexChanged += new EventHandler(GridParameterStandard_SelectedOptionChanged);
            break;
          }
        case ParamType.INT:
        case ParamType.LONG:
          // Bounds come from a signed variable when there is one. Any other variable is cast to
          // IVariable_UnSigned, so a variable of neither kind throws InvalidCastException.
          if (parameter.Variable is IVariable_Signed) {
            cell.DataModel = new EditorParameterNumeric(typeof(long), ((IVariable_Signed) parameter.Variable).Max, ((IVariable_Signed) parameter.Variable).Min, 1);
          } else {
            cell.DataModel = new EditorParameterNumeric(typeof(long), ((IVariable_UnSigned) parameter.Variable).Max, ((IVariable_UnSigned) parameter.Variable).Min, 1);
          }
          cell.Value = parameter.Value;
          // CellValueValidated finds the parameter through the row's Item, which a GridMatrix
          // does not have.
          if (!(this is GridMatrix)) {
            ((EditorParameterNumeric) cell.DataModel).Validated += new CellEventHandler(CellValueValidated);
          }
          break;
        case ParamType.STRING:
        case ParamType.TEXT200:
        case ParamType.TEXT020:
        case ParamType.TEXT010:
        case ParamType.CHANNEL:
        case ParamType.MatrixScene: {
            // Every change to the value runs stringValue_Changed, which keeps the project font in
            // step.
            cell.Value = parameter.StringValue;
            cell.DataModel = new EditorTextBox(typeof(string));
            CustomEvents cellEvents = new CustomEvents();
            cellEvents.ValueChanged += new PositionEventHandler(stringValue_Changed);
            cell.Behaviors.Add(cellEvents);
            break;
          }
        case ParamType.TIMER4:
        case ParamType.TIMER5:
        case ParamType.TIMER9:
          // Input is checked by timerCell_Validating, which maps the cell's result codes to
          // messages.
          cell.DataModel = new EditorTextBox(typeof(string));
          ((ParameterTimerCell) cell).SetInternalValue(parameter.Value);
          ((EditorTextBox) cell.DataModel).Validating += new ValidatingCellEventHandler(timerCell_Validating);
          break;
        case ParamType.NODE:
        case ParamType.Text:
          // Nothing to show or edit, like the Text rows of a matrix.
          break;
        // Unlisted types are edited as long values in a text box.
        default:
          cell.Value = parameter.Value;
          cell.DataModel = new EditorTextBox(typeof(long));
          break;
      }
      // Editing starts on focus, any key, a single click or F2, for every parameter type.
      cell.EditableMode = EditableMode.Focus | EditableMode.AnyKey | EditableMode.SingleClick | EditableMode.F2Key;
      return cell;
    }

    protected int PendingColumn {
      get {
        return pendingColumn;
      }
      set {
        pendingColumn = value;
      }
    }

    /// <summary>
    /// The row height used for any text that contains a line break.
    /// </summary>
    int MinHeight {
      get {
        return 30;
      }
    }
    /// <summary>
    /// A null selection is ignored. Otherwise the selected index goes into the cell being edited.
    /// </summary>
    private void GridParameterStandard_SelectedImageChanged(object sender, EventArgs e) {
      BitmapComboBox comboBox = (BitmapComboBox) sender;
      EditorParameterBitmap editor = (EditorParameterBitmap) comboBox.Editor;
      if (comboBox.ListBox.SelectedItem != null) {
        ((ParameterBitmapCell) editor.EditCell).InternalIndex = comboBox.ListBox.SelectedIndex;
      }
    }
    /// <summary>
    /// Sets the edited cell's Value to the selected index, or does nothing when nothing is
    /// selected.
    /// </summary>
    private void GridParameterStandard_SelectedUserBitmapChanged(object sender, EventArgs e) {
      BitmapComboBox comboBox = (BitmapComboBox) sender;
      EditorParameterBitmap editor = (EditorParameterBitmap) comboBox.Editor;
      if (comboBox.ListBox.SelectedItem != null) {
        ((ParameterUserBitmapCell) editor.EditCell).Value = comboBox.ListBox.SelectedIndex;
      }
    }

    /// <summary>
    /// The index is copied only for OPTION parameters. Editing ends on every selection change, for
    /// all enum types.
    /// </summary>
    private void GridParameterStandard_SelectedOptionChanged(object sender, EventArgs e) {
      ComboBoxEnum comboBox = (ComboBoxEnum) sender;
      IParameter parameter = (IParameter) comboBox.CurrentCell.Tag;
      if (parameter != null) {
        if (parameter.Type == ParamType.OPTION) {
          ((ParameterEnumCell) comboBox.CurrentCell).Index = comboBox.ListBox.SelectedIndex;
        }
      }

      comboBox.CurrentCell.EndEdit(false);
    }

    /// <summary>
    /// A null new value falls back to the cell's current value. ValidatingValue returns 0 to
    /// accept. Codes 1 and 2 show the allowed range in two formats, and code 3 shows a format
    /// error; these three cancel the edit. Any exception also cancels it.
    /// </summary>
    private void timerCell_Validating(object sender, ValidatingCellEventArgs e) {

      if (e.NewValue == null) {
				e.NewValue = ((Cell) e.Cell).Value ;
			}

      EditorTextBox textBox = (EditorTextBox) sender;

      try {
        ParameterTimerCell timerCell = (ParameterTimerCell) textBox.EditCell;
        int validationValue = timerCell.ValidatingValue(textBox, e.NewValue.ToString());
        switch (validationValue) {
          case 1: {
              Parameter parameter = (Parameter) timerCell.Tag;
              IVariable_Timer variable = (IVariable_Timer) parameter.Variable;

              string timeSeparator
                = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

              // Traced: a Min of 90000000 gives vonwert 90, minVon 1 and secVon 30, shown with d2
              // formatting as 01 and 30 around the culture's time separator.
              long vonwert = (long) (variable.Min / 1000000);
              long minVon = vonwert / 60;
              long secVon = vonwert - minVon * 60;
              long bisWert = (long) (variable.Max / 1000000);
              long minBis = bisWert / 60;
              long secBis = bisWert - minBis * 60;
              string s = ResourceFactory.RManager.GetString("gridParameterStandard_#Bitte geben Sie einen Wert im Bereich zwischen {0:d2}{1}{2:d2} und {3:d2}{4}{5:d2} ein.");
              s = String.Format(s, minVon, timeSeparator, secVon,  minBis, timeSeparator, secBis); 
              MessageBox.Show(s);
              e.Cancel = true;
              break;
            }
          case 2: {
              Parameter parameter = (Parameter) timerCell.Tag;
              IVariable_Timer variable = (IVariable_Timer) parameter.Variable;

              string separator = ".";
              int vonwert,bisWert;
              // Traced: a Min of 2500000 gives vonwert 2500, secVon 2 and msVon 500, shown as
              // 02.500. The separator is always a dot, whatever the culture.
              vonwert = (int) variable.Min / 1000;
              int secVon = vonwert / 1000;
              int msVon = vonwert - secVon * 1000;
              bisWert = (int) variable.Max / 1000;
              int secBis = bisWert / 1000;
              int msBis = bisWert - secBis * 1000;

              string s = ResourceFactory.RManager.GetString("gridParameterStandard_#Bitte geben Sie einen Wert im Bereich zwischen {0:00}{1}{2:000} und {3:00}{4}{5:000} ein.");
              
              s = String.Format(s, secVon, separator,  msVon, secBis, separator, msBis); 
              MessageBox.Show(s);
              e.Cancel = true;
              break;
            }
          case 3: {

              // Shown when the cell cannot read the text as a timer value.
              string s = ResourceFactory.RManager.GetString("gridParameterStandard_#Formatfehler bei Timer-Werten.");
              MessageBox.Show(s);
              e.Cancel = true;
              break;
            }
          case 0: {
              break;
            }

        }
      } catch (Exception) {
        // For example, a Tag that is not a Parameter, or a variable that is not an
        // IVariable_Timer, lands here and cancels the edit without a message.
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Shows the same range message as the validating handler, built from the cell's Min and Max.
    /// </summary>
    private void floatCell_EditException(object sender, EditExceptionEventArgs e) {
      EditorTextBox textBox = (EditorTextBox) sender;
      ParameterFloatCell floatCell = (ParameterFloatCell) textBox.EditCell;
      string strMessage = String.Format(ResourceFactory.RManager.GetString("gridParameterStandard_#Wertüberschreitung bei Float-Wert.{n}Geben Sie bitte einen Wert zwischen {0} und {1} ein."),floatCell.Min ,floatCell.Max);
      MessageBox.Show(strMessage);
    }

    /// <summary>
    /// A null NewValue throws in ToString and is caught, so it cancels the edit without a message.
    /// </summary>
    private void floatCell_ValidatingValue(object sender, ValidatingCellEventArgs e) {
      
      EditorTextBox textBox = (EditorTextBox) sender;
      try {
        ParameterFloatCell floatCell = (ParameterFloatCell) textBox.EditCell;

        bool valid = floatCell.ValidatingValue(textBox,e.NewValue.ToString());
        if (!valid) {
          string strMessage = String.Format(ResourceFactory.RManager.GetString("gridParameterStandard_#Wertüberschreitung bei Float-Wert.{n}Geben Sie bitte einen Wert zwischen {0} und {1} ein."),floatCell.Min ,floatCell.Max);
          MessageBox.Show(strMessage);
          e.Cancel = true;
        }
      } catch (Exception) {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// With ":" as the culture's separator this gives "hh:mm". It is used only in the invalid-time
    /// message.
    /// </summary>
    private string GetTimePattern() {
      return String.Format("hh{0}mm",CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator);
    }

    /// <summary>
    /// Same pattern as the float check: a rejected time shows the expected format and cancels, and
    /// any exception cancels silently.
    /// </summary>
    private void timeCell_ValidatingValue(object sender, ValidatingCellEventArgs e) {
      EditorTextBox textBox = (EditorTextBox) sender;
      try {
        ParameterTimeCell timeCell = (ParameterTimeCell) textBox.EditCell;
        bool valid = timeCell.ValidatingValue(textBox,e.NewValue.ToString());
        if (!valid) {
          string pattern = GetTimePattern();
          MessageBox.Show(String.Format(ResourceFactory.RManager.GetString("gridParameterStandard_#ungültige Uhrzeit.{n}Erwartetes Format: '{0}'."),pattern));
          e.Cancel = true;
        }
      } catch (Exception) {
        e.Cancel = true;
      }
    }

		private void timeCell_ValidatedValue(object sender, CellEventArgs e) {
		}

		/// <summary>
		/// Must be set before a tree grid paints, because PanelPaint reads splitter.Left without a
		/// null check. It is also the default splitter for ResizeColumn().
		/// </summary>
		private Splitter splitter;
		public Splitter HeaderColumnSplitter {
			get {
				return splitter;
			}
			set {
				splitter = value;
			}
		}

		/// <summary>
		/// After the base painting, tree grids draw a dotted vertical line at the splitter's Left
		/// across the full client height. A null panel paints nothing.
		/// </summary>
		protected override void PanelPaint(GridSubPanel panel, PaintEventArgs e) {
			if ( panel == null ) return;

			base.PanelPaint (panel,e);
			if ( this is GridMatrix ) return;

			Rectangle rectangle = ClientRectangle;
			using ( Pen pen = new Pen ( Color.Black ) ) {
				pen.Color = Color.Black;
				pen.DashStyle =  System.Drawing.Drawing2D.DashStyle.Dot;
				e.Graphics.DrawLine (pen,splitter.Left, rectangle.Top,splitter.Left,rectangle.Bottom);
			}
		}

		/// <summary>
		/// Fits the column to the stored header splitter.
		/// </summary>
		public void ResizeColumn() {
			ResizeColumn(splitter);
		}

		/// <summary>
		/// A GridMatrix recalculates its editor column width, and tree grids hide the horizontal
		/// scroll bar. The splitter is moved one pixel and back, so it ends where it was.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged (e);
			if ( this is GridMatrix ) {
				CalculateEditorColumnWidth();
			}
			if ( !( this is GridMatrix ) && HScrollBar != null ) {
				HScrollBar.Visible = false;
			}

			// Splitter-Update
			if ( splitter != null ) {
				splitter.SplitPosition = splitter.SplitPosition + 1;
				splitter.SplitPosition = splitter.SplitPosition - 1 ;
			}
		}

		protected override void OnHScrollPositionChanged (SourceGrid2.ScrollPositionChangedEventArgs e) {
			base.OnHScrollPositionChanged (e);
		}

		/// <summary>
		/// A GridMatrix keeps its focus cell, and tree grids clear it on any click.
		/// </summary>
		private void GridParameterStandard_Click(object sender, EventArgs e) {
			if ( this is GridMatrix ) return;
			SetFocusCell(null);
		}

    /// <summary>
    /// Keeps the project font's character set in step with the text values, and only does so when
    /// the project supports Unicode. The string that was there before is removed and the new one is
    /// added. If AddString fails, the old string is added again and the cell goes back to it.
    /// </summary>
    private void stringValue_Changed(object sender, PositionEventArgs e) {
      // Traced: with an old text "A", a new text "B" and a stored initial text "X", "A" is removed
      // and "B" is added. If AddString("B") fails, "A" is added back and the cell shows "A" again.
      // A text equal to the stored initial one is neither removed nor added.
      if (!RCPData.InnerProject.RCPSupports.SupportsUnicode) {
        return;
      }
      ParameterStringCell cell = (ParameterStringCell) e.Cell;
      string strValue = (string) cell.Value;
      IParameter parameter = (IParameter) cell.Tag;
      string initValue = parameter.StringValue;
      Type t = parameter.GetType();
      // The parameter's run-time type must have a non-public PersParameter property. If it does
      // not, GetProperty returns null and GetValue throws.
      PropertyInfo pi = t.GetProperty("PersParameter", BindingFlags.NonPublic | BindingFlags.Instance);
      IPrjParameter ipr = (IPrjParameter) pi.GetValue(parameter,null);

      // Bei delete wird Wert überschrieben,daher vorher den String in der Parameterliste vergleichen.
      // Im RWP ist für den jetzigen Parameterwert noch der alte Inhalt gespeichert !
      if (!IsInitialString(parameter,initValue)) {
        RCPData.InnerProject.RCPFont.RemoveString(initValue);
      }
   
      if (!IsInitialString(parameter,strValue)) {
        if (!RCPData.InnerProject.RCPFont.AddString(strValue)) {
          // The old text was removed above, so it goes back into the font with the cell.
          if (!IsInitialString(parameter,initValue)) {
            RCPData.InnerProject.RCPFont.AddString(initValue);
          }
          cell.Value = initValue;
        }
      }
    }
    /// <summary>
    /// Compares s with the string of the object behind the non-public PersParameter property, not
    /// with parameter.StringValue. The comparison is ordinal and case-sensitive, and a null s gives
    /// false.
    /// </summary>
    public static bool IsInitialString(IParameter parameter,string s) {
      string initValue = parameter.StringValue;
      Type t = parameter.GetType();
      PropertyInfo pi = t.GetProperty("PersParameter", BindingFlags.NonPublic | BindingFlags.Instance);
      IPrjParameter parameter2 = (IPrjParameter) pi.GetValue(parameter,null);
      return parameter2.Parameter.StringValue.Equals(s);
    }

    /// <summary>
    /// Stops and disposes the timer on its first tick, so each rebuild of a tree grid resizes the
    /// column once more. Setting t to null only clears the local variable.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e) {
      System.Windows.Forms.Timer t = (System.Windows.Forms.Timer) sender;

      // Timer stoppen
      t.Stop();
      // Timer aus dem Speicher freigeben
      t.Dispose();
      // Referenz auf den gelöschten Objekt  auf null setzen
      t = null;

      ResizeColumn(HeaderColumnSplitter);
    }

    #endregion
  }
}
