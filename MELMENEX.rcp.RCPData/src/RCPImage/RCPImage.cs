/*
 * RCPImage: compiles the panel's image (the .pid data) from the inner project.
 *
 * Layout, version 1. All numbers are little-endian; "str" is a ushort byte count followed by the
 * text in UTF-8.
 *
 * Header, 32 bytes:
 *   0  4  magic "RCPI" (0x52 0x43 0x50 0x49)
 *   4  2  ushort layout version (1)
 *   6  2  short  comm1        \
 *   8  4  int    comm2         |
 *  12  2  short  comm3         | the values given to SetImagCommData, stored as given
 *  14  2  short  comm4         | (the program passes 7, 0, 6064, 0, physical address,
 *  16  2  short  physAddr      |  domain address, 0, code)
 *  18  2  short  domainAddr    |
 *  20  4  int    comm7         |
 *  24  4  int    code         /
 *  28  2  ushort D = number of devices (InnerProject.RCPDevicesList.Count)
 *  30  2  ushort S = number of sections (D + 3)
 *
 * Section table at 32: S entries of 12 bytes { ushort kind; ushort index; int offset; int length; }.
 * The offset counts from the start of the file; the sections follow the table in table order
 * without gaps, so the file ends with the last section. Length 0 means the part is empty.
 *   kind 1, index 0..D-1: the device of that position in RCPDevicesList (device sections first,
 *           in list order);
 *   kind 2, index 0: system texts  InnerProject.RCPSystemTexts.Compile(offset)  (code >= 7 only)
 *   kind 3, index 0: font          InnerProject.RCPFont.Compile(offset)         (code >= 7 only)
 *   kind 4, index 0: user symbols  InnerProject.RCPUserBitmaps.Compile(offset)  (code >= 7 only)
 *   The compilers of kinds 2 to 4 get the section's offset as their start address; a part whose
 *   compiler returns null (nothing to compile, or the native library is missing) is empty.
 *
 * Device section: four parts, each an int byte count followed by its data.
 *   Part 1, parameters:
 *     paramList(device.Parameters), then channelList(device.Channels)
 *     paramList   = ushort n, then n entries { ushort ParamType; long value; paramList children }
 *                   value: IParameter.Value; for FLOAT the bits of FloatValue (as an int);
 *                   for text types (STRING, TEXT010, TEXT020, TEXT200, Text, ptUTF8_EditText,
 *                   ptUTF8_SelectableText, ptUTF8_StaticText) the index of StringValue in part 3.
 *     channelList = ushort n, then n entries { ushort Number; ushort index of the channel's name in
 *                   part 3; paramList(Application.Parameters); channelList(sub-channels) }
 *   Part 2, group addresses and links:
 *     ushort m, then m bytes: the flags of each communication object of the device, in channel
 *       order (a channel's objects, then its sub-channels', depth first); their position in this
 *       list is the object number. bit0 Communication, bit1 Read, bit2 CanReceive (write),
 *       bit3 CanSend (transmit), bit4 Receive (update), bit5 StateRequest, bit6 Visible.
 *     ushort g, then g ushort group addresses: those of the links' actions, ascending, each once.
 *     ushort l, then l links { ushort object number; ushort index into the group addresses;
 *       byte flags: bit0 Send, bit1 GroupSpeaker }, in object order, then association order
 *       (associations without an action are left out).
 *   Part 3, texts: ushort t, then t str: the channel names and the values of text parameters, in
 *     the order the parameter walk meets them.
 *   Part 4, user symbols: ushort u, then u ushort symbol numbers: the values of the device's
 *     USER_BITMAP parameters, ascending, each once (their images are in the kind 4 section).
 *
 * Device sections hold no absolute addresses, so CreateImageETS for a single device keeps the
 * other devices' sections of the earlier image, rebuilds that device's section and the project
 * sections (kinds 2 to 4) and re-assembles header and table: the same bytes a full build gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.Utilities;

namespace MELMENEX.rcp.RCPData.RCPImage
{
	public class RCPImage
	{
		const int Version = 1;
		const int HeaderSize = 32;
		const int TableEntrySize = 12;
		const ushort KindDevice = 1;
		const ushort KindSystemTexts = 2;
		const ushort KindFont = 3;
		const ushort KindUserSymbols = 4;
		static readonly byte[] Magic = { 0x52, 0x43, 0x50, 0x49 };

		/// <summary>
		/// What a preview needs to know of an image: its length, the device count and the kind,
		/// offset and length of each section (in table order).
		/// </summary>
		public struct RcpImageInfo
		{
			public int ImageLength;
			public int Code;
			public int DeviceCount;
			public int[] SectionKinds;
			public int[] SectionOffsets;
			public int[] SectionLengths;
		}

		string host;
		short comm1;
		int comm2;
		short comm3;
		short comm4;
		short physAddr;
		short domainAddr;
		int comm7;
		int code;

		public RCPImage()
		{
		}

		public void SetHost(string plugInVersion)
		{
			host = plugInVersion;
		}

		public void SetImagCommData(short comm1, int comm2, short comm3, short comm4, short physAddr, short domainAddr, int comm7, int code)
		{
			this.comm1 = comm1;
			this.comm2 = comm2;
			this.comm3 = comm3;
			this.comm4 = comm4;
			this.physAddr = physAddr;
			this.domainAddr = domainAddr;
			this.comm7 = comm7;
			this.code = code;
		}

		/// <summary>
		/// The whole image of the inner project.
		/// </summary>
		public byte[] CreateImageETS(string host, object innerProject, out object info)
		{
			this.host = host;
			IDevicesList devices = Devices(innerProject);
			byte[][] deviceSections = new byte[devices.Count][];
			for (int i = 0; i < devices.Count; i++)
			{
				deviceSections[i] = CompileDevice(devices.Item(i));
			}
			RcpImageInfo imageInfo;
			byte[] image = Assemble(deviceSections, out imageInfo);
			info = imageInfo;
			return image;
		}

		/// <summary>
		/// The image with only device iDevice rebuilt; the other devices' sections are taken from
		/// previousImage. Null (info untouched) when previousImage does not fit the project.
		/// </summary>
		public byte[] CreateImageETS(string host, object innerProject, int iDevice, byte[] previousImage, ref object info)
		{
			this.host = host;
			IDevicesList devices = Devices(innerProject);
			RcpImageInfo previous;
			if (!Read(previousImage, out previous) || previous.DeviceCount != devices.Count || iDevice < 0 || iDevice >= devices.Count)
			{
				Utilities.WriteLine(string.Format("Warning RCPImage_CreateImageETS({0}): the earlier image does not fit the project", iDevice));
				return null;
			}
			byte[][] deviceSections = new byte[devices.Count][];
			for (int i = 0; i < devices.Count; i++)
			{
				if (i == iDevice)
				{
					deviceSections[i] = CompileDevice(devices.Item(i));
				}
				else
				{
					deviceSections[i] = new byte[previous.SectionLengths[i]];
					Array.Copy(previousImage, previous.SectionOffsets[i], deviceSections[i], 0, previous.SectionLengths[i]);
				}
			}
			RcpImageInfo imageInfo;
			byte[] image = Assemble(deviceSections, out imageInfo);
			info = imageInfo;
			return image;
		}

		#region Assembly

		static IDevicesList Devices(object innerProject)
		{
			InnerProject ip = innerProject as InnerProject;
			if (ip == null)
			{
				throw new ArgumentException("RCPImage: innerProject is no InnerProject", "innerProject");
			}
			return ip.RCPDevicesList;
		}

		byte[] Assemble(byte[][] deviceSections, out RcpImageInfo info)
		{
			int count = deviceSections.Length + 3;
			info = new RcpImageInfo();
			info.Code = code;
			info.DeviceCount = deviceSections.Length;
			info.SectionKinds = new int[count];
			info.SectionOffsets = new int[count];
			info.SectionLengths = new int[count];

			byte[][] sections = new byte[count][];
			int offset = HeaderSize + count * TableEntrySize;
			for (int i = 0; i < count; i++)
			{
				if (i < deviceSections.Length)
				{
					info.SectionKinds[i] = KindDevice;
					sections[i] = deviceSections[i];
				}
				else
				{
					info.SectionKinds[i] = KindSystemTexts + (i - deviceSections.Length);
					sections[i] = CompileProjectPart(info.SectionKinds[i], offset) ?? new byte[0];
				}
				info.SectionOffsets[i] = offset;
				info.SectionLengths[i] = sections[i].Length;
				offset += sections[i].Length;
			}
			info.ImageLength = offset;

			MemoryStream stream = new MemoryStream(offset);
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(Magic);
			w.Write((ushort)Version);
			w.Write(comm1);
			w.Write(comm2);
			w.Write(comm3);
			w.Write(comm4);
			w.Write(physAddr);
			w.Write(domainAddr);
			w.Write(comm7);
			w.Write(code);
			w.Write((ushort)deviceSections.Length);
			w.Write((ushort)count);
			for (int i = 0; i < count; i++)
			{
				w.Write((ushort)info.SectionKinds[i]);
				w.Write((ushort)(i < deviceSections.Length ? i : 0));
				w.Write(info.SectionOffsets[i]);
				w.Write(info.SectionLengths[i]);
			}
			foreach (byte[] section in sections)
			{
				w.Write(section);
			}
			w.Flush();
			return stream.ToArray();
		}

		/// <summary>
		/// The project-wide parts; devices of codes below 7 have neither Unicode texts nor user
		/// symbols.
		/// </summary>
		byte[] CompileProjectPart(int kind, int startAddress)
		{
			if (code < 7)
			{
				return null;
			}
			try
			{
				switch (kind)
				{
					case KindSystemTexts:
						RCPSystemTexts texts = InnerProject.RCPSystemTexts;
						return texts == null ? null : texts.Compile(startAddress);
					case KindFont:
						RCPFont font = InnerProject.RCPFont;
						return font == null ? null : font.Compile(startAddress);
					default:
						return InnerProject.RCPSupports.SupportsUserBitmap ? InnerProject.RCPUserBitmaps.Compile(startAddress) : null;
				}
			}
			catch (Exception e)
			{
				Utilities.WriteLine(string.Format("Error RCPImage_CompileProjectPart({0}): {1}", kind, e.Message));
				return null;
			}
		}

		/// <summary>
		/// Reads header and section table; false when the data is no image of this layout.
		/// </summary>
		static bool Read(byte[] image, out RcpImageInfo info)
		{
			info = new RcpImageInfo();
			if (image == null || image.Length < HeaderSize || image[0] != Magic[0] || image[1] != Magic[1] || image[2] != Magic[2] || image[3] != Magic[3]
				|| BitConverter.ToUInt16(image, 4) != Version)
			{
				return false;
			}
			info.Code = BitConverter.ToInt32(image, 24);
			info.DeviceCount = BitConverter.ToUInt16(image, 28);
			int count = BitConverter.ToUInt16(image, 30);
			if (count != info.DeviceCount + 3 || image.Length < HeaderSize + count * TableEntrySize)
			{
				return false;
			}
			info.ImageLength = image.Length;
			info.SectionKinds = new int[count];
			info.SectionOffsets = new int[count];
			info.SectionLengths = new int[count];
			for (int i = 0; i < count; i++)
			{
				int at = HeaderSize + i * TableEntrySize;
				info.SectionKinds[i] = BitConverter.ToUInt16(image, at);
				info.SectionOffsets[i] = BitConverter.ToInt32(image, at + 4);
				info.SectionLengths[i] = BitConverter.ToInt32(image, at + 8);
				if (info.SectionOffsets[i] < 0 || info.SectionLengths[i] < 0 || (long)info.SectionOffsets[i] + info.SectionLengths[i] > image.Length)
				{
					return false;
				}
			}
			return true;
		}

		#endregion Assembly

		#region Device section

		/// <summary>
		/// Collects one device's data while walking it, and writes the four parts.
		/// </summary>
		class DeviceCompiler
		{
			readonly MemoryStream parameters = new MemoryStream();
			readonly BinaryWriter p;
			readonly List<string> texts = new List<string>();
			readonly List<byte> objectFlags = new List<byte>();
			readonly List<int[]> links = new List<int[]>();		// { object number, group address, flags }
			readonly SortedSet<int> symbols = new SortedSet<int>();

			public DeviceCompiler()
			{
				p = new BinaryWriter(parameters);
			}

			public byte[] Compile(IDevice device)
			{
				WriteParameters(device.Parameters);
				WriteChannels(device.Channels);

				MemoryStream stream = new MemoryStream();
				BinaryWriter w = new BinaryWriter(stream);
				p.Flush();
				WritePart(w, parameters.ToArray());
				WritePart(w, LinksPart());
				WritePart(w, TextsPart());
				WritePart(w, SymbolsPart());
				w.Flush();
				return stream.ToArray();
			}

			void WriteParameters(IParametersList list)
			{
				p.Write((ushort)list.Count);
				foreach (IParameter parameter in list)
				{
					long value = parameter.Value;
					switch (parameter.Type)
					{
						case ParamType.STRING:
						case ParamType.TEXT010:
						case ParamType.TEXT020:
						case ParamType.TEXT200:
						case ParamType.Text:
						case ParamType.ptUTF8_EditText:
						case ParamType.ptUTF8_SelectableText:
						case ParamType.ptUTF8_StaticText:
							value = AddText(parameter.StringValue);
							break;
						case ParamType.FLOAT:
							value = BitConverter.ToInt32(BitConverter.GetBytes(parameter.FloatValue), 0);
							break;
						case ParamType.USER_BITMAP:
							symbols.Add((int)value);
							break;
					}
					p.Write((ushort)parameter.Type);
					p.Write(value);
					WriteParameters(parameter.Parameters);
				}
			}

			void WriteChannels(IChannelsList list)
			{
				p.Write((ushort)list.Count);
				foreach (IChannel channel in list)
				{
					p.Write((ushort)channel.Number);
					p.Write((ushort)AddText(channel.Name));
					WriteParameters(channel.Application.Parameters);
					foreach (ICommunicationObject co in channel.Application.CommunicationObjects)
					{
						AddObject(co);
					}
					Channel c = channel as Channel;
					if (c != null)
					{
						WriteChannels(c.Channels);
					}
					else
					{
						p.Write((ushort)0);
					}
				}
			}

			int AddText(string text)
			{
				texts.Add(text ?? "");
				return texts.Count - 1;
			}

			void AddObject(ICommunicationObject co)
			{
				int number = objectFlags.Count;
				int flags = (co.Communication ? 1 : 0) | (co.Read ? 2 : 0) | (co.CanReceive ? 4 : 0) | (co.CanSend ? 8 : 0)
					| (co.Receive ? 16 : 0) | (co.StateRequest ? 32 : 0) | (co.Visible ? 64 : 0);
				objectFlags.Add((byte)flags);
				foreach (IAssociation association in co.Associations)
				{
					if (association.Action != null)
					{
						links.Add(new int[] { number, association.Action.GroupAddress, (association.Send ? 1 : 0) | (association.GroupSpeaker ? 2 : 0) });
					}
				}
			}

			byte[] LinksPart()
			{
				SortedSet<int> set = new SortedSet<int>();
				foreach (int[] link in links)
				{
					set.Add(link[1]);
				}
				List<int> addresses = new List<int>(set);

				MemoryStream stream = new MemoryStream();
				BinaryWriter w = new BinaryWriter(stream);
				w.Write((ushort)objectFlags.Count);
				w.Write(objectFlags.ToArray());
				w.Write((ushort)addresses.Count);
				foreach (int address in addresses)
				{
					w.Write((ushort)address);
				}
				w.Write((ushort)links.Count);
				foreach (int[] link in links)
				{
					w.Write((ushort)link[0]);
					w.Write((ushort)addresses.BinarySearch(link[1]));
					w.Write((byte)link[2]);
				}
				w.Flush();
				return stream.ToArray();
			}

			byte[] TextsPart()
			{
				MemoryStream stream = new MemoryStream();
				BinaryWriter w = new BinaryWriter(stream);
				w.Write((ushort)texts.Count);
				foreach (string text in texts)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					w.Write((ushort)bytes.Length);
					w.Write(bytes);
				}
				w.Flush();
				return stream.ToArray();
			}

			byte[] SymbolsPart()
			{
				MemoryStream stream = new MemoryStream();
				BinaryWriter w = new BinaryWriter(stream);
				w.Write((ushort)symbols.Count);
				foreach (int symbol in symbols)
				{
					w.Write((ushort)symbol);
				}
				w.Flush();
				return stream.ToArray();
			}

			static void WritePart(BinaryWriter w, byte[] part)
			{
				w.Write(part.Length);
				w.Write(part);
			}
		}

		static byte[] CompileDevice(IDevice device)
		{
			return new DeviceCompiler().Compile(device);
		}

		#endregion Device section
	}
}
