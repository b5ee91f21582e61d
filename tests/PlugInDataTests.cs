/*
 * Checks how PlugInData stores what the host sends through IPlugInData, reading the results back
 * through PlugInData's own members. Each test makes a fresh PlugInData and calls it in the order
 * shown: sub groups before the middle group before the main groups, and the article number before
 * the parameter infos. One test changes the static GroupAddress.ETS4MainExtend and resets it in a
 * finally block, so later tests see it off.
 */
using System;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.PlugInCommunication.ETS;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The rules of the host's calls into PlugInData.
	/// </summary>
	public class PlugInDataTests
	{
		/// <summary>
		/// Passes one-element arrays, so each call registers exactly one sub group, named "Licht "
		/// plus the id; the address goes in as both the third and the ninth argument.
		/// </summary>
		private static void SetSubGroup(IPlugInData host, string id, int address)
		{
			host.SetSubGroups3(new[] { 1 }, new[] { id }, new[] { address }, new[] { "Licht " + id }, new[] { "" },
				new short[] { 0 }, new[] { false }, new[] { false }, new[] { address }, new[] { false });
		}

		[Fact]
		public void GroupTreeIsBuiltChildrenFirst()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			SetSubGroup(host, "A", 1);
			host.SetMiddleGroup(1, 10, 0, "Mitte", "", false);
			host.SetMainGroup(1, 0, "Haupt", "", false);
			// A null name is given here, and the assertions below expect it stored as "" with no
			// middle groups.
			host.SetMainGroup(2, 1, null, "", false);

			Assert.Equal(2, plugInData.MainGroups.Count);
			MainGroup first = (MainGroup)plugInData.MainGroups[0];
			MiddleGroup middle = (MiddleGroup)first.middleGroups[0];
			Assert.Equal("Licht A", ((SubGroup)middle.subGroups[0]).name);
			Assert.Empty(((MainGroup)plugInData.MainGroups[1]).middleGroups);
			Assert.Equal("", ((MainGroup)plugInData.MainGroups[1]).name);
			// The group was set with id "A" but is found under "a", so the map's key does not keep
			// the case of the id.
			Assert.Equal(1, plugInData.SubIndexMap["a"]);
			// A second id that differs only in case counts as a duplicate and throws
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => SetSubGroup(host, "a", 2));
		}

		[Fact]
		public void OnlyGermanAndEnglishAreKept()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			host.SetLanguageId(1031);
			Assert.Equal(1031, plugInData.LanguageID);
			// 1031 (German) is kept as given, while 1036 (French) is replaced by 1033 (US
			// English).
			host.SetLanguageId(1036);
			Assert.Equal(1033, plugInData.LanguageID);
		}

		[Fact]
		public void CodeComesFromArticleNumberThenParameterThenFour()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			host.SetArtNumber("6136/100m-101");
			Assert.Equal(8, plugInData.GetCode());

			// An article number that yields no code falls back to 4.
			host.SetArtNumber("1234");
			Assert.Equal(4, plugInData.GetCode());
			// The second extra parameter holds "13"; once the parameter infos name it
			// "RcpDatabase", its value becomes the code instead of 4.
			host.SetExtraDeviceParameters3(new object[] { "x", "13" }, new[] { true, true });
			host.SetParameterInfos(new[] { 0, 1 }, new short[] { 0, 0 }, new[] { "name", "RcpDatabase" }, new[] { "", "" });
			Assert.Equal(13, plugInData.GetCode());
		}

		[Fact]
		public void VersionStringNamesTheHostAndTheExtendedMainGroups()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			try
			{
				host.SetPlugInVersion("ETS3 PROFESSIONAL");
				Assert.Equal("ETS3 PROFESSIONAL", plugInData.PlugInVersion);
				Assert.False(GroupAddress.ETS4MainExtend);
				// The part before ';' stays as PlugInVersion, and the "0/31" suffix switches the
				// static extension flag on.
				host.SetPlugInVersion("ETS3 PROFESSIONAL;0/31");
				Assert.Equal("ETS3 PROFESSIONAL", plugInData.PlugInVersion);
				Assert.True(GroupAddress.ETS4MainExtend);
			}
			finally
			{
				GroupAddress.ETS4MainExtend = false;
			}
		}

		[Fact]
		public void HostKeepsItsDispatchWhenNewEventsCannotBeRequested()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			HostRecorder recorder = new HostRecorder();
			host.SetPlugInVersion("ETS2V13");
			host.SetHost(recorder);
			// Without the host's communication window the handle becomes zero and the post fails.
			host.SetHostWndHandle(1);
			// The post fails here, and HostDispatch must still be the recorder given to SetHost.
			plugInData.CreateNewIRCPEvents();
			Assert.Same(recorder, plugInData.HostDispatch);
		}
	}
}
