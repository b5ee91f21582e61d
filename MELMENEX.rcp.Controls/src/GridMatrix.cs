/*
 * Builds and edits a grid that shows a channel's matrix parameter: the first child parameter
 * becomes frozen label rows, with an editor column for non-text rows, and each further child
 * becomes one scene or time-switch column whose cells edit that child's nested values.
 * InsertMatrix drives construction through InsertColumn and the recursive InsertCell. Only the
 * first column inserts rows, so later columns fill rows already laid out. Header context menus
 * clone template items whose handlers act on the column recorded in activeHeaderCell; they copy,
 * insert, invert or reset values and then redraw through RefreshColumn. Column widths are read and
 * written through a GridColWidths object bound to a temp-directory file chosen by application
 * type.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using SourceGrid = SourceGrid2;

using SourceToolTip = SourceGrid2.Cells.Real.ToolTipText;
using SourceCheckBox = SourceGrid2.Cells.Real.CheckBox;
using SourceComboBox = SourceGrid2.Cells.Real.ComboBox;

using SourceCell = SourceGrid2.Cells.Real.Cell;
using SourceColumnHeader = SourceGrid2.Cells.Real.ColumnHeader;

using VirtualCellBasic = SourceGrid2.Cells.Virtual.ICellVirtual;

using Border = SourceGrid2.Border;
using RectangleBorder = SourceGrid2.RectangleBorder;
using VisualModels = SourceGrid2.VisualModels;

using CustomEvents = SourceGrid2.BehaviorModels.CustomEvents;

using MELMENEX.pp.ProductData;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.Utilities;
using MELMENEX.pp.BLogic;



namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// editor to handle (writeable) matrix parameters
	/// </summary>
	public class GridMatrix:GridParameterStandard
	{
		/// <summary>
		/// Template menus: their items are never shown directly but cloned into each header's
		/// context menu by the pop-up handlers, and the clones keep the Click handlers wired in
		/// InitializeComponent.
		/// </summary>
		ContextMenu contextMenuTimeSwitch;
		MenuItem menuItemCopyTimeSwitch;
		MenuItem menuItemInsertTimeSwitch;

		ContextMenu contextMenuSceneView;
			MenuItem menuItemCopyScene;
			MenuItem menuItemInsertScene;
			MenuItem menuItemInvertSceneObjects;

		MenuItem menuItemResetScene;
			MenuItem menuItemResetTimeSwitch;

		GridColWidths colWidths;
		/// <summary>
		/// The copy buffers hold a reference to the source column's parameter, not a snapshot, so
		/// an insert copies the values that column has at insert time. InsertMatrix clears both
		/// whenever the grid is rebuilt.
		/// </summary>
		IParameter sceneToCopy, timeSwitchToCopy;
		/// <summary>
		/// Column index of the header whose context menu opened last; every menu handler reads its
		/// header from row 0 of this column.
		/// </summary>
		int activeHeaderCell;
		DotBorder visualModelEditor;


		public GridMatrix()
		{
			InitializeComponent();
			this.Click += new System.EventHandler(this.GridMatrix_Click);
		}

		#region properties
		/// <summary>
		/// Created on first use and then kept, so the file name comes from the parent as it is at
		/// that first access.
		/// </summary>
		private GridColWidths ColWidths
		{
			get
			{
				if(colWidths == null)
				{
					colWidths = new GridColWidths(GetInitFileName(), this);
				}
				return colWidths;
			}
		}
		#endregion properties

		#region events
		private void GridMatrix_Click(object sender, System.EventArgs e)
		{
		}
		#endregion events


		/// <summary>
		/// Returns a file in the temp directory named per application type, so all scene matrices
		/// share one width file and all time-switch matrices share another; any other case gets an
		/// empty name.
		/// </summary>
		private string GetInitFileName()
		{
			// Only a channel has an application type; for any other parent no file is named.
			if(this.ParentOfActualList is IChannel)
			{
				switch(((IChannel)this.ParentOfActualList).Application.Type)
				{
					case AppType.Scene:
						return Path.GetTempPath() + "\\SceneMatrixColWidths.bin";
					case AppType.TimeSwitch:
						return Path.GetTempPath() + "\\TimeSwitchMatrixColWidths.bin";
				}
			}
			Trace.WriteLine("Matrix für unbekannten Anwendungstyp.");
			return "";
		}


		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.contextMenuTimeSwitch = new System.Windows.Forms.ContextMenu();
			this.menuItemCopyTimeSwitch = new System.Windows.Forms.MenuItem();
			this.menuItemInsertTimeSwitch = new System.Windows.Forms.MenuItem();
			this.menuItemResetTimeSwitch = new System.Windows.Forms.MenuItem();
			this.contextMenuSceneView = new System.Windows.Forms.ContextMenu();
			this.menuItemCopyScene = new System.Windows.Forms.MenuItem();
			this.menuItemInsertScene = new System.Windows.Forms.MenuItem();
			this.menuItemInvertSceneObjects = new System.Windows.Forms.MenuItem();
			this.menuItemResetScene = new System.Windows.Forms.MenuItem();
			// 
			// contextMenuTimeSwitch
			// 
			this.contextMenuTimeSwitch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								   this.menuItemCopyTimeSwitch,
																								   this.menuItemInsertTimeSwitch,
																								   this.menuItemResetTimeSwitch});
			// 
			// menuItemCopyTimeSwitch
			// 
			this.menuItemCopyTimeSwitch.Index = 0;
			this.menuItemCopyTimeSwitch.Text = "Zeitprogramm kopieren";
			this.menuItemCopyTimeSwitch.Click += new System.EventHandler(this.menuItemCopyTimeSwitch_Click);
			// 
			// menuItemInsertTimeSwitch
			// 
			this.menuItemInsertTimeSwitch.Index = 1;
			this.menuItemInsertTimeSwitch.Text = "Zeitprogramm einfügen";
			this.menuItemInsertTimeSwitch.Click += new System.EventHandler(this.menuItemInsertTimeSwitch_Click);
			// 
			// menuItemResetTimeSwitch
			// 
			this.menuItemResetTimeSwitch.Index = 2;
			this.menuItemResetTimeSwitch.Text = "Zeitprogramm zurücksetzen";
			this.menuItemResetTimeSwitch.Click += new System.EventHandler(this.menuItemResetTimeSwitch_Click);
			// 
			// contextMenuSceneView
			// 
			this.contextMenuSceneView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.menuItemCopyScene,
																								  this.menuItemInsertScene,
																								  this.menuItemInvertSceneObjects,
																								  this.menuItemResetScene});
			// 
			// menuItemCopyScene
			// 
			this.menuItemCopyScene.Index = 0;
			this.menuItemCopyScene.Text = "Szene kopieren";
			this.menuItemCopyScene.Click += new System.EventHandler(this.menuItemCopyScene_Click);
			// 
			// menuItemInsertScene
			// 
			this.menuItemInsertScene.Index = 1;
			this.menuItemInsertScene.Text = "Szene einfügen";
			this.menuItemInsertScene.Click += new System.EventHandler(this.menuItemInsertScene_Click);
			// 
			// menuItemInvertSceneObjects
			// 
			this.menuItemInvertSceneObjects.Index = 2;
			this.menuItemInvertSceneObjects.Text = "Szene invertieren";
			this.menuItemInvertSceneObjects.Click += new System.EventHandler(this.menuItemInvertSceneObjects_Click);
			// 
			// menuItemResetScene
			// 
			this.menuItemResetScene.Index = 3;
			this.menuItemResetScene.Text = "Szene zurücksetzen";
			this.menuItemResetScene.Click += new System.EventHandler(this.menuItemResetScene_Click);
			// 
			// GridMatrix
			// 
			this.Name = "GridMatrix";
		}
		#endregion InitializeComponent


		/// <summary>
		/// Columns that must exist when a label row gets an editor: the label column, the editor
		/// column and one more, e.g. label col 0 needs 3 columns.
		/// </summary>
		private int ColSpan
		{
			get
			{
				return 3;
			}
		}
		/// <summary>
		/// Columns used by the label block when rows have editors; GetColOffset derives the first
		/// matrix column from it.
		/// </summary>
		private int CellColumnSpan
		{
			get
			{
				return 2;
			}
		}
		private IParameter SceneToCopy
		{
			get
			{
				return sceneToCopy;
			}
			set
			{
				sceneToCopy = value;
			}
		}
		private IParameter TimeSwitchToCopy
		{
			get
			{
				return timeSwitchToCopy;
			}
			set
			{
				timeSwitchToCopy = value;
			}
		}


		#region base class overrides
		/// <summary>
		/// Empty override: parameters the base class hands to InsertDefault add nothing to this
		/// grid.
		/// </summary>
		protected override void InsertDefault(ref int row, int col, IParameter parameter)
		{
		}


		/// <summary>
		/// Each child of the matrix parameter becomes one column; the first (level 0) holds the row
		/// labels and is the only one that inserts rows.
		/// </summary>
		protected override void InsertMatrix(int row,IParameter matrixParameter)
		{	
		    row = row + 1; // Zeile für die Beschriftung der Kanäle 
			
			SceneToCopy = null;
			TimeSwitchToCopy = null;

			int col = 0;
			// level counts the children, so it is 0 only for the first one; every later column
			// gets a header context menu.
			int level = -1;
			this.FixedRows = 1;
			int colOffset = 0;

			// Spalten für die Kanäle
			foreach(IParameter p in matrixParameter.Parameters)
			{
				// Grows the grid so the column about to be written exists.
				if(this.ColumnsCount < col + 1)
					this.Redim(this.RowsCount, col + 1);
				Trace.WriteLine("Spalte" + col);
				level = level + 1;
				InsertColumn(row, ref col, p, level);

				if(level == 0)
				{
					if(p.Parameters.Count > 0)
					{
						// Once the label column is built, every column left of the first scene
						// column is frozen. InsertColumn has moved col there, e.g. to 2 when a row
						// has an editor: one label column plus one editor column.
						colOffset = col;
						this.FixedColumns = colOffset;
					}
				}
			}
			// After all columns, one empty column is appended on the right.
			this.Redim(this.RowsCount, this.ColumnsCount + 1);
		}

		/// <summary>
		/// Row height used for labels whose text holds a line break.
		/// </summary>
		private int MinHeight
		{
			get
			{
				return 30;
			}
		}
		/// <summary>
		/// Writes the header at the given row, then one cell per visible nested parameter below it,
		/// and advances col to where the next column starts.
		/// </summary>
		private void InsertColumn(int row, ref int col, IParameter columnParameter, int level)
		{	
			SourceColumnHeader cell = null;
			// Only scene and time-switch column types get a header; a scene header shows the
			// editable StringValue, a time-switch header the Text.
			switch(columnParameter.Type)
			{
				case ParamType.MatrixTimeSwitch:
					cell = new SourceColumnHeader(columnParameter.Text);
					break;
				case ParamType.MatrixScene:
					cell = new SourceColumnHeader(columnParameter.StringValue);
					break;
			}

			// Tabellenkopf kriegt keine Sortierbuttons
			cell.EnableSort = false;
			
			// for resizing
			CustomEvents et = new CustomEvents();
			et.MouseUp += new SourceGrid2.PositionMouseEventHandler(this.colHeader_Resized);
			et.Click += new SourceGrid2.PositionEventHandler(this.colHeader_Click);
			// The header's Tag carries the column's parameter; menu handlers, clicks and refreshes
			// all read it back from row 0.
			cell.Tag = columnParameter;
			
			// context menu for matrix-handling
			if(level > 0)
			{	
				if(this.ParentOfActualList is IChannel)
				{
					switch(((IChannel)this.ParentOfActualList).Application.Type)
					{
						case AppType.Scene:
							et.ContextMenuPopUp += new SourceGrid2.PositionContextMenuEventHandler(cell_ContextMenuMatrixCol_Scene_PopUp);
							break;
						case AppType.TimeSwitch:
							et.ContextMenuPopUp += new SourceGrid2.PositionContextMenuEventHandler(cell_ContextMenuMatrixCol_TimeSwitch_PopUp);
							break;
						default:
							Trace.WriteLine("Kein Kontextmenu vorgesehen.");
							break;
					}
				}
				else
				{
					Trace.WriteLine("Für Geräte ist keine Matrix-Darstellung vorgesehen.");
				}
			}

			cell.Behaviors.Add(et);
			
			if(row >= this.RowsCount)
				this.Rows.Insert(row);
			this[row,col] = cell;
			
			int colOffset = 0;
			foreach(IParameter p in columnParameter.Parameters)
			{					
				if(p.Visible == true)	// sichbar
				{
					// row is a value copy here, so each column starts from the same header row and
					// walks down the same rows.
					row++;
					InsertCell(ref row, col, p, level, "");
					if(level == 0)
					{
						// GetColOffset keeps the running value, so a row with an editor column
						// moves the matrix columns past it even when Text rows follow.
						colOffset = GetColOffset(p.Type, colOffset);
					}
				}
			}

			SetColumnWidth(col);

			// If all label rows are Text, colOffset ends at 1 and the first matrix column lands at
			// col 1; later columns just move one to the right.
			if(level == 0)
			{
				col = colOffset;
			}
			else
			{
				col++;
			}
		}

		/// <summary>
		/// Depth-first walk that adds one row per visible parameter; nested parameters get one more
		/// leading space per level in their label.
		/// </summary>
		private void InsertCell(ref int row, int col, IParameter cellParameter, int level, string indent)
		{
			if(level == 0)
			{
				SourceCell cell = new SourceCell((indent + cellParameter.Text));
				cell.VisualModel = VisualModelNeutral;

				cell.Tag = cellParameter;

				this.Rows.Insert(row);
				if(cellParameter.Text.IndexOf("\n") > -1)
					this.Rows[row].Height = MinHeight;
				this[row,col] = cell;

				if(cellParameter.Type != ParamType.Text)
				{
					if(this.ColumnsCount < col + ColSpan)
						this.Redim(this.RowsCount, col + ColSpan);

					// col is a value parameter, so this only shifts the editor one column right of
					// the label for this row; children still start from the label column.
					col++;	
					// PendingColumn holds the target column only while SetEditor builds the cell
					// and is set back to -1 afterwards.
					PendingColumn = col;
					SourceCell cell2 = SetEditor(cellParameter);
					PendingColumn = -1;
					this[row,col] = cell2;

					// neuer Tabellenkopf
					if(row == 1)
					{
					    // Only the first data row builds the editor column's header, so it is
					    // added once; it gets the resize behaviour but no click or context menu.
					    SourceColumnHeader headercell = new SourceColumnHeader(ResourceFactory.RManager.GetString("gridMatrix_ColumnHeaderText_#Aktortyp"));
					
						// for resizing
						CustomEvents et1 = new CustomEvents();
						et1.MouseUp += new SourceGrid2.PositionMouseEventHandler(this.colHeader_Resized);
						headercell.Behaviors.Add(et1);
					
						headercell.EnableSort = false;
						this[0, col] = headercell;

						SetColumnWidth(col);
					}
				}
			}
			else
			{
				// Higher levels write into rows the label column already inserted, so each
				// column's visible parameter tree must line up with the label column's, row for
				// row.
				Trace.WriteLine("InsertCell, Parameter: " + cellParameter.Text);

				SourceCell cell = SetEditor(cellParameter);
				this[row,col] = cell;
			}

			foreach(IParameter p in cellParameter.Parameters)
			{
				if(p.Visible == true)	// sichbar
				{
					row++;
					InsertCell(ref row, col, p, level, indent + " ");
				}
			}
		}

		/// <summary>
		/// A stored width above zero is applied as is; zero or less switches the column to
		/// automatic sizing.
		/// </summary>
		private void SetColumnWidth(int col)
		{
			int width = ColWidths[col];
			if(width > 0)
			{
				this.Columns[col].Width = width;
			}
			else
			{
				this.Columns[col].AutoSizeMode = SourceGrid2.AutoSizeMode.EnableAutoSize;
				this.AutoSizeColumn(col, 20);
			}
		}

		/// <summary>
		/// Worked: rows Text then Enum give max(0,1)=1, then 2; rows Enum then Text give 2, then
		/// max(2,1)=2.
		/// </summary>
		private int GetColOffset(ParamType pt, int colOffset)
		{	
			switch(pt)
			{
				case ParamType.Text:
					// Text rows have no editor column, so they use one column fewer than
					// CellColumnSpan, unless an earlier row needed the editor column.
					return Math.Max(colOffset, this.CellColumnSpan - 1);
				default:
					return this.CellColumnSpan;
			}
		}
		#endregion base class overrides

		#region private methods
		/// <summary>
		/// Records the clicked header's column and enables Insert only once a scene was copied;
		/// Enabled is set on the template before cloning, so the clone carries it into the menu
		/// that is shown.
		/// </summary>
		private void cell_ContextMenuMatrixCol_Scene_PopUp(object sender, SourceGrid2.PositionContextMenuEventArgs e)
		{
			activeHeaderCell = ((SourceCell)e.Cell).Column;

			if(SceneToCopy == null)
			{
				menuItemInsertScene.Enabled = false;
			}
			else
			{
				menuItemInsertScene.Enabled = true;
			}

			foreach(MenuItem mi in contextMenuSceneView.MenuItems)
			{
				e.ContextMenu.Add(mi.CloneMenu());
			}
		}
		/// <summary>
		/// Same as the scene pop-up, for time-switch columns, without an invert item.
		/// </summary>
		private void cell_ContextMenuMatrixCol_TimeSwitch_PopUp(object sender, SourceGrid2.PositionContextMenuEventArgs e)
		{
			activeHeaderCell = ((SourceCell)e.Cell).Column;

			if(TimeSwitchToCopy == null)
			{
				menuItemInsertTimeSwitch.Enabled = false;
			}
			else
			{
				menuItemInsertTimeSwitch.Enabled = true;
			}

			foreach(MenuItem mi in contextMenuTimeSwitch.MenuItems)
			{
				e.ContextMenu.Add(mi.CloneMenu());
			}
		}

			
		/// <summary>
		/// Stores the header's parameter; nothing is copied until Insert.
		/// </summary>
		private void menuItemCopyScene_Click(object sender, System.EventArgs e)
		{
			SceneToCopy = (IParameter)this[0, activeHeaderCell].Tag;
		}
		/// <summary>
		/// Copies the scene name and all nested values from the copied column into the active one
		/// with parameter-change events blocked, and unblocks them even if copying throws.
		/// </summary>
		private void menuItemInsertScene_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			this.BlockParameterChangedEvent = true;
			try
			{
				int col = activeHeaderCell;

				IParameter iParameter = (IParameter)this[0, col].Tag;
				iParameter.StringValue = this.SceneToCopy.StringValue;

				Utilities.SetParameterValues(iParameter.Parameters, this.SceneToCopy.Parameters);

				RefreshColumn(col, iParameter);
			}
			finally
			{
				this.BlockParameterChangedEvent = false;
			}
		}
		/// <summary>
		/// For each direct child with an enum variable of exactly three options, swaps values equal
		/// to the first or second option key; a value equal to the third key, and deeper children,
		/// are left alone. Example: keys A, B, C give A to B, B to A, C stays C.
		/// </summary>
		private void menuItemInvertSceneObjects_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			int col = this.activeHeaderCell;
			IParameter iParameter = (IParameter)this[0, col].Tag;
			IParametersList iParameters = iParameter.Parameters;
			
			try
			{
				this.BlockParameterChangedEvent = true;
				foreach(IParameter p in iParameters)
				{
					if(p.Variable is IVariable_Enum)
					{	
						IVariable_Enum variable = (IVariable_Enum)p.Variable;
						// Sonderfall: Bi-statische Objekte
						if(variable.Option.Count == 3)
						{
							IOptionStruct options = variable.Option;
							if(options[0].Key == p.Value)
							{
								p.Value = options[1].Key;
							}
							else if(options[1].Key == p.Value)
							{
								p.Value = options[0].Key;
							}
						}
					}
				}
			}
			finally
			{
				this.BlockParameterChangedEvent = false;
			}
			// The column is redrawn after events are unblocked.
			RefreshColumn(col, iParameter);
		}
		/// <summary>
		/// Restores the header name from the parameter's Text and resets nested values, without
		/// blocking parameter-change events; the cast requires Parameters to be a ParametersList.
		/// </summary>
		private void menuItemResetScene_Click(object sender, System.EventArgs e)
		{
			int col = this.activeHeaderCell;
			IParameter iParameter = (IParameter)this[0, col].Tag;
			
			iParameter.StringValue = iParameter.Text;
			((ParametersList)iParameter.Parameters).Reset();

			RefreshColumn(col, iParameter);
		}


		private void menuItemCopyTimeSwitch_Click(object sender, System.EventArgs e)
		{
			TimeSwitchToCopy = (IParameter)this[0, activeHeaderCell].Tag;
		}
		/// <summary>
		/// Copies only the nested values; a time-switch header shows Text, which is not copied.
		/// </summary>
		private void menuItemInsertTimeSwitch_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			this.BlockParameterChangedEvent = true;
			try
			{
				int col = activeHeaderCell;
				IParameter iParameter = (IParameter)this[0, col].Tag;
				Utilities.SetParameterValues(iParameter.Parameters, this.TimeSwitchToCopy.Parameters);
				RefreshColumn(col, iParameter);
			}
			finally
			{
				this.BlockParameterChangedEvent = false;
			}
		}
		/// <summary>
		/// Resets nested values only; the header text stays.
		/// </summary>
		private void menuItemResetTimeSwitch_Click(object sender, System.EventArgs e)
		{
			int col = this.activeHeaderCell;
			IParameter iParameter = (IParameter)this[0, col].Tag;

			((ParametersList)iParameter.Parameters).Reset();

			RefreshColumn(col, iParameter);
		}


		/// <summary>
		/// Clicking a scene header swaps it for an editor cell and focuses it so the scene name can
		/// be typed; time-switch headers do nothing.
		/// </summary>
		private void colHeader_Click(object sender, SourceGrid2.PositionEventArgs e)
		{
			SourceColumnHeader cell = (SourceColumnHeader)e.Cell;
			int col = cell.Column;
			IParameter colParameter = (IParameter)this[0, col].Tag;
					
			if(colParameter.Type == ParamType.MatrixScene)
			{
				// edit scene-text
				SourceCell ce = this.SetEditor(colParameter);	// open editor
				
				CustomEvents et = new CustomEvents();
				et.EditEnded += new SourceGrid2.PositionCancelEventHandler(this.ce_EditEnded);
				ce.Behaviors.Add(et);

				this[0, col] = ce;
				this.SetFocusCell(this[0, col]);
			}
		}

		/// <summary>
		/// Only when the edited text equals the parameter's current StringValue is the plain header
		/// rebuilt, with the resize, click and scene context-menu behaviour InsertColumn gives it;
		/// otherwise the cell in row 0 is left as it is.
		/// </summary>
		private void ce_EditEnded(object sender, SourceGrid2.PositionCancelEventArgs e)
		{
			SourceCell c = (SourceCell)e.Cell;
			int col = c.Column;
			IParameter colParameter = (IParameter)this[0, col].Tag;
			if(colParameter.Type == ParamType.MatrixScene)
				if(c.Value.Equals(colParameter.StringValue))	// keine Veränderung
				{
					// reset
					SourceColumnHeader cellHeader = new SourceColumnHeader(colParameter.StringValue);
					cellHeader.Tag = colParameter;
	
					// for resizing
					CustomEvents et = new CustomEvents();
					et.MouseUp += new SourceGrid2.PositionMouseEventHandler(this.colHeader_Resized);
					et.Click += new SourceGrid2.PositionEventHandler(this.colHeader_Click);
					// context menu for matrix-handling
					et.ContextMenuPopUp += new SourceGrid2.PositionContextMenuEventHandler(this.cell_ContextMenuMatrixCol_Scene_PopUp);
					cellHeader.Behaviors.Add(et);

					cellHeader.EnableSort = false;
					this[0, col] = cellHeader;
					SetColumnWidth(col);
				}
		}
		/// <summary>
		/// Bound to mouse-up on headers: the right button moves focus to the header, any other
		/// button stores the column's current width, so a plain click also writes the width.
		/// </summary>
		private void colHeader_Resized(object sender, SourceGrid2.PositionMouseEventArgs e)
		{
			if(e.MouseEventArgs.Button == MouseButtons.Right)
			{
				this.SetFocusCell(e.Cell);
			}
			else
			{
				SourceColumnHeader cell = (SourceColumnHeader)e.Cell;
				int width = this.Columns[cell.Column].Width;
				
				// Änderungen werden in der Datei gesichert (nur Anzeige)
				ColWidths[cell.Column] = width;
			}	
		}
		#endregion private methods

			
		#region "Updates"
		// einzelne Zeile einer Spalte wurde geändert
		private void RefreshColumn(int col, IParameter colParameter)
		{
			IParametersList parameters = colParameter.Parameters;
			
			// Row 1 is the first data row; RefreshCells walks visible parameters depth-first in
			// the same order InsertCell used, so each parameter meets the cell it was drawn into.
			int row = 1;
			if(colParameter.Type == ParamType.MatrixScene)
			{
				((SourceCell)this[0, col]).Value = colParameter.StringValue;
			}
			RefreshCells(ref row, col, parameters);
		}

		/// <summary>
		/// A hidden parameter is skipped with its whole subtree, as in InsertCell, so no row is
		/// consumed for it.
		/// </summary>
		private void RefreshCells(ref int row, int col, IParametersList parameters)
		{
			SourceCell c;
			foreach(IParameter p in parameters)
			{
				if(p.Visible == true)
				{
					c = (SourceCell)this[row, col];
					this.SetValue(c, p);
					row++;
					if(p.Parameters.Count > 0)
					{
						RefreshCells(ref row, col, p.Parameters);
					}
				}
			}
		}

		/// <summary>
		/// Shows the parameter's current value: the cell is built again by SetEditor, which gives the
		/// value as the cell type shows it.
		/// </summary>
		private void SetValue(SourceCell cell, IParameter parameter)
		{
			this[cell.Row, cell.Column] = SetEditor(parameter);
		}
		#endregion "Updates"


		#region protected properties
		/// <summary>
		/// Border() - sets the border of a cell
		/// </summary>
		protected override RectangleBorder Border
		{
			get
			{	
				return border;
			}
		}

		/// <summary>
		/// VisualModelEditor() - sets the visual appearance of an cell with an open editor
		/// </summary>
		protected override VisualModels.Common VisualModelEditor
		{
			// Built once per grid on first use; the focus colours are set after InitVisualModel so
			// they override it.
			get
			{
				if(visualModelEditor == null)
				{
					visualModelEditor = new DotBorder();
					this.InitVisualModel(visualModelEditor);
					visualModelEditor.FocusBackColor = System.Drawing.Color.White;
					visualModelEditor.FocusForeColor = System.Drawing.Color.Black;
				}
				return visualModelEditor;
			}
		}
		#endregion protected properties


		/// <summary>
		/// Shared by all instances: only a one-pixel dark gray bottom edge is drawn, giving
		/// horizontal lines between rows.
		/// </summary>
		private static readonly RectangleBorder border = new RectangleBorder(
			new Border(System.Drawing.Color.Transparent,0),	// top,
			new Border(System.Drawing.Color.Transparent,0),	// left,
			new Border(System.Drawing.Color.Transparent,0),	// right,
			new Border(System.Drawing.Color.DarkGray,1));	// bottom
	}
}
