// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Data models: the editors that put a control over a cell and read the edited value back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SourceGrid2.Cells;
using CellVirtual = SourceGrid2.Cells.Virtual.CellVirtual;
using SourceLibrary.ComponentModel;
using SourceLibrary.Windows.Forms;

namespace SourceGrid2.DataModels
{
	/// <summary>Editor settings, validation events and value conversion; also the combo validator.</summary>
	public class DataModelBase : IDataModel, IValidator
	{
		private readonly Type valueType;

		public DataModelBase(Type valueType)
		{
			this.valueType = valueType;
			AllowStringConversion = true;
			EditableMode = EditableMode.Default;
		}

		/// <summary>The cell being edited, or null.</summary>
		public ICellVirtual EditCell { get; internal set; }

		/// <summary>False: only the standard values can be chosen.</summary>
		public bool AllowStringConversion { get; set; }

		/// <summary>Value stored when the editor yields nothing.</summary>
		public object DefaultValue { get; set; }

		public ICollection StandardValues { get; set; }

		public EditableMode EditableMode { get; set; }

		public event ValidatingCellEventHandler Validating;
		public event CellEventHandler Validated;
		public event EditExceptionEventHandler EditException;

		public virtual string ValueToDisplayString(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		internal void OnValidating(ValidatingCellEventArgs e) { if (Validating != null) Validating(this, e); }
		internal void OnValidated(CellEventArgs e) { if (Validated != null) Validated(this, e); }
		internal void OnEditException(EditExceptionEventArgs e) { if (EditException != null) EditException(this, e); }

		/// <summary>Converts an edited value (often text) to the value type; throws when it cannot.</summary>
		internal object ConvertValue(object value)
		{
			if (value == null)
				return DefaultValue;
			if (valueType == null || valueType.IsInstanceOfType(value))
				return value;
			if (valueType == typeof(string))
				return value.ToString();
			string text = value as string;
			if (text != null)
				return TypeDescriptor.GetConverter(valueType).ConvertFromString(text);
			return Convert.ChangeType(value, valueType);
		}
	}

	/// <summary>An editor that shows a control over the edited cell, one control per panel.</summary>
	public abstract class EditorControlBase : DataModelBase
	{
		private readonly Dictionary<GridSubPanel, Control> controls = new Dictionary<GridSubPanel, Control>();
		private Control current;

		protected EditorControlBase(Type valueType) : base(valueType) { }

		/// <summary>Makes the editor control; overrides may return one shared instance.</summary>
		public abstract Control CreateEditorControl();

		/// <summary>The control for the panel, attached to it.</summary>
		public Control GetEditorControl(GridSubPanel panel)
		{
			Control control = ControlFor(panel);
			if (control.Parent != panel)
				AttachEditorControl(panel);
			return control;
		}

		public virtual void AttachEditorControl(GridSubPanel panel)
		{
			Control control = ControlFor(panel);
			if (control.Parent != panel)
			{
				control.Visible = false;
				panel.Controls.Add(control);
			}
		}

		public virtual void DetachEditorControl(GridSubPanel panel)
		{
			Control control;
			if (controls.TryGetValue(panel, out control) && control.Parent == panel)
				panel.Controls.Remove(control);
		}

		public bool IsAttached(GridSubPanel panel)
		{
			return ControlFor(panel).Parent == panel;
		}

		/// <summary>Puts the control over the cell, loads the value and focuses it.</summary>
		public virtual void InternalStartEdit(ICellVirtual cell, Position position, object startEditValue)
		{
			CellVirtual editCell = (CellVirtual)cell;
			Grid grid = editCell.Grid;
			Control control = GetEditorControl(grid.ScrollablePanel);
			EditCell = cell;
			current = control;
			grid.BeginEditing(editCell, this);
			try
			{
				LoadEditor(control, editCell.Value, startEditValue);
			}
			catch
			{
				grid.StopEditing();
				throw;
			}
			grid.PlaceEditor();
			control.Visible = true;
			control.BringToFront();
			control.Focus();
		}

		/// <summary>The value in the editor control.</summary>
		public virtual object GetEditedValue()
		{
			return current == null ? null : current.Text;
		}

		/// <summary>The control of the running edit.</summary>
		internal Control Current { get { return current; } }

		internal virtual void LoadEditor(Control control, object cellValue, object startEditValue)
		{
			control.Text = startEditValue != null ? startEditValue.ToString() : ValueToDisplayString(cellValue);
		}

		/// <summary>Enter commits, Escape cancels, leaving the control commits.</summary>
		internal virtual void HookControl(Control control)
		{
			control.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				CellVirtual cell = EditCell as CellVirtual;
				if (cell == null || (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape))
					return;
				e.Handled = true;
				e.SuppressKeyPress = true;
				cell.EndEdit(e.KeyCode == Keys.Escape);
			};
			control.Leave += delegate
			{
				CellVirtual cell = EditCell as CellVirtual;
				if (cell != null)
					cell.EndEdit(false);
			};
		}

		/// <summary>Hides the control after an edit; keeps keyboard focus in the grid.</summary>
		internal void HideEditor()
		{
			Control control = current;
			EditCell = null;
			current = null;
			if (control == null)
				return;
			bool hadFocus = control.ContainsFocus;
			control.Visible = false;
			if (hadFocus && control.Parent != null)
				control.Parent.Focus();
		}

		private Control ControlFor(GridSubPanel panel)
		{
			Control control;
			if (!controls.TryGetValue(panel, out control))
			{
				control = CreateEditorControl();
				if (control.Parent == null)
					control.Visible = false;
				HookControl(control);
				controls[panel] = control;
			}
			return control;
		}
	}

	/// <summary>Edits the value as text.</summary>
	public class EditorTextBox : EditorControlBase
	{
		public EditorTextBox(Type valueType) : base(valueType) { }

		public override Control CreateEditorControl()
		{
			TextBox textBox = new TextBox();
			textBox.BorderStyle = BorderStyle.None;
			textBox.AutoSize = false;
			return textBox;
		}

		internal override void LoadEditor(Control control, object cellValue, object startEditValue)
		{
			TextBox textBox = (TextBox)control;
			base.LoadEditor(control, cellValue, startEditValue);
			if (startEditValue != null)
				textBox.SelectionStart = textBox.TextLength;
			else
				textBox.SelectAll();
		}
	}

	/// <summary>Edits a number between minimum and maximum.</summary>
	public class EditorNumericUpDown : EditorControlBase
	{
		private readonly decimal maximum, minimum, increment;

		public EditorNumericUpDown(Type valueType, decimal maximum, decimal minimum, decimal increment) : base(valueType)
		{
			this.maximum = maximum;
			this.minimum = minimum;
			this.increment = increment;
		}

		public override Control CreateEditorControl()
		{
			return new NumericUpDown();
		}

		/// <summary>Throws ArgumentOutOfRangeException for a value outside the limits.</summary>
		internal override void LoadEditor(Control control, object cellValue, object startEditValue)
		{
			NumericUpDown upDown = (NumericUpDown)control;
			upDown.Minimum = minimum;
			upDown.Maximum = maximum;
			upDown.Increment = increment;
			upDown.Value = Convert.ToDecimal(cellValue);
		}

		public override object GetEditedValue()
		{
			NumericUpDown upDown = Current as NumericUpDown;
			return upDown == null ? null : (object)upDown.Value;
		}
	}

	/// <summary>Chooses one of StandardValues (or free text when AllowStringConversion).</summary>
	public class EditorComboBox : EditorControlBase
	{
		public EditorComboBox(Type valueType, ICollection standardValues, bool standardValuesExclusive) : base(valueType)
		{
			StandardValues = standardValues;
			AllowStringConversion = !standardValuesExclusive;
		}

		public override Control CreateEditorControl()
		{
			return new ComboBoxTyped();
		}

		public ComboBoxTyped GetEditorComboBox(GridSubPanel panel)
		{
			return (ComboBoxTyped)GetEditorControl(panel);
		}

		internal override void LoadEditor(Control control, object cellValue, object startEditValue)
		{
			ComboBoxTyped combo = (ComboBoxTyped)control;
			combo.Validator = this;
			combo.TextBox.ReadOnly = !AllowStringConversion;
			combo.Value = cellValue;
		}

		/// <summary>The drop-downs end the edit, so leaving the control does not.</summary>
		internal override void HookControl(Control control) { }

		public override object GetEditedValue()
		{
			ComboBoxTyped combo = Current as ComboBoxTyped;
			return combo == null ? null : combo.EditedValue;
		}
	}
}
