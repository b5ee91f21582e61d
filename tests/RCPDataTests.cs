/*
 * Small checks on RCPSupports' feature flags by code, on ChannelNameList filling and renaming, and
 * on whether AskForLanguage leaves the thread culture as it found it.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using MELMENEX.rcp.RCPData;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	public class RCPDataTests
	{
		[Fact]
		public void UnicodeAndUserBitmapsStartAboveCodeSix()
		{
			// Code 6 has neither feature and code 7 has both, so the threshold lies between them.
			Assert.False(new RCPSupports(6).SupportsUnicode);
			Assert.False(new RCPSupports(6).SupportsUserBitmap);
			Assert.True(new RCPSupports(7).SupportsUnicode);
			Assert.True(new RCPSupports(7).SupportsUserBitmap);
		}

		[Fact]
		public void ChannelNamesAreFilledOnceAndRenamedByName()
		{
			ChannelNameList list = new ChannelNameList();
			list.Fill();
			// A second Fill adds nothing: the count stays 21, and index 21, one past the last
			// entry, yields null.
			list.Fill();
			Assert.Equal(21, list.Count);
			Assert.Null(list[21]);

			list.SetName(3, "Licht");
			// Renaming to null leaves the new name as "Licht".
			list.ChangeChannelName("Licht", null);
			Assert.Equal("Licht", list["Licht"].NewName);
			list.ChangeChannelName("Licht", "Flur");
			Assert.Equal("Flur", list[3].ToString());
			// HasChannelName does not report the name given through ChangeChannelName.
			Assert.False(list.HasChannelName("Flur"));
		}

		[Fact]
		public void LanguageCheckRefusesAnUnknownCultureAndKeepsTheThreadCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The invariant culture is set first so that any change the check makes to the thread
			// culture would show.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				Assert.True(new AskForLanguage().IsLanguageInstalled("de-DE"));
				Assert.Equal(CultureInfo.InvariantCulture, Thread.CurrentThread.CurrentCulture);
				// Its message is answered.
				new HostedWindow().Answer(HostedWindow.Reply(DialogResult.OK));
				Assert.False(new AskForLanguage().IsLanguageInstalled("xx-XX"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
