/*
 * Keeps a grid's column widths in a binary file, keyed by column index: a count, then that many
 * key/width Int32 pairs. The table loads on first read, and each indexer write rewrites the whole
 * file.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using SourceGrid2;

namespace MELMENEX.rcp.Controls
{
	public class GridColWidths
	{
		private string fileName;
		Grid grid;
		private Hashtable colWidths;
		public GridColWidths(string fileName, Grid grid)
		{
			this.fileName = fileName;
			this.grid = grid;
		}
		public Hashtable ColWidths
		{
			get
			{
				if(colWidths == null)
				{
					Load();
				}
				return colWidths;
			}
		}
		private void Load()
		{
			try
			{
				using(FileStream in1 = new FileStream(fileName, FileMode.Open))
				{
					BinaryReader fRead = new BinaryReader(in1);
					Hashtable loaded = new Hashtable();
					int count = fRead.ReadInt32();
					for(int i = 0; i < count; i++)
					{
						int key = fRead.ReadInt32();
						int width = fRead.ReadInt32();
						loaded[key] = width;
					}
					colWidths = loaded;
				}
			}

			catch(Exception)
			{
				// Any exception, such as a missing file or truncated data, leaves an empty table,
				// so every column reads as width 0.
				colWidths = new Hashtable();
			}
      
    }
		private void Save()
		{
			// FileMode.Create truncates an existing file; exceptions here reach the setter's
			// caller, unlike in Load.
			using(FileStream out1 = new FileStream(fileName , FileMode.Create))
			{
				BinaryWriter fWrite = new BinaryWriter(out1);
				fWrite.Write(colWidths.Count);
				foreach(DictionaryEntry entry in colWidths)
				{
					fWrite.Write((int)entry.Key);
					fWrite.Write((int)entry.Value);
				}
				fWrite.Flush();
			}
		}

		public int this[int index]
		{
			get
			{
				if(ColWidths.Contains(index))
					return (int)colWidths[index];
				else
					return 0;
			}
			set
			{
				ColWidths[index] = value;
				Save();
			}
		}
	}
}
