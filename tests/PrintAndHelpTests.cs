/*
 * Drives MainForm's print, printer-settings and help handlers by calling its non-public members
 * through reflection, on a window that NewWindow builds from a PlugInData primed as the host would
 * prime it. The print tests swap in a PrintDocument with a PreviewPrintController, so no printer
 * is used and the pages can be counted. The report file is read while printing starts, because the
 * files it writes are expected to be gone afterwards. The help test replaces the viewer through
 * MONO_HELP_VIEWER with a shell script that records the path it was given, then polls for that
 * record.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.RCPData;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The configuration report, the printer settings and the help (File › Print, File › Printer
	/// settings, Help › Topics).
	/// </summary>
	public class PrintAndHelpTests
	{
		/// <summary>
		/// The report file, the drawn images and the help folder are all looked up next to the
		/// assembly that holds MainForm.
		/// </summary>
		private static readonly string ProgramDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

		private static MainForm NewWindow()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			host.SetPlugInVersion("ETS3 PROFESSIONAL");
			host.SetLanguageId(1033);
			host.SetArtNumber("6936/30M");
			host.SetRoomName("Living room");
			host.SetDeviceAddress("1.1.1");
			host.SetProjectName("House");
			host.SetGroupAddressLevel(3);
			// ForceUpdate is switched off and the UI culture set to 1033 before MainForm is built,
			// so its texts are English; the PlugInData is assigned only after construction.
			InnerProject.ForceUpdate = false;
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(1033);
			MainForm form = new MainForm();
			form.PlugInData = plugInData;
			return form;
		}

		private static object Call(MainForm form, string method, params object[] args)
		{
			// Finds a non-public instance method by name and returns what it returns (null for
			// void); a misspelt name leaves GetMethod null, and the Invoke then throws
			// NullReferenceException.
			return typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
		}

		private static void SetField(MainForm form, string field, object value)
		{
			typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
		}

		[Fact]
		public void ReportListsDevicesParametersChannelsObjectsAndLinksAndDrawsPictures()
		{
			MainForm form = NewWindow();
			IDevice device = form.InnerProject.RCPDevicesList.Item(0);
			string report = null;
			int pages = 0;
			PrintDocument document = new PrintDocument();
			document.PrintController = new PreviewPrintController();
			// The report file is read at BeginPrint, while it still exists; after printing it is
			// expected to be deleted.
			document.BeginPrint += delegate { report = File.ReadAllText(Path.Combine(ProgramDir, "print.txt")); };
			// The page count comes from the preview pages that exist once printing has ended.
			document.EndPrint += delegate(object sender, PrintEventArgs e) { pages = ((PreviewPrintController)document.PrintController).GetPreviewPageInfo().Length; };
			SetField(form, "printDocument", document);

			Call(form, "mainMenuPrint_Click", null, EventArgs.Empty);

			// Newlines in the first device's text become spaces, and the report must begin with
			// that line.
			Assert.StartsWith(device.TextItem.Replace("\n", " "), report);
			Assert.Contains("  Parameters:", report);
			Assert.Contains("  Channels:", report);
			Assert.Contains("      Objects:", report);
			// "_#File:" marks a report line that points at a drawn image file.
			Assert.Contains("_#File:", report);
			Assert.True(pages > 1);
			// The temporary report and image files must have been removed by the time printing
			// returns.
			Assert.False(File.Exists(Path.Combine(ProgramDir, "print.txt")));
			Assert.False(File.Exists(Path.Combine(ProgramDir, "image1.bmp")));
		}

		[Fact]
		public void ReportDrawsTheUserSymbolTheParameterHolds()
		{
			MainForm form = NewWindow();
			string symbols = Path.Combine(MELMENEX.pp.Utilities.Utilities.CurrentDir, RCPInit.PathOfSymbolFiles);
			Directory.CreateDirectory(symbols);
			try
			{
				SymbolAndFontTests.WriteBitmap(Path.Combine(symbols, "s1_11111111-2222-3333-4444-555555555555.bmp"), Color.Black);
				// True here means the import changed the symbol set.
				Assert.True(InnerProject.RCPUserBitmaps.SymbolManagement());
				// "Startbild" of the display device takes the imported symbol, index 2.
				IParameter logo = form.InnerProject.RCPDevicesList.Item(1).Parameters.Item(5);
				Assert.Equal(MELMENEX.pp.PDBEnums.ParamType.USER_BITMAP, logo.Type);
				logo.Value = 2;

				string line = (string)Call(form, "GetParameterValueAsString", logo);
				// "_#File:" is 7 characters long, so adding 7 to its index skips the marker and
				// leaves just the path.
				string file = line.Substring(line.IndexOf("_#File:") + 7);
				using (Bitmap drawn = new Bitmap(file))
				{
					// The top-left pixel must be the black of the symbol file written above.
					Assert.Equal(Color.Black.ToArgb(), drawn.GetPixel(0, 0).ToArgb());
				}
				File.Delete(file);
			}
			finally
			{
				Directory.Delete(symbols, true);
				// The static bitmaps are dropped so the next user builds them from an empty
				// folder.
				InnerProject.RCPUserBitmaps = null;
			}
		}

		[Fact]
		public void PrinterAndMarginsAreKeptForTheNextStart()
		{
			MainForm form = NewWindow();
			PrintDocument document = new PrintDocument();
			document.PrinterSettings.PrinterName = "PDF";
			SetField(form, "printDocument", document);
			Views.Panel.WriteRegistry();
			// Margins takes left, right, top, bottom, so (10, 20, 30, 40) is expected to read back
			// as "PDF,10,30,20,40", that is name, left, top, right, bottom.
			Call(form, "WritePrinterSettingToRegistry", new Margins(10, 20, 30, 40));

			// A second, fresh window reads the value, so the settings must persist beyond the form
			// that wrote them.
			Assert.Equal("PDF,10,30,20,40", Call(NewWindow(), "ReadPrinterSettingFromRegistry"));
		}

		[Fact]
		public void HelpOpensTheFileOfTheUICultureInTheViewer()
		{
			string viewer = Path.Combine(Path.GetTempPath(), "viewer.sh");
			string opened = Path.Combine(Path.GetTempPath(), "viewer.txt");
			// The script writes to a .tmp file and then moves it, so the poll below never reads a
			// half-written path.
			File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + opened + ".tmp && mv " + opened + ".tmp " + opened + "\n");
			// A result left by an earlier run would end the wait at once.
			File.Delete(opened);
			System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
			MainForm form = NewWindow();
			// The culture is switched to German after NewWindow (which set 1033), so the German
			// help file must be chosen; it is restored in the finally block.
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(1031);
			try
			{
				Call(form, "InitHelpProvider");
				Call(form, "mainMenuTopics_Click", null, EventArgs.Empty);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(1033);
			}
			// Waits up to 300 × 100 ms, which is 30 seconds, for the viewer script to run.
			for (int i = 0; i < 300 && !File.Exists(opened); i++)
			{
				System.Threading.Thread.Sleep(100);
			}
			// The path may arrive quoted, so quotes and whitespace are trimmed.
			string file = File.ReadAllText(opened).Trim().Trim('"');
			Assert.Equal(Path.Combine(ProgramDir, "on_hilfe", "Help_de-DE.chm"), file);
			Assert.True(File.Exists(file));
		}
	}
}
