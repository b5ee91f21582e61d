using System;
using System.Drawing;
using System.IO;

namespace MELMENEX.rcp.RCPTypes
{
	/// <summary>
	/// Where a symbol comes from: a file the user imported, or the product's MDS symbol list.
	/// </summary>
	public enum UserSymbolType
	{
		user,
		mds
	}

	/// <summary>
	/// One item of the panel's system texts.
	/// </summary>
	[Serializable]
	public class SystemTextItem
	{
		public int number;
		public string symbol;
		public string text;
	}

	/// <summary>
	/// A symbol the panel can show, with its index and its two panel images: BigImage is
	/// <see cref="BigSize"/> and SmallImage <see cref="SmallSize"/> pixels square, one bit a pixel
	/// (set = dark), rows from the top, eight pixels a byte with the leftmost in the high bit.
	/// </summary>
	[Serializable]
	public class UserSymbol : IComparable<UserSymbol>
	{
		public const int BigSize = 128;
		public const int SmallSize = 32;

		private string fileName;
		private ushort index;
		private UserSymbolType userSymbolType;
		private int referenceCount;
		private byte[] bigImage;
		private byte[] smallImage;
		[NonSerialized]
		private Image previewImage;

		/// <summary>
		/// A user symbol read from the file "s1_" + file in dir; without a file it is blank.
		/// </summary>
		public UserSymbol(string dir, string file, ushort index, UserSymbolType type)
		{
			this.fileName = file;
			this.index = index;
			this.userSymbolType = type;
			if (dir != null && file != null)
			{
				using (Image image = Image.FromFile(Path.Combine(dir, "s1_" + file)))
				{
					bigImage = ToPanelImage(image, BigSize);
					smallImage = ToPanelImage(image, SmallSize);
				}
			}
			else
			{
				bigImage = new byte[BigSize * BigSize / 8];
				smallImage = new byte[SmallSize * SmallSize / 8];
			}
		}

		/// <summary>
		/// A symbol of the product's MDS list, with its panel images.
		/// </summary>
		public UserSymbol(ushort index, byte[] small, byte[] big)
		{
			this.userSymbolType = UserSymbolType.mds;
			ChangeMDS(index, small, big);
		}

		public void ChangeMDS(ushort index, byte[] small, byte[] big)
		{
			this.index = index;
			this.smallImage = small;
			this.bigImage = big;
			this.previewImage = null;
		}

		public string FileName
		{
			get { return fileName; }
		}

		public ushort Index
		{
			get { return index; }
		}

		public UserSymbolType UserSymbolType
		{
			get { return userSymbolType; }
		}

		public int ReferenceCount
		{
			get { return referenceCount; }
			set { referenceCount = value; }
		}

		public byte[] BigImage
		{
			get { return bigImage; }
		}

		public byte[] SmallImage
		{
			get { return smallImage; }
		}

		/// <summary>
		/// The picture shown in lists; made from BigImage unless one was set.
		/// </summary>
		public Image PreviewImage
		{
			get
			{
				if (previewImage == null)
				{
					Bitmap bitmap = new Bitmap(BigSize, BigSize);
					for (int y = 0; y < BigSize; y++)
					{
						for (int x = 0; x < BigSize; x++)
						{
							bool dark = bigImage != null && (bigImage[(y * BigSize + x) / 8] & (0x80 >> (x % 8))) != 0;
							bitmap.SetPixel(x, y, dark ? Color.Black : Color.White);
						}
					}
					previewImage = bitmap;
				}
				return previewImage;
			}
			set { previewImage = value; }
		}

		public int CompareTo(UserSymbol other)
		{
			return index.CompareTo(other.index);
		}

		/// <summary>
		/// Scales the image to size x size pixels and sets a bit for each dark pixel.
		/// </summary>
		private static byte[] ToPanelImage(Image image, int size)
		{
			byte[] bits = new byte[size * size / 8];
			using (Bitmap scaled = new Bitmap(image, size, size))
			{
				for (int y = 0; y < size; y++)
				{
					for (int x = 0; x < size; x++)
					{
						if (scaled.GetPixel(x, y).GetBrightness() < 0.5f)
						{
							bits[(y * size + x) / 8] |= (byte)(0x80 >> (x % 8));
						}
					}
				}
			}
			return bits;
		}
	}
}
