/*
 * Checks RManager lookups under a chosen UI culture and the sorting done by ComparerForMainGroups.
 * Keys hold a prefix, "_#" and the German text. The German text comes back where no translation
 * exists, and "{n}" turns into Environment.NewLine.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication.ETS;
using ResourceFactory;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	public class TextsAndAddressesTests
	{
		/// <summary>
		/// Switches the UI culture for this one lookup only and restores it in finally, even when
		/// GetString throws.
		/// </summary>
		private static string InCulture(string culture, string key)
		{
			CultureInfo before = Thread.CurrentThread.CurrentUICulture;
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
			try
			{
				return RManager.GetString(key);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = before;
			}
		}

		[Fact]
		public void TextsFollowTheUICultureAndBreakLinesAtN()
		{
			const string key = "internalAddress_#Eine korrekte Nummer muss im Bereich{n}von 1 bis 32767 liegen.";
			Assert.Equal("Eine korrekte Nummer muss im Bereich" + Environment.NewLine + "von 1 bis 32767 liegen.", InCulture("de-DE", key));
			Assert.Equal("A valid number must be in the range" + Environment.NewLine + "from 1 to 32767.", InCulture("en-US", key));
			Assert.Equal("Ohne Übersetzung", InCulture("en-US", "test_#Ohne Übersetzung"));
		}

		[Fact]
		public void MainGroupsSortByAddressAndRefuseOtherObjects()
		{
			ArrayList groups = new ArrayList();
			foreach (int address in new[] { 5, 1, 3 })
			{
				MainGroup group = new MainGroup();
				group.address = address;
				groups.Add(group);
			}
			groups.Sort(new ComparerForMainGroups());
			// Addresses 5, 1 and 3 sort to 1, 3 and 5.
			Assert.Equal(new[] { 1, 3, 5 }, new[] { ((MainGroup)groups[0]).address, ((MainGroup)groups[1]).address, ((MainGroup)groups[2]).address });

			groups.Add(new SubGroup());
			// A SubGroup in the list makes the comparer fail, and ArrayList.Sort reports that
			// failure as InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => groups.Sort(new ComparerForMainGroups()));
		}
	}
}
