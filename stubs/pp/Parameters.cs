// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.Persistence;
using MELMENEX.pp.ProductData;

namespace MELMENEX.pp.BLogic
{
	/// <summary>Catalogue description of a parameter.</summary>
	[Serializable]
	internal class ParamDef
	{
		internal string Name, Text, Default;
		internal ParamType Type;
		internal ParameterSubType SubType;
		internal long Init;
		internal float FloatInit;
		internal bool Visible = true;
		internal long? ShowIf;
		internal int DisplayOrder;
		internal object Variable;
		internal readonly List<ParamDef> Children = new List<ParamDef>();
	}

	[Serializable]
	public class Parameter : Data, IParameter
	{
		readonly ParamDef def;
		readonly ParametersList parameters;
		readonly Parameter parent;
		long value;
		string stringValue;
		float floatValue;

		internal Parameter(ParamDef def, IChannel channel, IDevice device, IData owner) : base(((Data)owner).Database)
		{
			this.def = def;
			Channel = channel;
			Device = device;
			parent = owner as Parameter;
			ItemID = Guid.NewGuid();
			parameters = new ParametersList(this);
			foreach (ParamDef d in def.Children) parameters.Add(new Parameter(d, channel, device, this));
			value = def.Init; stringValue = def.Default; floatValue = def.FloatInit;
			if (IsGlobal && SuperGlobalParameterList.Instance[def.SubType] == null)
				SuperGlobalParameterList.Instance.Set(def.SubType, def.Init);
		}

		public Guid ItemID { get; private set; }
		public string Name { get { return def.Name; } }
		public string Text { get { return def.Text; } }
		public ParamType Type { get { return def.Type; } }
		public ParameterSubType SubType { get { return def.SubType; } }
		public long Init { get { return def.Init; } }
		public string DefaultStringValue { get { return def.Default; } }
		public int DisplayOrder { get { return def.DisplayOrder; } }
		/// <summary>The value domain: IVariable_Enum/Signed/UnSigned/Float/Timer or Variable_Bitmap, else null.</summary>
		public object Variable { get { return def.Variable; } }
		public IParametersList Parameters { get { return parameters; } }
		public IChannel Channel { get; private set; }
		public IDevice Device { get; private set; }

		/// <summary>Hidden when the catalogue shows it only for one value of its parent.</summary>
		public bool Visible
		{
			get { return def.Visible && (def.ShowIf == null || parent == null || (parent.Visible && parent.Value == def.ShowIf.Value)); }
		}

		/// <summary>Style parameters are shared by the whole project (SuperGlobalParameterList).</summary>
		bool IsGlobal { get { return def.SubType == ParameterSubType.Style || def.SubType == ParameterSubType.MDSStyle; } }

		/// <summary>The stored state of the parameter as the catalogue defines it (read by reflection).</summary>
		internal IPrjParameter PersParameter
		{
			get { return new PrjParameter(new Parameter(def, Channel, Device, Device ?? (IData)Channel)); }
		}

		public long Value
		{
			get { return IsGlobal ? Convert.ToInt64(SuperGlobalParameterList.Instance[def.SubType]) : value; }
			set
			{
				if (value == Value || Cancelled()) return;
				if (IsGlobal)
				{
					PrjParameter p = new PrjParameter(this);
					PrjParameter.RaiseGlobalParameterChanged(p, PrjParameter.GlobalParameterChangedPhase.Before);
					SuperGlobalParameterList.Instance.Set(def.SubType, value);
					PrjParameter.RaiseGlobalParameterChanged(p, PrjParameter.GlobalParameterChangedPhase.After);
				}
				else
					this.value = value;
				ChannelContentChanged();
				Finished();
			}
		}

		public string StringValue
		{
			get { return stringValue ?? ""; }
			set { if (value != stringValue && !Cancelled()) { stringValue = value; Finished(); } }
		}

		public float FloatValue
		{
			get { return floatValue; }
			set { if (value != floatValue && !Cancelled()) { floatValue = value; Finished(); } }
		}

		/// <summary>The symbol number shown: for BITMAP the image of the value, for symbols the value itself.</summary>
		public long ImageValue { get { return GetImageValue(Value); } }

		public long GetImageValue(long externalIndex)
		{
			Variable_Bitmap bitmap = def.Variable as Variable_Bitmap;
			return bitmap == null ? externalIndex : bitmap.SymbolOf(externalIndex);
		}

		internal void ResetValue()
		{
			Value = def.Init;
			StringValue = def.Default;
			FloatValue = def.FloatInit;
		}

		/// <summary>Raises OnClientCancel before a change; true when a handler cancels it.</summary>
		bool Cancelled() { return Database != null && Database.RaiseClientCancel(this, this); }

		/// <summary>Raises OnFinished once a change of the value is done.</summary>
		void Finished() { if (Database != null) Database.RaiseFinished(this, this); }

		/// <summary>A value that shows or hides communication objects changes the channel's content.</summary>
		void ChannelContentChanged()
		{
			if (Database == null || Channel == null) return;
			if (Channel.Application.CommunicationObjects.Cast<CommunicationObject>().Any(o => o.DependsOn(def.Name)))
				Database.RaiseClientCancel(this, Channel);
		}

		internal static IEnumerable<Parameter> All(IParametersList list)
		{
			return list.Cast<Parameter>().SelectMany(p => new[] { p }.Concat(All(p.Parameters)));
		}

		/// <summary>Parameters are equal when they stand for the same catalogue parameter (the program
		/// matches a channel's parameters with another channel's this way when copying settings).</summary>
		public override bool Equals(object obj) { Parameter p = obj as Parameter; return p != null && p.def == def; }
		public override int GetHashCode() { return def.GetHashCode(); }
		public override string ToString() { return Text; }
	}

	[Serializable]
	public class Option
	{
		public Option(long key, object value) { Key = key; Value = value; }
		public long Key { get; private set; }
		/// <summary>The text shown for the key.</summary>
		public object Value { get; private set; }
	}

	[Serializable]
	public class OptionStruct : IOptionStruct
	{
		internal readonly List<Option> Options = new List<Option>();
		public int Count { get { return Options.Count; } }
		public Option this[int index] { get { return Options[index]; } }
	}

	[Serializable]
	public class Variable_Enum : IVariable_Enum
	{
		internal Variable_Enum(OptionStruct options) { Option = options; }
		public IOptionStruct Option { get; private set; }
	}

	[Serializable]
	public class Variable_Signed : IVariable_Signed
	{
		internal Variable_Signed(int min, int max) { Min = min; Max = max; }
		public int Min { get; private set; }
		public int Max { get; private set; }
	}

	[Serializable]
	public class Variable_UnSigned : IVariable_UnSigned
	{
		internal Variable_UnSigned(uint min, uint max) { Min = min; Max = max; }
		public uint Min { get; private set; }
		public uint Max { get; private set; }
	}

	[Serializable]
	public class Variable_Float : IVariable_Float
	{
		internal Variable_Float(float min, float max) { Min = min; Max = max; }
		public float Min { get; private set; }
		public float Max { get; private set; }
	}

	/// <summary>Timer range in microseconds; Format ends in 'm' (mm:ss) or 's' (ss.f, the digit
	/// after the '.' is the count of fraction digits).</summary>
	[Serializable]
	public class Variable_Timer : IVariable_Timer
	{
		internal Variable_Timer(int min, int max, string format) { Min = min; Max = max; Format = format; }
		public int Min { get; private set; }
		public int Max { get; private set; }
		public string Format { get; private set; }
	}

	/// <summary>A choice of pictures: the stored value (external index) is the option key, the
	/// position in ImageList the internal index. The catalogue names the pictures; they are drawn
	/// from their names.</summary>
	[Serializable]
	public class Variable_Bitmap
	{
		readonly OptionStruct options;
		[NonSerialized] ArrayList imageList;

		internal Variable_Bitmap(OptionStruct options) { this.options = options; }

		public ArrayList ImageList
		{
			get
			{
				if (imageList == null)
				{
					imageList = new ArrayList();
					foreach (Option o in options.Options) imageList.Add(Draw(Convert.ToString(o.Value)));
				}
				return imageList;
			}
		}

		public int GetExternalIndex(int internalIndex)
		{
			return internalIndex >= 0 && internalIndex < options.Count ? (int)options[internalIndex].Key : -1;
		}

		public int GetInternalIndex(int externalIndex) { return options.Options.FindIndex(o => o.Key == externalIndex); }

		internal long SymbolOf(long externalIndex) { return externalIndex; }

		static Image Draw(string text)
		{
			Bitmap bitmap = new Bitmap(48, 32);
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 7f))
			{
				g.Clear(Color.White);
				g.DrawRectangle(Pens.Black, 0, 0, 47, 31);
				g.DrawString(text, font, Brushes.Black, new RectangleF(2, 2, 44, 28));
			}
			return bitmap;
		}
	}
}
