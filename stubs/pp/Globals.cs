// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.pp.Persistence
{
	public interface IPrjParameter
	{
		Parameter Parameter { get; }
	}

	/// <summary>The stored form of a parameter, and the events about project-wide parameters.</summary>
	[Serializable]
	public class PrjParameter : IPrjParameter
	{
		public enum GlobalParameterChangedPhase { Before, After }

		public class GlobalParameterChangedEventArgs : EventArgs
		{
			public GlobalParameterChangedEventArgs(GlobalParameterChangedPhase phase) { Phase = phase; }
			public GlobalParameterChangedPhase Phase { get; private set; }
		}

		public delegate void GlobalParameterChangedEventHandler(PrjParameter parameter, GlobalParameterChangedEventArgs e);
		public delegate void ManufacturerSymbolInitializedEventHandler(PrjParameter parameter, EventArgs e);

		/// <summary>Raised before and after a project-wide (style) parameter changes.</summary>
		public static event GlobalParameterChangedEventHandler GlobalParameterChanged;
		/// <summary>Raised when a parameter takes a manufacturer symbol; the catalogue has none, so it is not raised.</summary>
#pragma warning disable 67
		public static event ManufacturerSymbolInitializedEventHandler ManufacturerSymbolInitialized;
#pragma warning restore 67

		internal PrjParameter(Parameter parameter) { Parameter = parameter; }

		public Parameter Parameter { get; private set; }
		public long ImageValue { get { return Parameter.ImageValue; } }

		internal static void RaiseGlobalParameterChanged(PrjParameter p, GlobalParameterChangedPhase phase)
		{
			GlobalParameterChangedEventHandler h = GlobalParameterChanged;
			if (h != null) h(p, new GlobalParameterChangedEventArgs(phase));
		}
	}
}

namespace MELMENEX.pp.ProductData
{
	/// <summary>The project-wide parameters (by sub-type); stored with the project.</summary>
	[Serializable]
	public class SuperGlobalParameterList
	{
		static SuperGlobalParameterList instance;
		readonly Dictionary<ParameterSubType, long> values = new Dictionary<ParameterSubType, long>();

		public static SuperGlobalParameterList Instance
		{
			get { return instance ?? (instance = new SuperGlobalParameterList()); }
			set { instance = value; }
		}

		/// <summary>The value as a boxed Int64, null when no parameter of that sub-type exists.</summary>
		public object this[ParameterSubType subType]
		{
			get { long v; return values.TryGetValue(subType, out v) ? (object)v : null; }
		}

		internal void Set(ParameterSubType subType, long value) { values[subType] = value; }
	}

	/// <summary>The manufacturer's symbols. The catalogue ships none, so both lists are empty.</summary>
	public static class GlobalMDSSymbolList
	{
		static readonly SymbolList big = new SymbolList(), small = new SymbolList();
		public static SymbolList BigSymbols { get { return big; } }
		public static SymbolList SmallSymbols { get { return small; } }
		/// <summary>First symbol number the program gives to manufacturer symbols.</summary>
		public static ushort IndexOffset { get; set; }
	}

	/// <summary>Manufacturer symbols of one size; Offset(style) is the index of a style's first
	/// symbol, -1 when there is none.</summary>
	public class SymbolList
	{
		readonly List<byte[]> images = new List<byte[]>();

		public int Count { get { return images.Count; } }
		public int Offset(int style) { return images.Count == 0 ? -1 : 0; }
		public byte[] GetNormalizedImage(int index) { return index >= 0 && index < images.Count ? images[index] : null; }
	}
}

namespace MELMENEX.pp.Utilities
{
	/// <summary>Log and program folder.</summary>
	public static class Utilities
	{
		static string projectName;

		/// <summary>The folder of the program (of this library's assembly).</summary>
		public static string CurrentDir
		{
			get { return Path.GetDirectoryName(typeof(Utilities).Assembly.Location); }
		}

		/// <summary>Name of the log file (without ".log"): the program's name.</summary>
		public static string ProjectName
		{
			get
			{
				if (projectName == null)
				{
					Assembly entry = Assembly.GetEntryAssembly();
					projectName = entry != null ? entry.GetName().Name : "MELMENEX.rcp";
				}
				return projectName;
			}
			set { projectName = value; }
		}

		public static void WriteLine(string text)
		{
			try
			{
				lock (typeof(Utilities))
					File.AppendAllText(Path.Combine(CurrentDir, ProjectName + ".log"),
						DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		}

		public static void WriteLine(Exception e) { WriteLine(e.ToString()); }
	}

	/// <summary>Physical addresses "area.line.device" (4, 4 and 8 bits); valid are those in the
	/// range the device settings state, [1.1.0 - 7.15.254].</summary>
	public static class PhysicalAddress
	{
		public static string ConvertToString(int address)
		{
			return string.Format("{0}.{1}.{2}", (address >> 12) & 0xF, (address >> 8) & 0xF, address & 0xFF);
		}

		public static bool IsValid(string address)
		{
			if (address == null) return false;
			string[] parts = address.Trim().Split('.');
			int a, l, d;
			return parts.Length == 3 && int.TryParse(parts[0], out a) && int.TryParse(parts[1], out l) && int.TryParse(parts[2], out d)
				&& a >= 1 && a <= 7 && l >= 1 && l <= 15 && d >= 0 && d <= 254;
		}

		public static int ConvertToInt32(string address)
		{
			if (!IsValid(address)) throw new FormatException("Invalid physical address: " + address);
			string[] parts = address.Trim().Split('.');
			return (int.Parse(parts[0]) << 12) | (int.Parse(parts[1]) << 8) | int.Parse(parts[2]);
		}
	}
}
