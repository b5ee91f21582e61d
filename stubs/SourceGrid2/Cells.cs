// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Cells: the interfaces, CellVirtual (value, models, editing) and the named real cells.
using System;
using System.Drawing;
using SourceGrid2.BehaviorModels;
using SourceGrid2.DataModels;
using SourceGrid2.VisualModels;

namespace SourceGrid2.Cells
{
	public interface ICellVirtual
	{
		Grid Grid { get; }
		IVisualModel VisualModel { get; set; }
	}

	public interface ICell : ICellVirtual
	{
		int Row { get; }
		int Column { get; }
		bool IsEditing();
	}

	/// <summary>An editor; EditCell is the cell being edited, or null.</summary>
	public interface IDataModel
	{
		ICellVirtual EditCell { get; }
	}
}

namespace SourceGrid2.Cells.Virtual
{
	/// <summary>Only named by an alias in the program.</summary>
	public interface ICellVirtual : SourceGrid2.Cells.ICellVirtual { }

	/// <summary>Per-cell state: place in the grid, value, models, behaviours and the edit pipeline.</summary>
	public class CellVirtual : ICell
	{
		internal Grid grid;
		internal RowInfo rowInfo;
		internal int column = -1;
		internal object storedValue;
		private IVisualModel visualModel = new Common();
		private readonly BehaviorModelCollection behaviors = new BehaviorModelCollection();

		public Grid Grid { get { return grid; } }

		/// <summary>-1 while the cell is not placed in a grid.</summary>
		public int Row { get { return rowInfo == null ? -1 : rowInfo.Index; } }

		public int Column { get { return rowInfo == null ? -1 : column; } }

		internal Position Position { get { return new Position(Row, Column); } }

		public IVisualModel VisualModel
		{
			get { return visualModel; }
			set { visualModel = value; Invalidate(); }
		}

		/// <summary>The editor; null means read-only.</summary>
		public IDataModel DataModel { get; set; }

		public BehaviorModelCollection Behaviors { get { return behaviors; } }

		/// <summary>When editing starts; kept by the editor.</summary>
		public EditableMode EditableMode
		{
			get { DataModelBase model = DataModel as DataModelBase; return model == null ? EditableMode.None : model.EditableMode; }
			set { DataModelBase model = DataModel as DataModelBase; if (model != null) model.EditableMode = value; }
		}

		/// <summary>The stored value; setting goes through SetValue.</summary>
		public virtual object Value
		{
			get { return storedValue; }
			set { SetValue(Position, value); }
		}

		public virtual void SetValue(Position position, object value)
		{
			storedValue = value;
			Invalidate();
			foreach (IBehaviorModel behavior in behaviors.Snapshot())
			{
				CustomEvents events = behavior as CustomEvents;
				if (events != null)
					events.OnValueChanged(new PositionEventArgs(this));
			}
		}

		public bool IsEditing()
		{
			return grid != null && grid.EditingCell == this;
		}

		/// <summary>Focuses the cell (if needed) and opens its editor over it.</summary>
		public virtual void StartEdit(Position position, object newStartEditValue)
		{
			EditorControlBase editor = DataModel as EditorControlBase;
			if (editor == null || grid == null || Row < 0 || IsEditing())
				return;
			if (grid.FocusCell != this)
				grid.MoveFocus(this, false);
			if (grid.FocusCell == this && grid.EditingCell == null)
				editor.InternalStartEdit(this, Position, newStartEditValue);
		}

		/// <summary>
		/// Ends the edit: validates and stores the edited value through SetValue (unless cancel).
		/// Returns true when no edit runs or the edit ended, false when validation refused the value.
		/// </summary>
		public virtual bool EndEdit(bool cancel)
		{
			if (!IsEditing())
				return true;
			EditorControlBase editor = grid.EditingEditor;
			object newValue = null;
			if (!cancel)
			{
				try
				{
					newValue = editor.ConvertValue(editor.GetEditedValue());
				}
				catch (Exception ex)
				{
					editor.OnEditException(new EditExceptionEventArgs(ex));
					return false;
				}
				ValidatingCellEventArgs validating = new ValidatingCellEventArgs(this, newValue);
				editor.OnValidating(validating);
				if (validating.Cancel)
					return false;
				newValue = validating.NewValue;
			}
			Grid owner = grid;
			owner.StopEditing();
			if (!cancel)
			{
				SetValue(Position, newValue);
				editor.OnValidated(new CellEventArgs(this));
				try { object shown = Value; }
				catch (Exception) { }
			}
			foreach (IBehaviorModel behavior in behaviors.Snapshot())
			{
				CustomEvents events = behavior as CustomEvents;
				if (events != null)
					events.OnEditEnded(new PositionCancelEventArgs(this));
			}
			owner.InvalidateCells();
			return true;
		}

		internal void Invalidate()
		{
			if (grid != null)
				grid.InvalidateCells();
		}
	}
}

namespace SourceGrid2.Cells.Real
{
	using SourceGrid2.Cells.Virtual;

	/// <summary>A cell placed in Grid[row, col].</summary>
	public class Cell : CellVirtual
	{
		private int columnSpan = 1;
		private Common ownModel;

		public Cell() { }

		public Cell(object value)
		{
			storedValue = value;
		}

		/// <summary>A value plus a text-box editor converting to type.</summary>
		public Cell(object value, Type type)
		{
			storedValue = value;
			DataModel = new EditorTextBox(type);
		}

		public object Tag { get; set; }

		/// <summary>Columns covered to the right; clipped at the next placed cell.</summary>
		public int ColumnSpan
		{
			get { return columnSpan; }
			set { columnSpan = Math.Max(1, value); Invalidate(); }
		}

		public Color BackColor
		{
			get { return Model.BackColor; }
			set { WritableModel.BackColor = value; Invalidate(); }
		}

		public Color ForeColor
		{
			get { return Model.ForeColor; }
			set { WritableModel.ForeColor = value; Invalidate(); }
		}

		public RectangleBorder Border
		{
			get { return Model.Border; }
			set { WritableModel.Border = value; Invalidate(); }
		}

		/// <summary>Whether the cell is in the grid's selection.</summary>
		public bool Select
		{
			get { return Grid != null && Grid.Selection.Contains(this); }
			set
			{
				if (Grid == null)
					return;
				if (value)
					Grid.Selection.Add(this);
				else
					Grid.Selection.Remove(this);
			}
		}

		public void Focus()
		{
			if (Grid != null)
				Grid.SetFocusCell(this);
		}

		private Common Model
		{
			get { return VisualModel as Common ?? new Common(); }
		}

		/// <summary>The cell's own copy of its model, so that a colour set through the cell is its own.</summary>
		private Common WritableModel
		{
			get
			{
				Common model = VisualModel as Common;
				if (model == null || model != ownModel)
					VisualModel = ownModel = model == null ? new Common() : (Common)model.Clone(false);
				return ownModel;
			}
		}
	}

	/// <summary>A cell edited through a combo-box editor (the caller sets the DataModel).</summary>
	public class ComboBox : Cell
	{
		public ComboBox() { }
	}

	/// <summary>A raised header cell; dragging its right edge resizes the column.</summary>
	public class ColumnHeader : Cell
	{
		public ColumnHeader(string text) : base(text)
		{
			Common model = new Common();
			model.BackColor = model.FocusBackColor = model.SelectionBackColor = SystemColors.Control;
			model.ForeColor = model.FocusForeColor = model.SelectionForeColor = SystemColors.ControlText;
			model.Border = model.SelectionBorder = RectangleBorder.FormatBorder(CommonBorderStyle.Buttons, 1, SystemColors.ControlDark, SystemColors.ControlLightLight);
			VisualModel = model;
		}

		/// <summary>Sorting is never used.</summary>
		public bool EnableSort { get; set; }
	}

	/// <summary>Only named by an alias in the program.</summary>
	public class CheckBox : Cell { }

	/// <summary>Only named by an alias in the program.</summary>
	public class ToolTipText : Cell { }
}
