/*
 * Tests for editing parameters in a panel's parameter view. Each test selects a device or channel
 * in the panel's grid, reaches the view's private standard or matrix grid through Ui.Field, and
 * drives its cells or menu handlers. A Modal stands by to answer the dialogs an edit opens, and
 * the tests then check what reached the IParameter objects. The small Given, Options, TimerFormat
 * and Picked classes supply parameters that the project itself lacks. Two tests change static
 * InnerProject state or a file in the temp folder, and they restore it in finally blocks.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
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
		internal static GridParameterStandard Show(Panel panel, object deviceOrChannel)
		{
			// Selecting comes first so that the view fills its grids for that object. Only then is
			// the private grid read.
			panel.Grid.SelectObject(deviceOrChannel);
			return Ui.Field<GridParameterStandard>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridParameterStandard");
		}

		private static IParameter Parameter(GridParameterStandard grid, int row)
		{
			// Each grid row carries its IParameter in the row item's Tag. The cast throws for a
			// row whose Tag holds something else.
			return (IParameter)grid.GetItem(row).Tag;
		}

		/// <summary>Types the text into the row's value cell and leaves it; returns the messages shown.</summary>
		internal static string Edit(GridParameterStandard grid, int row, string text)
		{
			// The value cell is always taken from the grid's last column.
			return Edit(grid, (Cell)grid[row, grid.ColumnsCount - 1], text);
		}

		/// <summary>The same for a cell whose editor may be open already.</summary>
		private static string Edit(GridParameterStandard grid, Cell cell, string text)
		{
			// Everything the Modal sees while the edit runs ends up in Seen. When no message
			// appears, the joined result is the empty string, which is what the tests assert for a
			// valid edit.
			using (Modal modal = new Modal(DialogResult.OK))
			{
				cell.StartEdit(new SourceGrid2.Position(cell.Row, cell.Column), text);
				// The editor is fetched after StartEdit so the text can also be put into the live
				// control, not only passed to StartEdit.
				Control editor = ((SourceGrid2.DataModels.EditorControlBase)cell.DataModel).GetEditorControl(grid.ScrollablePanel);
				NumericUpDown upDown = editor as NumericUpDown;
				if (upDown != null)
				{
					// A NumericUpDown takes a decimal, so the text must parse as one. Text such as
					// "x" makes decimal.Parse throw here.
					upDown.Value = decimal.Parse(text);
				}
				else if (editor is TextBox)
				{
					editor.Text = text;
				}
				// The first call passes false. If the cell is still editing afterwards, as it can
				// be when the value is refused, the call with true ends it anyway. That way the
				// grid is never left with an open editor for the next edit.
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
				// Row 2 of device 1 accepts 50, so no message appears and the parameter holds 50.
				Assert.Equal("", Edit(display, 2, "50"));
				Assert.Equal(50L, Convert.ToInt64(Parameter(display, 2).Value));

				// A value that is not a number brings up a message containing "Formatfehler". The
				// parameter then keeps its earlier value.
				Assert.Contains("Formatfehler", Edit(display, 3, "x"));
				Assert.Equal(300000000L, Convert.ToInt64(Parameter(display, 3).Value));

				GridParameterStandard climate = Show(panel, panel.Channel(2, 0));
				Assert.Contains("ungültige Uhrzeit", Edit(climate, 5, "25:00"));
				// Time values are stored as hours * 256 + minutes. The kept 5632 is therefore 22 *
				// 256 + 0, that is 22:00, and 21:30 is written as 21 * 256 + 30 = 5406.
				Assert.Equal(5632L, Convert.ToInt64(Parameter(climate, 5).Value));
				Assert.Equal("", Edit(climate, 5, "21:30"));
				Assert.Equal(21 * 256 + 30, Convert.ToInt64(Parameter(climate, 5).Value));
				// Entering 1000 in row 1 of the climate channel must show a message that mentions
				// "Float".
				Assert.Contains("Float", Edit(climate, 1, "1000"));
			}
		}

		/// <summary>A parameter as a catalogue may give it: its text, type, variable and rows.</summary>
		private sealed class Given : IParameter, IParametersList
		{
			/// <summary>
			/// The rows double as the parameter's own list, because Parameters returns this. That
			/// lets one Given serve as a matrix column whose cells are its rows. Value, StringValue
			/// and FloatValue are settable so a test can read back what a cell wrote.
			/// </summary>
			private readonly IParameter[] rows;

			public Given(string text, ParamType type, object variable, params IParameter[] rows)
			{
				Text = text;
				Type = type;
				Variable = variable;
				this.rows = rows;
			}

			public Guid ItemID { get { return Guid.Empty; } }
			public string Text { get; private set; }
			public ParamType Type { get; private set; }
			public long Value { get; set; }
			public string StringValue { get; set; }
			public float FloatValue { get; set; }
			public long Init { get { return 0; } }
			public int DisplayOrder { get { return 0; } }
			public bool Visible { get { return true; } }
			public object Variable { get; private set; }
			public IParametersList Parameters { get { return this; } }
			public IChannel Channel { get { return null; } }
			public IDevice Device { get { return null; } }
			public int Count { get { return rows.Length; } }
			public IParameter Item(int index) { return rows[index]; }
			public IEnumerator GetEnumerator() { return rows.GetEnumerator(); }
		}

		/// <summary>The options of a given parameter.</summary>
		private sealed class Options : IVariable_Enum, IOptionStruct
		{
			/// <summary>
			/// Both the enum variable and its option structure are this one object.
			/// IVariable_Enum.Option hands back the instance itself, and the indexer reads straight
			/// from this array.
			/// </summary>
			private readonly Option[] options;

			public Options(params Option[] options)
			{
				this.options = options;
			}

			IOptionStruct IVariable_Enum.Option { get { return this; } }
			public int Count { get { return options.Length; } }
			Option IOptionStruct.this[int index] { get { return options[index]; } }
		}

		/// <summary>The format of a given timer parameter.</summary>
		private sealed class TimerFormat : IVariable_Timer
		{
			public TimerFormat(string format)
			{
				// Only the format varies; the bounds are fixed at 0 and int.MaxValue.
				Format = format;
			}

			public int Min { get { return 0; } }
			public int Max { get { return int.MaxValue; } }
			public string Format { get; private set; }
		}

		/// <summary>The text a timer cell of the format shows for the value in microseconds.</summary>
		private static object Shown(string format, long value)
		{
			// The cell stands alone, without a grid. Its Tag is a Given whose Variable carries the
			// format, and the value is set only after the Tag.
			ParameterTimerCell cell = new ParameterTimerCell();
			cell.Tag = new Given("Zeit", ParamType.TIMER5, new TimerFormat(format));
			cell.SetInternalValue(value);
			return cell.Value;
		}

		[Fact]
		public void TimerCellsShowSecondsWithTheFormatsFractionDigits()
		{
			// 1500000 microseconds is 1.5 seconds, and "0.1s" gives one fraction digit, so the
			// cell shows "01.5". With "0.3s", 1045000 shows as "01.045", and the seconds are
			// padded to two digits.
			Assert.Equal("01.5", Shown("0.1s", 1500000));
			Assert.Equal("01.045", Shown("0.3s", 1045000));
		}

		/// <summary>Adds the parameter as the grid's last row; returns its row.</summary>
		private static int Append(GridParameterStandard grid, IParameter parameter)
		{
			// The insert starts at the index of the current last row. InsertParameter moves row by
			// ref to where the parameter landed, and that is the value returned.
			int row = grid.RowsCount - 1;
			grid.InsertParameter(parameter, ref row, 0);
			return row;
		}

		/// <summary>Chooses the second option in the row's value cell.</summary>
		internal static void ChooseSecond(GridParameterStandard grid, int row)
		{
			Cell cell = (Cell)grid[row, grid.ColumnsCount - 1];
			// Opening an option cell shows a form whose first control is a ListBox. The delegate
			// selects index 1 and closes the form with OK.
			using (new Modal(delegate (Form form)
			{
				((ListBox)form.Controls[0]).SelectedIndex = 1;
				return DialogResult.OK;
			}))
			{
				// The text is null because the choice is made in the list, not typed.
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
				// The value written is the key of the second option, not its position.
				Assert.Equal(options[1].Key, language.Value);

				IParameter greeting = Parameter(display, 4);
				string initial = greeting.StringValue;
				Assert.Equal("", Edit(display, 4, "Hallo"));
				Assert.Equal("Hallo", greeting.StringValue);
				// Clearing the text leaves the parameter with its default string rather than an
				// empty one.
				Edit(display, 4, "");
				Assert.Equal(((Parameter)greeting).DefaultStringValue, greeting.StringValue);
			}
		}

		[Fact]
		public void AnOptionWithoutTextIsShownAndChosenByItsKey()
		{
			using (Panel panel = new Panel())
			{
				GridParameterStandard display = Show(panel, panel.Project.RCPDevicesList.Item(1));
				Given mode = new Given("Modus", ParamType.OPTION, new Options(new Option(0, "aus"), new Option(7, null)));
				int row = Append(display, mode);
				ChooseSecond(display, row);
				// The option with key 7 has no text, yet choosing it still writes 7. The cell then
				// shows the key, "7", as its text.
				Assert.Equal(7L, mode.Value);
				Assert.Equal("7", display[row, display.ColumnsCount - 1].Value);
			}
		}

		[Fact]
		public void AnOptionCellWithoutOptionsOpensAnEmptyList()
		{
			using (Panel panel = new Panel())
			{
				GridParameterStandard display = Show(panel, panel.Project.RCPDevicesList.Item(1));
				int row = Append(display, new Given("Modus", ParamType.OPTION, new Options()));
				Cell cell = (Cell)display[row, display.ColumnsCount - 1];
				using (Modal modal = new Modal(DialogResult.OK))
				{
					cell.StartEdit(new SourceGrid2.Position(row, display.ColumnsCount - 1), null);
					// Even with no options, exactly one dialog opens, and it has an empty list.
					Assert.Single(modal.Seen);
				}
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
				// On device 0, row 0 is "Tastensperre", and its second option writes the value 1.
				Assert.Equal(1L, Parameter(keys, 0).Value);
				// The panel counts project changes, and the edit must raise that count.
				Assert.True(panel.Changes > changes);
			}
		}

		[Fact]
		public void AnEmptyDeviceListLeavesTheParameterViewEmpty()
		{
			using (Panel panel = new Panel())
			{
				panel.View.Devices = new DevicesList();
				// With no devices, both the panel grid and the parameter grid are left with no
				// rows.
				Assert.Equal(0, panel.Grid.RowsCount);
				Assert.Equal(0, Ui.Field<GridParameterStandard>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridParameterStandard").RowsCount);
			}
		}

		[Fact]
		public void TheChannelNameCellRenamesTheChannel()
		{
			using (Panel panel = new Panel())
			{
				IChannel channel = panel.Channel(1, 0);
				GridParameterStandard message = Show(panel, channel);
				Assert.Equal("Kanalname", Parameter(message, 0).Text);
				Assert.Equal("", Edit(message, 0, "Fenster"));
				Assert.Equal("Fenster", Parameter(message, 0).StringValue);
				Assert.Equal("Fenster", channel.Name);
				// The channel's name shows in the panel grid one column to the right of the row's
				// level, and it follows the edit.
				Assert.Equal("Fenster", panel.Grid[panel.Row(channel), panel.Grid.GetItem(panel.Row(channel)).Level + 1].Value);
			}
		}

		private static int Column(GridMatrix matrix, string text)
		{
			for (int column = 0; column < matrix.ColumnsCount; column++)
			{
				// Only row 0, the header, is searched. Null cells and tags that are not parameters
				// are skipped.
				IParameter parameter = matrix[0, column] == null ? null : matrix[0, column].Tag as IParameter;
				if (parameter != null && parameter.Text == text)
				{
					return column;
				}
			}
			// A missing column throws with its text, so a renamed header fails the test at once.
			throw new ArgumentException(text);
		}

		/// <summary>Shows the channel of the scenes and times device; returns its matrix.</summary>
		private static GridMatrix Matrix(Panel panel, int channel)
		{
			// Device 3's channel 0 shows the scenes and channel 1 the time programs, both in the
			// matrix grid.
			panel.Grid.SelectObject(panel.Channel(3, channel));
			return Ui.Field<GridMatrix>(Ui.Field<Parameters>(panel.View, "parameterView"), "gridMatrix");
		}

		/// <summary>The parameters of the matrix column.</summary>
		private static IParametersList Cells(GridMatrix matrix, int column)
		{
			return ((IParameter)matrix[0, column].Tag).Parameters;
		}

		private static void MatrixMenu(GridMatrix matrix, int column, string handler)
		{
			// This sets the private field a header click would set, then calls the menu handler
			// directly, so no menu is ever shown.
			typeof(GridMatrix).GetField("activeHeaderCell", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(matrix, column);
			Ui.Call(matrix, handler, null, EventArgs.Empty);
		}

		[Fact]
		public void MatrixColumnsStartAfterTheEditorColumnWhenTheLastRowIsText()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 1);
				IParametersList rows = ((IParameter)matrix[0, 0].Tag).Parameters;
				IParametersList first = Cells(matrix, Column(matrix, "Programm 1"));
				// The command row with its editor, then the text row "Schaltzeiten".
				IParameter command = rows.Item(3);
				Given times = new Given("Zeitprogramme", ParamType.MATRIX, null,
					new Given("Zeitprogramm", ParamType.MatrixTimeSwitch, null, command, rows.Item(0)),
					new Given("Programm 1", ParamType.MatrixTimeSwitch, null, first.Item(3), first.Item(0)));
				// Clearing the matrix first means that only the built two-column parameter fills
				// it.
				matrix.Redim(0, 0);
				int row = -1;
				matrix.InsertParameter(times, ref row, 0);
				// Column 0 holds the row texts and column 1 the command's editor. The first
				// program therefore starts at column 2.
				Assert.Equal(2, Column(matrix, "Programm 1"));
				Assert.Same(command, matrix[1, 1].Tag);
			}
		}

		[Fact]
		public void ResetTimeProgramRestoresItsDefaultsAndItsColumn()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 1);
				int first = Column(matrix, "Programm 1");
				IParametersList one = Cells(matrix, first);
				IParametersList two = Cells(matrix, Column(matrix, "Programm 2"));
				// The first program's cells are set away from their defaults, and the second
				// program's third cell is set to 0 as well.
				one.Item(2).Value = 96;
				one.Item(3).Value = 0;
				two.Item(3).Value = 0;
				matrix[4, first].Value = "Aus";

				MatrixMenu(matrix, first, "menuItemResetTimeSwitch_Click");
				Assert.Equal(31, one.Item(2).Value);
				Assert.Equal(1, one.Item(3).Value);
				Assert.Equal("Ein", matrix[4, first].Value);
				// A reset touches only the active column, so the second program keeps its 0.
				Assert.Equal(0, two.Item(3).Value);
			}
		}

		[Fact]
		public void InvertSceneSwapsOnAndOffAndKeepsUnchanged()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 0);
				int scene = Column(matrix, "Szene 1");
				IParametersList outputs = Cells(matrix, scene);
				outputs.Item(0).Value = 0;
				outputs.Item(1).Value = 1;

				MatrixMenu(matrix, scene, "menuItemInvertSceneObjects_Click");
				// 0 and 1 swap, while the third output keeps its value 2.
				Assert.Equal(new long[] { 1, 0, 2 }, new[] { outputs.Item(0).Value, outputs.Item(1).Value, outputs.Item(2).Value });
			}
		}

		[Fact]
		public void ASceneIsRenamedInItsHeader()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 0);
				int scene = Column(matrix, "Szene 4");
				// PositionEventArgs has no public constructor, so it is built through reflection
				// with NonPublic.
				object click = Activator.CreateInstance(typeof(SourceGrid2.PositionEventArgs), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
					new object[] { matrix[0, scene] }, null);
				Ui.Call(matrix, "colHeader_Click", matrix, click);
				// The header click has already opened the editor, so this uses the Edit overload
				// that takes the cell.
				Assert.Equal("", Edit(matrix, (Cell)matrix[0, scene], "Abend"));
				Assert.Equal("Abend", ((IParameter)matrix[0, scene].Tag).StringValue);
				Assert.Equal("Abend", matrix[0, scene].Value);
			}
		}

		[Fact]
		public void PastingASceneCopiesItsValues()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 0);
				int first = Column(matrix, "Szene 1");
				int second = Column(matrix, "Szene 2");
				Cells(matrix, first).Item(0).Value = 1;
				Cells(matrix, first).Item(1).Value = 0;

				MatrixMenu(matrix, first, "menuItemCopyScene_Click");
				MatrixMenu(matrix, second, "menuItemInsertScene_Click");
				IParametersList two = Cells(matrix, second);
				// After the copy and the insert, scene 2 holds scene 1's 1 and 0 in its first two
				// outputs, and the remaining two outputs read 2.
				Assert.Equal(new long[] { 1, 0, 2, 2 }, new[] { two.Item(0).Value, two.Item(1).Value, two.Item(2).Value, two.Item(3).Value });
				// The matrix cell for the copied value 1 shows "Ein".
				Assert.Equal("Ein", matrix[1, second].Value);
			}
		}

		/// <summary>Parameters taken from other lists.</summary>
		private sealed class Picked : IParametersList
		{
			/// <summary>
			/// The list holds the given parameters themselves, which may come from different lists.
			/// </summary>
			private readonly IParameter[] parameters;

			public Picked(params IParameter[] parameters)
			{
				this.parameters = parameters;
			}

			public int Count
			{
				get { return parameters.Length; }
			}

			public IParameter Item(int index)
			{
				return parameters[index];
			}

			public System.Collections.IEnumerator GetEnumerator()
			{
				return parameters.GetEnumerator();
			}
		}

		[Fact]
		public void CopyingValuesEndsWhenAParameterHasNoCounterpart()
		{
			using (Panel panel = new Panel())
			{
				GridMatrix matrix = Matrix(panel, 0);
				IParametersList two = Cells(matrix, Column(matrix, "Szene 2"));
				// Output 1 of scene 1 has its counterpart in scene 2, output 1 of the actuator types
				// has none there. The values are equal, so the copy changes nothing while it runs on
				// a thread of its own.
				IParametersList reference = new Picked(Cells(matrix, Column(matrix, "Szene 1")).Item(0), Cells(matrix, Column(matrix, "Aktortyp")).Item(0));
				// The copy runs on its own thread, so a copy that never ends fails the join
				// instead of hanging the test run.
				Thread copy = new Thread(() => MELMENEX.rcp.Controls.Utilities.SetParameterValues(two, reference));
				// As a background thread, it cannot keep the process alive if it never ends.
				copy.IsBackground = true;
				copy.Start();
				Assert.True(copy.Join(TimeSpan.FromSeconds(30)), "The copy did not end.");
			}
		}

		[Fact]
		public void DeviceTextsComeFromTheLanguageChosenInTheDialog()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The static fields are cleared so that reading RCPSystemTexts has to ask for a
			// language again.
			InnerProject.askForLanguage = null;
			InnerProject.RCPSystemTexts = null;
			InnerProject.RCPSupports = new RCPSupports(8);
			try
			{
				RCPSystemTexts texts;
				using (Modal modal = new Modal(delegate (Form form)
				{
					ListBox list = Ui.Field<ListBox>(form, "cbLanguages");
					// The language is found by the display name of en-US. The OK handler is then
					// called directly, as a button click would do.
					list.SelectedIndex = list.Items.IndexOf(new System.Globalization.CultureInfo("en-US").DisplayName);
					Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
					return DialogResult.OK;
				}))
				{
					// This read happens inside the Modal's using block, because that is when the
					// dialog opens.
					texts = InnerProject.RCPSystemTexts;
					Assert.Single(modal.Seen);
				}
				Assert.Equal("en-US", texts.CultureName);
				Assert.NotEmpty(texts.SystemTextItems);
				// A second read returns the same object, so the texts are loaded once and kept.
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
			// The file is deleted before the test so that an earlier run's widths cannot satisfy
			// the assertions.
			System.IO.File.Delete(file);
			try
			{
				using (Panel panel = new Panel())
				{
					GridMatrix matrix = Matrix(panel, 1);
					int first = Column(matrix, "Programm 1");
					matrix.Columns[first].Width = 123;
					object mouseUp = Activator.CreateInstance(typeof(SourceGrid2.PositionMouseEventArgs), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
						new object[] { matrix[0, first], new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) }, null);
					// Calling the header's resize handler is what writes the widths to the file.
					Ui.Call(matrix, "colHeader_Resized", matrix, mouseUp);
					Assert.True(System.IO.File.Exists(file));

					// Switching to the scenes channel and back rebuilds the matrix. The width of
					// 123 must come back from the saved widths.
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
