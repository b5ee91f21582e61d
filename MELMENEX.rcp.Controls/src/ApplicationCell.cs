/*
 * A grid combo-box cell that lets a channel's application be swapped for another application
 * registered by name. EndEdit compares the chosen value with the application of the channel stored
 * in Tag. On a change it removes the associations of the channel tree's communication objects
 * through the grid, rewrites the channel's symbol references and string pool, and assigns the new
 * application. It then refreshes the channel name when a parameter of that type exists. StartEdit
 * feeds the list set through StandardValues into the grid's combo editor before opening it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using System.Reflection;

using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells.Models;

using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.Utilities;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary description for ApplicationCell.
	/// </summary>
	public class ApplicationCell : SourceGrid2.Cells.Real.ComboBox
	{
		public ICollection standardValues;

		/// <summary>
		/// Applications keyed by Name; Add throws on a second application with the same name, and
		/// the indexer returns null for an unknown key.
		/// </summary>
		private Hashtable applications;
		private int nodeCol;
		private ImageList imageList;

		public ApplicationCell(int nodeCol) : base()
		{
			applications = new Hashtable();
			this.nodeCol = nodeCol;
		}

		public void Add(IPDApplication application)
		{
			applications.Add(application.Name, application);
		}

		private new IPDApplication this[string key]
		{
			get { return (PDApplication) applications[key];}
		}

		private ImageList ImageList
		{
			get 
			{ 
				if (imageList == null)
				{
					imageList = new ImageList();
					Assembly MyAssembly = Assembly.GetExecutingAssembly(); 
					// Images are loaded once, on first access, with magenta as the transparent
					// colour: index 0 is collapsed and index 1 is expanded.
					imageList.Images.Add(Image.FromStream(MyAssembly.GetManifestResourceStream("RCPControls.bmp.Collapsed.bmp")), Color.Magenta);
					imageList.Images.Add(Image.FromStream(MyAssembly.GetManifestResourceStream("RCPControls.bmp.Expanded.bmp")), Color.Magenta);
				}
				return imageList;
			}
			set { imageList = value;}
		}
		private void DeleteAssociationsFromChannel(IChannel channel)
		{
			// Sub-channels are cleared first, depth first, before this channel's own communication
			// objects.
			foreach (IChannel ch in ((Channel)channel).Channels)
			{
				DeleteAssociationsFromChannel(ch);
			}
			// Nur die Datenpunkte im Grid löschen
			IAssociation association;
			int count;
			foreach (ICommunicationObject c in channel.Application.CommunicationObjects)
			{
				count = c.Associations.Count;
				// Counting down from the last index keeps the remaining indexes valid if
				// DeleteAssociation removes the item from the collection.
				for (int i = count; i > 0; i--)
				{
					association = c.Associations.Item(i - 1);
					((GridFunctionView)Grid).DeleteAssociation(association);
					((GridFunctionView)Grid).OnSelectionChanged(this, EventArgs.Empty);
				}
			}
		}

		private bool isEndEdit = false;

		public override bool EndEdit(bool p_bCancel)
		{
			// A nested EndEdit raised while the outer one runs only ends the edit in base, so the
			// application swap and association deletion happen once per edit.
			if (isEndEdit)
			{
				return base.EndEdit(p_bCancel);
			}
			else
			{
				isEndEdit = true;
			}
			bool ret = base.EndEdit(p_bCancel);

			GridFunctionView grid = (GridFunctionView) Grid;
			
			if(ret)
			{
				IChannel c = (IChannel)Tag;
				IPDApplication selectedApplication = ((MELMENEX.pp.BLogic.Application)c.Application).PDApplication;
				if (Value != null && c != null && selectedApplication.Name != this[Value.ToString()].Name)
				{
					// Both branches delete the associations; the flag is only raised when it is
					// not already set, and it is not reset here.
					if (!grid.BlockParameterChangedEvent) 
					{
						((GridFunctionView)Grid).BlockParameterChangedEvent = true;
						DeleteAssociationsFromChannel(c);
					}
					else
					{
						DeleteAssociationsFromChannel(c);
					}
					IPDApplication newApplication = this[Value.ToString()];
					Utilities.ChangeUserSymbolReference(c);
					grid.RemovStringsFromPool(c);
					c.SetApplication(newApplication);
					// ParameterOfTypeNameChannel exists?
					foreach (IParameter p in c.Application.Parameters)
					{
						if (p.Type == ParamType.ParamNameChannel)
						{
							((GridFunctionView)Grid).ChangeChannelName(c, null);
							break;
						}
						// A match among the nested parameters ends only this inner loop, so the
						// outer scan goes on with the next top-level parameter.
						foreach (IParameter q in p.Parameters)
						{
							if (q.Type == ParamType.ParamNameChannel)
							{
								((GridFunctionView)Grid).ChangeChannelNameOhneEnumUpdate(c, null);
								break;
							}
						}
					}
				}
				
			}

			isEndEdit = false;
			return ret;
		}

		public override void StartEdit(Position position, object newStartEditValue)
		{
			// A SourceGridException anywhere in these steps leaves the cell unedited without any
			// message.
			try
			{
				GridFunctionView grid = (GridFunctionView) Grid;
				grid.FunctionViewClick(this);
				base.StartEdit (position, newStartEditValue);
				EditorApplicationEnum editor = (EditorApplicationEnum) this.DataModel;
				ComboBoxEnum c = (ComboBoxEnum) editor.GetEditorComboBox(base.Grid.ScrollablePanel);
				c.Validator.StandardValues = standardValues;
				c.ShowListBox(this);
			}
			catch(SourceGridException)
			{
			
			}
		}

		
		public ICollection StandardValues
		{
			set { standardValues = value; }
		}

		private void t_Tick(object sender, EventArgs e)
		{
		}
	}
}
