using System;
using System.IO;
using System.Text;
using MELMENEX.rcp.RCPTypes;

namespace RcpSystemTexts
{
	/// <summary>
	/// Compiles the panel's system texts into the block the image holds at startAddress.
	/// Layout, all numbers little-endian:
	///   ushort count;
	///   count entries of { ushort number; uint address; } where address is startAddress plus the
	///   offset of the entry's text within this block;
	///   the texts, each UTF-16LE and ended by a zero character.
	/// </summary>
	public class CRcpSystemTextsDLL
	{
		public byte[] CompileSystemTexts(int startAddress, SystemTextItem[] items)
		{
			MemoryStream block = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(block);
			writer.Write((ushort)items.Length);
			long textOffset = 2 + items.Length * 6;
			foreach (SystemTextItem item in items)
			{
				writer.Write((ushort)item.number);
				writer.Write((uint)(startAddress + textOffset));
				textOffset += Encoding.Unicode.GetByteCount(item.text) + 2;
			}
			foreach (SystemTextItem item in items)
			{
				writer.Write(Encoding.Unicode.GetBytes(item.text));
				writer.Write((ushort)0);
			}
			writer.Flush();
			return block.ToArray();
		}
	}
}
