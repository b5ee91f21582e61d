using System;
using System.Collections;
using SourceGrid2;
using SourceGrid2.Cells.Real;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.RCPData;
using System.Diagnostics;

namespace MELMENEX.rcp.Controls
{
	public class ParameterEnumCell : ComboBox
	{
		private Hashtable options;
		private int index;
		private bool isEndEdit = false;
        public ICollection standardValues;
		#region Konstruktor

		public ParameterEnumCell()
		{
			options = new Hashtable();
		}

		/// <summary>
		/// Fügt eine Option zur internen Liste hinzu.<br></br>
		/// Der Benutzer wählt in der Combobox den Wert (Value) aus.<br></br>
		/// Aus der Combobox wird der Schlüssel (Key) ausgelesen.
		/// </summary>
		public void Add(Option option)
		{
			// Wenn Value==null ist, wird der Key verwendet.
			// Sonst wird für Value der Key verwendet.
			if (option.Value == null)
			{
				options.Add(option.Key.ToString(), option.Key);
			}
			else
			{
				options.Add(option.Value, option.Key);
			}
		}
		public int Index
		{
			get	{ return index; }
			set	{ index = value;}
		}
		private long this[string key]
		{
			get
			{
				return (long) options[key];
			}
		}

		/// <summary>
		/// löscht alle zum Channel gehörenden Associations und ihre Verknübfungen
		/// </summary>
		/// <param name="channel"></param>
		private void DeleteAssociationsFromChannel(IChannel channel)
		{
			// Children are cleared first, before the channel's own communication objects.
			foreach(IChannel child in ((Channel)channel).Channels)
			{
				DeleteAssociationsFromChannel(child);
			}

            foreach(ICommunicationObject co in channel.Application.CommunicationObjects)
			{
				// Counts down because each DeleteAssociation may remove the entry from the list
				// being walked.
				for(int i = co.Associations.Count; i > 0; i--)
				{
					IAssociation assoc = co.Associations.Item(i - 1);
                    ((GridFunctionView)base.Grid).DeleteAssociation(assoc);
                    ((GridFunctionView)base.Grid).OnSelectionChanged(this, EventArgs.Empty);
				}
			}
		}

		public override bool EndEdit(bool p_bCancel)
		{
			// Re-entrant calls, e.g. from the drop-down close handler while already ending an
			// edit, only run the base behaviour.
			if (isEndEdit)
			{
				return base.EndEdit(p_bCancel);
			}
			isEndEdit = true;
			try
			{
				Grid grid = (Grid)base.Grid;
				bool changed = base.EndEdit(p_bCancel);
			    if (changed)
			    {
				    IParameter p = (IParameter) Tag;
				    if (p.Type == ParamType.ChannelNameList)
				    {
					    // For channel name lists Index selects the entry in the project channel name
					    // list, not the combo text.
					    ChannelName chName = RCPData.InnerProject.ChannelNameList[Index];
					    if (Value != null && p != null && p.Value != chName.Key)
					    {
						    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
						    // Kanalname mit derselben Nummer aber geänderten Namen
						    if (Index == 0)
						    {
							    if (chName.NewName.Equals(Value.ToString()))
							    {
								    p.Value = chName.Key;
							    }
							    else
							    {
								    Index = (int) p.Value;
							    }
						    }
	                        else
	                        {
	                            p.Value = chName.Key;
	                        }
					    }
				    }
				    else
				    {
					    // The displayed text is mapped back to its key through the options table; a
					    // text not in the table fails the cast to long.
					    if (Value != null && p != null && p.Value != this[Value.ToString()])
					    {
						    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
						    p.Value = this[Value.ToString()];
					    }
				    }
			    }
	            if (grid != null)
	            {
	                // Clearing the focus cell ends the grid's focus on this cell after editing.
	                grid.SetFocusCell(null);
	            }
			    return changed;
			}
			finally
			{
				// Reset, even after an exception, so that the next edit runs the full handling again.
				isEndEdit = false;
			}
		}

		#endregion

		#region SourceGrid-Methoden
		private SourceGrid2.GridSubPanel Panel
		{
			get
			{
				if (Column < Grid.FixedColumns)
					return Grid.LeftPanel;
				else
					return Grid.ScrollablePanel;
			}
		}

		// Start the edit operation
		public override void StartEdit(Position position, object newStartEditValue)
		{
			EditorParameterEnum e = (EditorParameterEnum) DataModel;

			//attach the control to draw the edit control
			e.AttachEditorControl(Panel);

			try
			{
				base.StartEdit(position, newStartEditValue);
				ComboBoxEnum c = (ComboBoxEnum)e.GetEditorComboBox(Panel); 
				c.Validator.StandardValues = this.standardValues;
                // The handler is attached only while the list box is shown, so closing the
                // drop-down commits the selection through EndEdit.
                c.DropDownClosed += new EventHandler(cb_DropDownClosed);
				c.ShowListBox(this);
                c.DropDownClosed -= new EventHandler(cb_DropDownClosed);
			}
			catch (Exception e1)
			{
				// Edit start failures are only traced, so the cell simply stays unedited.
				Trace.WriteLine(e1.Message);
			}
		}
        public ICollection StandardValues
        {
            set
            {
                this.standardValues = value;
            }
        }

        private void cb_DropDownClosed(object sender, EventArgs e)
        {
            EndEdit(false);
        }
		#endregion
	}
}
