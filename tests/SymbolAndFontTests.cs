/*
 * Exercises the import and compiling of user symbols, the copying of pictures, the text pool, the
 * font and the system texts of panels of code 7 and more, mostly through InnerProject's static
 * members. Tests that depend on those statics run inside WithGermanTexts, which clears them so the
 * program builds them again with a chooser that always answers German, and clears them again
 * afterwards. Folders under Utilities.CurrentDir are created for each test and deleted whole in
 * finally blocks. The panel tests use Panel, ParameterTests and Modal to work the grid as a user
 * would.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPTypes;
using MELMENEX.rcp.Tests.Views;
using RcpSymbolsDLL;
using Xunit;
using Panel = MELMENEX.rcp.Tests.Views.Panel;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// User symbols, pictures, system texts and the font of panels of code 7 and more.
	/// </summary>
	public class SymbolAndFontTests
	{
		/// <summary>
		/// Always answers "de-DE" and reports every language as installed, so no language dialog
		/// appears.
		/// </summary>
		internal class German : IAskForLanguage
		{
			public string SelectLanguage() { return "de-DE"; }
			public bool IsLanguageInstalled(string cultureName) { return true; }
		}

		/// <summary>
		/// Writes a 128 × 128 BMP filled with one colour; PrintAndHelpTests uses it as well.
		/// </summary>
		internal static void WriteBitmap(string file, Color color)
		{
			using (Bitmap bitmap = new Bitmap(128, 128))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(color);
				}
				bitmap.Save(file, ImageFormat.Bmp);
			}
		}

		[Fact]
		public void SymbolsOfTheFolderAreImportedWithIndicesAndDroppedWithTheirFile()
		{
			string symbols = Path.Combine(Utilities.CurrentDir, RCPInit.PathOfSymbolFiles);
			string pictures = Path.Combine(Utilities.CurrentDir, RCPInit.PathOfPictureFiles);
			Directory.CreateDirectory(symbols);
			Directory.CreateDirectory(pictures);
			string first = "11111111-2222-3333-4444-555555555555.bmp";
			string second = "aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee.bmp";
			try
			{
				WriteBitmap(Path.Combine(symbols, "s1_" + first), Color.Black);
				WriteBitmap(Path.Combine(symbols, "s1_" + second), Color.White);
				WriteBitmap(Path.Combine(pictures, "screen.bmp"), Color.Gray);
				// A fresh RCPUserBitmaps over its own SymbolManagement, independent of
				// InnerProject's static one.
				RCPUserBitmaps bitmaps = new RCPUserBitmaps(new SymbolManagement());

				Assert.True(bitmaps.SymbolManagement());
				UserSymbol[] imported = bitmaps.UserSymbols;
				// The first entry has index SymbolValueRangeMin; the two files follow with indices
				// 2 and 3.
				Assert.Equal(new[] { RCPInit.SymbolValueRangeMin, (ushort)2, (ushort)3 }, Array.ConvertAll(imported, s => s.Index));
				// FileName holds the name without the "s1_" prefix.
				Assert.Equal(first, imported[1].FileName);
				// The first byte of the big image is 0xFF for the black file and 0 for the white
				// one.
				Assert.Equal(0xFF, imported[1].BigImage[0]);
				Assert.Equal(0, imported[2].BigImage[0]);
				// With no change in the folder, a second run reports false.
				Assert.False(bitmaps.SymbolManagement());

				File.Delete(Path.Combine(symbols, "s1_" + first));
				Assert.True(bitmaps.SymbolManagement());
				// The remaining symbol keeps index 3, so deleting a file does not renumber the
				// others.
				Assert.Equal(new[] { RCPInit.SymbolValueRangeMin, (ushort)3 }, Array.ConvertAll(bitmaps.UserSymbols, s => s.Index));

				// With a picture in the folder this call must only run without throwing; nothing
				// is asserted.
				RCPPictures.PictureManagement();
			}
			finally
			{
				Directory.Delete(symbols, true);
				Directory.Delete(pictures, true);
			}
		}

		[Fact]
		public void LibraryReadsTheSymbolNameToItsEnd()
		{
			string folder = Path.Combine(Path.GetTempPath(), "symbols" + Guid.NewGuid().ToString("N"));
			string name = "11111111-2222-3333-4444-555555555555.bmp";
			UserSymbol[] symbols = { new UserSymbol(null, null, 1, UserSymbolType.user), new UserSymbol(null, name, 2, UserSymbolType.user) };
			string[] imported, deleted;
			// The buffer still holds a longer name the library was given before.
			IntPtr buffer = Marshal.StringToHGlobalUni(new string('x', 260));
			Directory.CreateDirectory(folder);
			try
			{
				Assert.True(new CRcpSymbolsDLL().SymbolManagement(99, folder, symbols, out imported, out deleted));
				int bitmap;
				Assert.True(CRcpSymbolsDLL.QueryUserSymbol(0, out bitmap, buffer, 261));
				// Reading back exactly the name shows the library ended the string there, leaving
				// none of the older 'x' characters after it.
				Assert.Equal(name, Marshal.PtrToStringUni(buffer));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void PicturesGoIntoAReadOnlyCardFolder()
		{
			string pictures = Path.Combine(Utilities.CurrentDir, RCPInit.PathOfPictureFiles);
			string card = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(pictures);
			Directory.CreateDirectory(Path.Combine(card, RCPInit.PathOfPictureFilesOnSDCard));
			WriteBitmap(Path.Combine(pictures, "screen.bmp"), Color.Gray);
			DirectoryInfo folder = new DirectoryInfo(card);
			// The card folder is made read-only before copying; the attribute is removed again in
			// finally so the folder can be deleted.
			folder.Attributes |= FileAttributes.ReadOnly;
			// CopyPicture is run with the static supports of code 8, which are cleared in finally.
			InnerProject.RCPSupports = new RCPSupports(8);
			try
			{
				RCPPictures.CopyPicture(card);
				Assert.True(File.Exists(Path.Combine(card, RCPInit.PathOfPictureFilesOnSDCard, "screen.bmp")));
			}
			finally
			{
				InnerProject.RCPSupports = null;
				folder.Attributes &= ~FileAttributes.ReadOnly;
				Directory.Delete(card, true);
				Directory.Delete(pictures, true);
			}
		}

		[Fact]
		public void UsedSymbolsCompileToTheirIndexAndBothImages()
		{
			UserSymbol symbol = new UserSymbol(null, null, 5, UserSymbolType.user);
			byte[] block = new SymbolManagement().CompileSymbols(0x1000, new[] { symbol, symbol });

			// Each entry is one index byte followed by both images, so two entries give 2 × (1 +
			// big + small) bytes.
			int size = 1 + symbol.BigImage.Length + symbol.SmallImage.Length;
			Assert.Equal(2 * size, block.Length);
			Assert.Equal(5, block[0]);
			// The second entry starts exactly at size, again with index 5.
			Assert.Equal(5, block[size]);
			// No symbols compile to null rather than an empty block.
			Assert.Null(new SymbolManagement().CompileSymbols(0x1000, new UserSymbol[0]));
		}

		[Fact]
		public void TextPoolCountsEachCharacterOnceAndKeepsSystemCharacters()
		{
			RCPTextPool pool = new RCPTextPool();
			Assert.True(pool.AddCharacter('a', false));
			// A character already in the pool is still accepted and is not listed twice.
			Assert.True(pool.AddCharacter('a', true));
			Assert.True(pool.AddCharacter('b', true));
			Assert.Equal(new[] { 'a', 'b' }, pool.CharList);

			pool.RemoveProjectedCharacters();
			// 'b' was added only as a projected character and is removed, while 'a' was also added
			// as a system character (false) and stays.
			Assert.Equal(new[] { 'a' }, pool.CharList);
			pool.RemoveProjectedCharacter('a');
			// Removing 'a' as projected leaves it in place, so the count stays 1.
			Assert.Equal(1u, pool.Count);

			for (char c = 'c'; pool.Count < RCPInit.MaximumOfCharacters; c++)
			{
				Assert.True(pool.AddCharacter(c, true));
			}
			// Once the pool holds MaximumOfCharacters, a new character is refused, yet one already
			// present is still accepted.
			Assert.False(pool.AddCharacter('\u20ac', true));
			Assert.True(pool.AddCharacter('a', true));
		}

		/// <summary>
		/// Makes the program build its supports, device texts, font and symbols anew, asking the
		/// language of the device texts there.
		/// </summary>
		internal static void Renew(IAskForLanguage language)
		{
			// Sets the language chooser and clears the four statics, so the program builds them
			// again on next use.
			InnerProject.askForLanguage = language;
			InnerProject.RCPSupports = null;
			InnerProject.RCPSystemTexts = null;
			InnerProject.RCPFont = null;
			InnerProject.RCPUserBitmaps = null;
		}

		/// <summary>Runs the code with German device texts, and renews the program's state after.</summary>
		private static void WithGermanTexts(System.Action code)
		{
			// The thread's culture is saved here and put back after Renew(null).
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Renew(new German());
			try
			{
				code();
			}
			finally
			{
				Renew(null);
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void UnicodePanelProjectIsSavedAndReadBackWithItsTexts()
		{
			WithGermanTexts(delegate
			{
				// As SaveBlob keeps it: the project with its symbols, texts and font.
				InnerProject project = InnerProject.GetProjectData("ETS3 PROFESSIONAL", null, 7);
				Assert.NotEmpty(InnerProject.RCPUserBitmaps.UserSymbols);
				// The euro sign is added to the font before saving, so the pool read back must
				// still hold it.
				Assert.True(InnerProject.RCPFont.AddString("\u20ac"));
				int texts = InnerProject.RCPSystemTexts.SystemTextItems.Length;
				MemoryStream blob = new MemoryStream();
				new BinaryFormatter().Serialize(blob, project);

				// The system texts are cleared, so loading must rebuild them from the blob: German
				// culture, the same count and the euro sign.
				InnerProject.RCPSystemTexts = null;
				InnerProject loaded = InnerProject.GetProjectData("ETS3 PROFESSIONAL", new SqlBinary(blob.ToArray()), 7);
				Assert.Equal(project.RCPDevicesList.Count, loaded.RCPDevicesList.Count);
				Assert.Equal("de-DE", InnerProject.RCPSystemTexts.CultureName);
				Assert.Equal(texts, InnerProject.RCPSystemTexts.SystemTextItems.Length);
				Assert.Contains('\u20ac', InnerProject.RCPSystemTexts.CharPool.CharList);
			});
		}

		[Fact]
		public void UserSymbolChosenInTheGridSetsTheParameter()
		{
			WithImportedSymbol(delegate (Panel panel)
			{
				// "Startbild" of the display device.
				MELMENEX.rcp.Controls.GridParameterStandard display = ParameterTests.Show(panel, panel.Project.RCPDevicesList.Item(1));
				// The parameter sits in the Tag of the last cell of row 5.
				IParameter logo = (IParameter)display[5, display.ColumnsCount - 1].Tag;
				// The second entry in the list is UserSymbols[1], the symbol imported from the
				// folder.
				ParameterTests.ChooseSecond(display, 5);
				ushort chosen = InnerProject.RCPUserBitmaps.UserSymbols[1].Index;
				Assert.Equal(chosen, logo.Value);
				// The compiled symbol block begins with the chosen symbol's index byte.
				Assert.Equal(chosen, InnerProject.RCPUserBitmaps.Compile(0x1000)[0]);
			});
		}

		/// <summary>A panel of code 7 with German texts and one imported black symbol.</summary>
		private static void WithImportedSymbol(System.Action<Panel> code)
		{
			string symbols = Path.Combine(Utilities.CurrentDir, RCPInit.PathOfSymbolFiles);
			// The folder is created outside WithGermanTexts and deleted inside it, after the panel
			// is disposed.
			Directory.CreateDirectory(symbols);
			WithGermanTexts(delegate
			{
				try
				{
					WriteBitmap(Path.Combine(symbols, "s1_11111111-2222-3333-4444-555555555555.bmp"), Color.Black);
					using (Panel panel = new Panel(7))
					{
						// The black symbol written above must be imported, so this reports a
						// change.
						Assert.True(InnerProject.RCPUserBitmaps.SymbolManagement());
						code(panel);
					}
				}
				finally
				{
					Directory.Delete(symbols, true);
				}
			});
		}

		[Fact]
		public void ATextTheFullFontRefusesKeepsTheOldTextInTheFont()
		{
			WithGermanTexts(delegate
			{
				using (Panel panel = new Panel(7))
				{
					// "Begrüßungstext" of the display device; another text uses the same character.
					MELMENEX.rcp.Controls.GridParameterStandard display = ParameterTests.Show(panel, panel.Project.RCPDevicesList.Item(1));
					// Edit is expected to return an empty string for this text.
					Assert.Equal("", ParameterTests.Edit(display, 4, "\u263a"));
					// Adds a second use of the same character.
					Assert.True(InnerProject.RCPFont.AddString("\u263a"));
					RCPTextPool pool = InnerProject.RCPSystemTexts.CharPool;
					// Fills the pool from U+4E00 upward until it holds MaximumOfCharacters.
					for (char c = '\u4e00'; pool.Count < RCPInit.MaximumOfCharacters; c++)
					{
						Assert.True(pool.AddCharacter(c, true));
					}

					// The snowman cannot fit into the full pool, so the edit is refused and the
					// cell keeps the old text.
					ParameterTests.Edit(display, 4, "\u263a\u2603");
					Assert.Equal("\u263a", display[4, display.ColumnsCount - 1].Value);
					InnerProject.RCPFont.RemoveString("\u263a");
					// The parameter's text still uses the character, so removing one use leaves it
					// in the pool.
					Assert.Contains('\u263a', pool.CharList);
				}
			});
		}

		[Fact]
		public void AnotherApplicationTakesTheChannelsTextOutOfTheFont()
		{
			WithGermanTexts(delegate
			{
				using (Panel panel = new Panel(7))
				{
					// Every tree row is expanded so that the channel has a grid row to focus.
					panel.View.ExpandAll();
					// "Meldung 1" of the display device, a channel without sub-channels.
					IChannel channel = panel.Channel(1, 0);
					foreach (IParameter parameter in channel.Application.Parameters)
					{
						if (parameter.Type == MELMENEX.pp.PDBEnums.ParamType.ptUTF8_EditText)
						{
							// Each UTF-8 text of the channel gets Ж, and each one is added to the
							// font.
							parameter.StringValue = "\u0416";
							Assert.True(InnerProject.RCPFont.AddString("\u0416"));
						}
					}
					Assert.Contains('\u0416', InnerProject.RCPSystemTexts.CharPool.CharList);
					string other = channel.Applications.Item(1).Name;
					// Modal answers the application dialog: it picks the other application in its
					// list box and returns OK.
					using (new Modal(delegate (System.Windows.Forms.Form form)
					{
						System.Windows.Forms.ListBox list = (System.Windows.Forms.ListBox)form.Controls[0];
						list.SelectedIndex = list.Items.IndexOf(other);
						return System.Windows.Forms.DialogResult.OK;
					}))
					{
						// Focusing the channel's last cell opens that dialog.
						panel.Grid[panel.Row(channel), panel.Grid.ColumnsCount - 1].Focus();
					}
					Assert.Equal(other, channel.Application.Name);
					// Switching application takes the old texts' Ж out of the pool.
					Assert.DoesNotContain('\u0416', InnerProject.RCPSystemTexts.CharPool.CharList);
				}
			});
		}

		[Fact]
		public void ChannelWithoutTheSourcesApplicationKeepsItsSymbolsUse()
		{
			WithImportedSymbol(delegate (Panel panel)
			{
				// "Eigenes Symbol" of the first message channel of the display device.
				IChannel message = panel.Channel(1, 0);
				MELMENEX.rcp.Controls.GridParameterStandard grid = ParameterTests.Show(panel, message);
				int row = 0;
				// Steps down the rows to the first parameter of type Users.
				while (((IParameter)grid.GetItem(row).Tag).Type != MELMENEX.pp.PDBEnums.ParamType.Users)
				{
					row++;
				}
				ParameterTests.ChooseSecond(grid, row);
				UserSymbol chosen = InnerProject.RCPUserBitmaps.UserSymbols[1];
				// Choosing the symbol gives it one reference.
				Assert.Equal(1, chosen.ReferenceCount);

				// A message channel has no switching application to take from a key.
				Assert.False(MELMENEX.rcp.Controls.Utilities.SetApplication(message, panel.Channel(0, 0)));
				Assert.Equal("Textanzeige", message.Application.Name);
				// The refused change keeps the application and leaves the symbol's reference count
				// at 1.
				Assert.Equal(1, chosen.ReferenceCount);
			});
		}

		[Fact]
		public void FontFollowsTheTextsAndCompilesTheirCharacters()
		{
			RCPSystemTexts systemTexts = new RCPSystemTexts(new German());
			RCPFont font = new RCPFont(systemTexts);
			int changes = 0;
			// Counts Changed events to show that one string fires one event.
			font.Changed += delegate { changes++; };
			uint free = font.FreeNumberOfCharacters;

			Assert.True(font.AddString("\u20acqjv"));
			// The four new characters take four places, and the whole string raises Changed only
			// once.
			Assert.Equal(free - 4, font.FreeNumberOfCharacters);
			Assert.Equal(1, changes);
			font.RemoveString("qjv");
			// Removing "qjv" frees three places, so only the euro sign stays taken.
			Assert.Equal(free - 1, font.FreeNumberOfCharacters);

			byte[] block = font.Compile(0x1000);
			// The block starts with the pool's character count as a ushort.
			Assert.Equal(systemTexts.CharPool.Count, BitConverter.ToUInt16(block, 0));
			Assert.Equal(3, block[2]);
			Assert.NotEmpty(systemTexts.SystemTextItems);
			Assert.NotNull(systemTexts.Compile(0x2000));
		}
	}
}
