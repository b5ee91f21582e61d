using System;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.RCPData;
using Xunit;
using Cell = SourceGrid2.Cells.Real.Cell;

namespace MELMENEX.rcp.Tests.Views
{
	/// <summary>
	/// Editing parameters in the parameter view of the selected device or channel.
	/// </summary>
	public class ParameterTests
	{
		private static GridParameterStandard Show(Panel panel, object deviceOrChannel)
		{
			panel.Grid.SelectObject(deviceOrChannel);
			return Ui.Field<GridParameterStandard>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridParameterStandard");
		}

		private static IParameter Parameter(GridParameterStandard grid, int row)
		{
			return (IParameter)grid.GetItem(row).Tag;
		}

		/// <summary>Types the text into the row's value cell and leaves it; returns the messages shown.</summary>
		private static string Edit(GridParameterStandard grid, int row, string text)
		{
			int column = grid.ColumnsCount - 1;
			Cell cell = (Cell)grid[row, column];
			using (Modal modal = new Modal(DialogResult.OK))
			{
				cell.StartEdit(new SourceGrid2.Position(row, column), text);
				NumericUpDown upDown = ((SourceGrid2.DataModels.EditorControlBase)cell.DataModel).GetEditorControl(grid.ScrollablePanel) as NumericUpDown;
				if (upDown != null)
				{
					upDown.Value = decimal.Parse(text);
				}
				if (cell.IsEditing())
				{
					cell.EndEdit(false);
				}
				if (cell.IsEditing())
				{
					cell.EndEdit(true);
				}
				return string.Join("\n", modal.Seen.ToArray());
			}
		}

		[Fact]
		public void NumberTimeAndTimerCellsWriteValidValuesAndRefuseOthers()
		{
			using (Panel panel = new Panel())
			{
				GridParameterStandard display = Show(panel, panel.Project.RCPDevicesList.Item(1));
				Assert.Equal("", Edit(display, 2, "50"));
				Assert.Equal(50L, Convert.ToInt64(Parameter(display, 2).Value));

				Assert.Contains("Formatfehler", Edit(display, 3, "x"));
				Assert.Equal(300000000L, Convert.ToInt64(Parameter(display, 3).Value));

				GridParameterStandard climate = Show(panel, panel.Channel(2, 0));
				Assert.Contains("ungültige Uhrzeit", Edit(climate, 5, "25:00"));
				Assert.Equal(5632L, Convert.ToInt64(Parameter(climate, 5).Value));
				Assert.Equal("", Edit(climate, 5, "21:30"));
				Assert.Equal(21 * 256 + 30, Convert.ToInt64(Parameter(climate, 5).Value));
				Assert.Contains("Float", Edit(climate, 1, "1000"));
			}
		}

		/// <summary>Chooses the second option in the row's value cell.</summary>
		private static void ChooseSecond(GridParameterStandard grid, int row)
		{
			Cell cell = (Cell)grid[row, grid.ColumnsCount - 1];
			using (new Modal(delegate (Form form)
			{
				((ListBox)form.Controls[0]).SelectedIndex = 1;
				return DialogResult.OK;
			}))
			{
				cell.StartEdit(new SourceGrid2.Position(row, grid.ColumnsCount - 1), null);
			}
		}

		[Fact]
		public void OptionAndTextCellsWriteTheParameter()
		{
			using (Panel panel = new Panel())
			{
				GridParameterStandard display = Show(panel, panel.Project.RCPDevicesList.Item(1));
				IParameter language = Parameter(display, 0);
				IOptionStruct options = ((IVariable_Enum)language.Variable).Option;
				ChooseSecond(display, 0);
				Assert.Equal(options[1].Key, language.Value);

				IParameter greeting = Parameter(display, 4);
				string initial = greeting.StringValue;
				Assert.Equal("", Edit(display, 4, "Hallo"));
				Assert.Equal("Hallo", greeting.StringValue);
				Edit(display, 4, "");
				Assert.Equal(((Parameter)greeting).DefaultStringValue, greeting.StringValue);
			}
		}

		[Fact]
		public void AParameterEditReportsAProjectChange()
		{
			using (Panel panel = new Panel())
			{
				GridParameterStandard keys = Show(panel, panel.Project.RCPDevicesList.Item(0));
				int changes = panel.Changes;
				ChooseSecond(keys, 0);
				Assert.Equal("Tastensperre", Parameter(keys, 0).Text);
				Assert.Equal(1L, Parameter(keys, 0).Value);
				Assert.True(panel.Changes > changes);
			}
		}

		private static int Column(GridMatrix matrix, string text)
		{
			for (int column = 0; column < matrix.ColumnsCount; column++)
			{
				IParameter parameter = matrix[0, column] == null ? null : matrix[0, column].Tag as IParameter;
				if (parameter != null && parameter.Text == text)
				{
					return column;
				}
			}
			throw new ArgumentException(text);
		}

		private static void MatrixMenu(GridMatrix matrix, int column, string handler)
		{
			typeof(GridMatrix).GetField("activeHeaderCell", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(matrix, column);
			Ui.Call(matrix, handler, null, EventArgs.Empty);
		}

		[Fact]
		public void ResetTimeProgramRestoresItsDefaultsAndItsColumn()
		{
			using (Panel panel = new Panel())
			{
				panel.Grid.SelectObject(panel.Channel(3, 1));
				GridMatrix matrix = Ui.Field<GridMatrix>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridMatrix");
				int first = Column(matrix, "Programm 1");
				int second = Column(matrix, "Programm 2");
				IParametersList one = ((IParameter)matrix[0, first].Tag).Parameters;
				IParametersList two = ((IParameter)matrix[0, second].Tag).Parameters;
				one.Item(2).Value = 96;
				one.Item(3).Value = 0;
				two.Item(3).Value = 0;
				matrix[4, first].Value = "Aus";

				MatrixMenu(matrix, first, "menuItemResetTimeSwitch_Click");
				Assert.Equal(31, one.Item(2).Value);
				Assert.Equal(1, one.Item(3).Value);
				Assert.Equal("Ein", matrix[4, first].Value);
				Assert.Equal(0, two.Item(3).Value);
			}
		}

		[Fact]
		public void InvertSceneSwapsOnAndOffAndKeepsUnchanged()
		{
			using (Panel panel = new Panel())
			{
				panel.Grid.SelectObject(panel.Channel(3, 0));
				GridMatrix matrix = Ui.Field<GridMatrix>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridMatrix");
				int scene = Column(matrix, "Szene 1");
				IParametersList outputs = ((IParameter)matrix[0, scene].Tag).Parameters;
				outputs.Item(0).Value = 0;
				outputs.Item(1).Value = 1;

				MatrixMenu(matrix, scene, "menuItemInvertSceneObjects_Click");
				Assert.Equal(new long[] { 1, 0, 2 }, new[] { outputs.Item(0).Value, outputs.Item(1).Value, outputs.Item(2).Value });
			}
		}

		[Fact]
		public void DeviceTextsComeFromTheLanguageChosenInTheDialog()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			InnerProject.askForLanguage = null;
			InnerProject.RCPSystemTexts = null;
			InnerProject.RCPSupports = new RCPSupports(8);
			try
			{
				RCPSystemTexts texts;
				using (Modal modal = new Modal(delegate (Form form)
				{
					ListBox list = Ui.Field<ListBox>(form, "cbLanguages");
					list.SelectedIndex = list.Items.IndexOf(new System.Globalization.CultureInfo("en-US").DisplayName);
					Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
					return DialogResult.OK;
				}))
				{
					texts = InnerProject.RCPSystemTexts;
					Assert.Single(modal.Seen);
				}
				Assert.Equal("en-US", texts.CultureName);
				Assert.NotEmpty(texts.SystemTextItems);
				Assert.Same(texts, InnerProject.RCPSystemTexts);
			}
			finally
			{
				InnerProject.RCPSystemTexts = null;
				InnerProject.RCPSupports = null;
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ResizedMatrixColumnKeepsItsWidthForTheNextView()
		{
			string file = System.IO.Path.GetTempPath() + "\\TimeSwitchMatrixColWidths.bin";
			System.IO.File.Delete(file);
			try
			{
				using (Panel panel = new Panel())
				{
					panel.Grid.SelectObject(panel.Channel(3, 1));
					GridMatrix matrix = Ui.Field<GridMatrix>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridMatrix");
					int first = Column(matrix, "Programm 1");
					matrix.Columns[first].Width = 123;
					object mouseUp = Activator.CreateInstance(typeof(SourceGrid2.PositionMouseEventArgs), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
						new object[] { matrix[0, first], new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) }, null);
					Ui.Call(matrix, "colHeader_Resized", matrix, mouseUp);
					Assert.True(System.IO.File.Exists(file));

					panel.Grid.SelectObject(panel.Channel(3, 0));
					panel.Grid.SelectObject(panel.Channel(3, 1));
					Assert.Equal(123, matrix.Columns[Column(matrix, "Programm 1")].Width);
				}
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}
	}
}
