/*
 * Tests the device image that PlugInData builds from a project, by reading the image's header,
 * section table and sections straight out of the bytes. Host gives each test a PlugInData with
 * fixed host data. FullImage always builds with a fresh PlugInData, so it gives a reference full
 * build that no earlier call can affect. Sections cuts an image into its sections through the
 * table, so tests can compare images one section at a time. Tests that pass a device index reuse
 * one PlugInData across calls, because an update for one device starts from the image that object
 * built before.
 */
using System;
using System.Text;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.RCPData;
using Xunit;
using RcpImageInfo = MELMENEX.rcp.RCPData.RCPImage.RCPImage.RcpImageInfo;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The rules of the device image as the program builds it: through PlugInData, which hands its
	/// host data to RCPImage (layout at the top of RCPImage.cs).
	/// </summary>
	public class ImageTests
	{
		/// <summary>
		/// The host version string that every project here is made for and every PlugInData is
		/// given.
		/// </summary>
		private const string Ets = "ETS3 PROFESSIONAL";

		/// <summary>
		/// Each call gives a new PlugInData with the same version, article number, physical address
		/// 0x1105 and domain 3, which the header test reads back at offsets 16 and 18.
		/// </summary>
		private static PlugInData Host()
		{
			PlugInData plugInData = new PlugInData();
			IPlugInData host = plugInData;
			host.SetPlugInVersion(Ets);
			host.SetArtNumber("1234");
			host.SetPhysAddress(0x1105);
			host.SetDomainAddress(3);
			return plugInData;
		}

		/// <summary>
		/// Passing -1 as the device asks for a full build; the info is discarded here.
		/// </summary>
		private static byte[] FullImage(InnerProject project)
		{
			object info;
			return Host().GetChangedProjectImage(project, -1, out info);
		}

		/// <summary>
		/// Reads the UInt16 section count at offset 30, then each 12-byte table entry from offset
		/// 32, and copies out the bytes at that entry's offset and length.
		/// </summary>
		private static byte[][] Sections(byte[] image)
		{
			byte[][] sections = new byte[BitConverter.ToUInt16(image, 30)][];
			for (int i = 0; i < sections.Length; i++)
			{
				// Entry i starts at 32 + i * 12, so with 7 sections entry 6 starts at 104; its
				// Int32 offset is at +4 and its Int32 length at +8.
				int at = 32 + i * 12;
				sections[i] = new byte[BitConverter.ToInt32(image, at + 8)];
				Array.Copy(image, BitConverter.ToInt32(image, at + 4), sections[i], 0, sections[i].Length);
			}
			return sections;
		}

		/// <summary>
		/// The section at index device has to differ and every other section has to be
		/// byte-for-byte equal, so a change that leaks into another section fails here.
		/// </summary>
		private static void AssertOnlyDeviceChanged(int device, byte[][] before, byte[][] after)
		{
			Assert.Equal(before.Length, after.Length);
			for (int i = 0; i < before.Length; i++)
			{
				if (i == device)
				{
					Assert.NotEqual(before[i], after[i]);
				}
				else
				{
					Assert.Equal(before[i], after[i]);
				}
			}
		}

		/// <summary>
		/// Walks device, channel, its application and that application's parameter list by index.
		/// </summary>
		private static IParameter Parameter(InnerProject project, int device, int channel, int parameter)
		{
			return project.RCPDevicesList.Item(device).Channels.Item(channel).Application.Parameters.Item(parameter);
		}

		[Fact]
		public void ImageOfAUnicodePanelHoldsItsSystemTextsAndFont()
		{
			// These statics are shared by all projects, so they are set or cleared before the
			// project is made and cleared again in the finally block, so no other test sees this
			// panel's texts and font.
			InnerProject.askForLanguage = new SymbolAndFontTests.German();
			InnerProject.RCPSupports = null;
			InnerProject.RCPSystemTexts = null;
			InnerProject.RCPFont = null;
			try
			{
				// Code 7 is the panel type whose image carries Unicode system texts and a font
				// after the devices.
				InnerProject project = InnerProject.GetProjectData(Ets, null, 7);
				PlugInData plugInData = Host();
				((IPlugInData)plugInData).SetArtNumber("6136/30M-101");
				object info;
				// A full build with -1 after the article number is set, so the image is built for
				// that panel.
				byte[][] sections = Sections(plugInData.GetChangedProjectImage(project, -1, out info));

				int devices = project.RCPDevicesList.Count;
				// One section per device, then three more: system texts, font and symbols.
				Assert.Equal(devices + 3, sections.Length);
				// The texts section starts with the UInt16 count of system text items, and the
				// font section with the UInt16 count of the character pool.
				Assert.Equal(InnerProject.RCPSystemTexts.SystemTextItems.Length, BitConverter.ToUInt16(sections[devices], 0));
				Assert.Equal(InnerProject.RCPSystemTexts.CharPool.Count, BitConverter.ToUInt16(sections[devices + 1], 0));
			}
			finally
			{
				InnerProject.askForLanguage = null;
				InnerProject.RCPSupports = null;
				InnerProject.RCPSystemTexts = null;
				InnerProject.RCPFont = null;
			}
		}

		[Fact]
		public void HeaderHoldsCommDataPhysicalAddressAndCodeAndTheSectionsFollowTheTable()
		{
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);
			PlugInData plugInData = Host();
			// Setting the project and then reading ImageBuffer builds the image without
			// GetChangedProjectImage.
			plugInData.oInnerProject = project;
			byte[] image = plugInData.ImageBuffer;

			// The header fields are compared at fixed offsets; offsets 28 and 30 hold the device
			// count and the section count, which Sections and imageInfo rely on.
			Assert.Equal("RCPI", Encoding.ASCII.GetString(image, 0, 4));
			Assert.Equal(1, BitConverter.ToUInt16(image, 4));
			Assert.Equal(7, BitConverter.ToInt16(image, 6));
			Assert.Equal(0, BitConverter.ToInt32(image, 8));
			Assert.Equal(6064, BitConverter.ToInt16(image, 12));
			Assert.Equal(0, BitConverter.ToInt16(image, 14));
			Assert.Equal(0x1105, BitConverter.ToInt16(image, 16));
			Assert.Equal(3, BitConverter.ToInt16(image, 18));
			Assert.Equal(0, BitConverter.ToInt32(image, 20));
			Assert.Equal(4, BitConverter.ToInt32(image, 24));
			int devices = project.RCPDevicesList.Count;
			Assert.Equal(devices, BitConverter.ToUInt16(image, 28));
			Assert.Equal(devices + 3, BitConverter.ToUInt16(image, 30));

			// Devices first, then texts, font and symbols, back to back; below code 7 these three are empty.
			int offset = 32 + (devices + 3) * 12;
			// Each entry's offset has to equal the sum of the lengths before it, so the sections
			// lie back to back with no gap from the end of the table; for 4 devices the first
			// offset is 32 + 7 * 12 = 116.
			for (int i = 0; i < devices + 3; i++)
			{
				int at = 32 + i * 12;
				// Device entries have type 1 and their own index; the three trailing sections have
				// types 2, 3 and 4 and index 0.
				Assert.Equal(i < devices ? 1 : i - devices + 2, BitConverter.ToUInt16(image, at));
				Assert.Equal(i < devices ? i : 0, BitConverter.ToUInt16(image, at + 2));
				Assert.Equal(offset, BitConverter.ToInt32(image, at + 4));
				int length = BitConverter.ToInt32(image, at + 8);
				Assert.True(i < devices ? length > 0 : length == 0);
				offset += length;
			}
			// The last section has to end exactly at the end of the buffer.
			Assert.Equal(image.Length, offset);

			// A full build through GetChangedProjectImage gives the same bytes, and its info tells the table.
			object info;
			// Same PlugInData, so this also checks that a full build after ImageBuffer gives
			// identical bytes.
			Assert.Equal(image, plugInData.GetChangedProjectImage(project, -1, out info));
			RcpImageInfo imageInfo = (RcpImageInfo)info;
			Assert.Equal(image.Length, imageInfo.ImageLength);
			Assert.Equal(devices, imageInfo.DeviceCount);
			Assert.Equal(32 + (devices + 3) * 12, imageInfo.SectionOffsets[0]);
		}

		[Fact]
		public void ValueTextAndLinkChangesRebuildOnlyTheirDevicesSection()
		{
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);
			// Each step compares against the image of the step before, so only the newest change
			// can show up as a difference.
			byte[][] before = Sections(FullImage(project));

			IParameter option = Parameter(project, 0, 0, 0);
			// Toggling between 0 and 1 changes the value whatever it was before.
			option.Value = option.Value == 0 ? 1 : 0;
			byte[][] after = Sections(FullImage(project));
			AssertOnlyDeviceChanged(0, before, after);

			IParameter text = Parameter(project, 1, 0, 1);
			Assert.Equal(MELMENEX.pp.PDBEnums.ParamType.TEXT200, text.Type);
			// A TEXT200 value with a non-ASCII character, which has to land in device 1's section
			// only.
			text.StringValue = "Tür auf";
			before = after;
			after = Sections(FullImage(project));
			AssertOnlyDeviceChanged(1, before, after);

			IRoom room = project.Project.Domains[0].Rooms[0];
			IAction action;
			int index;
			room.Actions.AddNew(out action, out index);
			// The action is updated in its room before a communication object of device 2 is
			// linked to it, and that link is what changes device 2's section.
			action.GroupAddress = 0x0801;
			room.Actions.Update(action);
			ICommunicationObject communicationObject = project.RCPDevicesList.Item(2).Channels.Item(0).Application.CommunicationObjects.Item(0);
			IAssociation association;
			communicationObject.Associations.AddNew(out association, out index);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			communicationObject.Associations.Update(association);
			before = after;
			after = Sections(FullImage(project));
			AssertOnlyDeviceChanged(2, before, after);

			// Part 2 of the device: the object flags, then the group addresses of its links.
			byte[] device = after[2];
			// Skips the Int32 at offset 0 and that many bytes after it, then 4 more bytes; the
			// UInt16 at that position is the length of the object flags, which addresses skips
			// next.
			int links = 4 + BitConverter.ToInt32(device, 0) + 4;
			int addresses = links + 2 + BitConverter.ToUInt16(device, links);
			// One group address follows: the 0x0801 just linked, then the value 1.
			Assert.Equal(1, BitConverter.ToUInt16(device, addresses));
			Assert.Equal(0x0801, BitConverter.ToUInt16(device, addresses + 2));
			Assert.Equal(1, BitConverter.ToUInt16(device, addresses + 4));
		}

		[Fact]
		public void OneDevicesUpdateGivesTheBytesOfAFullBuild()
		{
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);
			PlugInData plugInData = Host();
			object info;
			// This first full build gives the PlugInData the image that the later per-device
			// updates start from.
			plugInData.GetChangedProjectImage(project, -1, out info);

			IParameter option = Parameter(project, 3, 0, 0);
			option.Value = option.Value == 0 ? 1 : 0;
			Parameter(project, 1, 0, 1).StringValue = "Fenster ganz offen";
			// Only device 3 is rebuilt here, so device 1's new text is still missing and the
			// result differs from a full build.
			byte[] update = plugInData.GetChangedProjectImage(project, 3, out info);
			Assert.NotEqual(FullImage(project), update);
			update = plugInData.GetChangedProjectImage(project, 1, out info);
			// Rebuilding device 1 as well brings the stored image level with a full build.
			Assert.Equal(FullImage(project), update);
			Assert.Equal(update.Length, ((RcpImageInfo)info).ImageLength);

			// A device the project does not have gives no image; the next update is a full build.
			Assert.Null(plugInData.GetChangedProjectImage(project, project.RCPDevicesList.Count, out info));
			// Device 3 changes again while only device 0 is asked for; matching a full build shows
			// that the null result dropped the stored image.
			option.Value = option.Value == 0 ? 1 : 0;
			Assert.Equal(FullImage(project), plugInData.GetChangedProjectImage(project, 0, out info));
		}
	}
}
