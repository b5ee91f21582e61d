// Stands in for the device's screen simulator (the panel's screen shown from a compiled image),
// which cannot be had here. It shows which image file it was last handed and the parts the image
// layout names (header values, section table, and per device the counts of its parts), read with
// the layout described at the top of MELMENEX.rcp.RCPData/src/RCPImage/RCPImage.cs, and the last
// context. The program (its Preview class) starts it as Simulation.exe, SimulationWithUnicode.exe
// or SimulationWithUnicode102.exe with standard input redirected and writes lines to it:
//   image <full path of the .pid file>
//   context <deviceIndex> <channelIndex> <guid>
//   close
// It ends on "close" or at the end of its input.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Simulation
{
	public class SimulationForm : Form
	{
		readonly TextBox imageBox = new TextBox();
		readonly Label contextLabel = new Label();
		string image = "(no image yet)";
		string context = "(no context yet)";

		public SimulationForm()
		{
			string name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
			Text = name + " - device screen (stand-in)";
			ClientSize = new Size(640, 420);

			contextLabel.Dock = DockStyle.Top;
			contextLabel.Height = 24;
			imageBox.Dock = DockStyle.Fill;
			imageBox.Multiline = true;
			imageBox.ReadOnly = true;
			imageBox.ScrollBars = ScrollBars.Both;
			imageBox.WordWrap = false;
			imageBox.Font = new Font(FontFamily.GenericMonospace, 8.5f);
			Controls.Add(imageBox);
			Controls.Add(contextLabel);
			ShowState();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Thread reader = new Thread(ReadInput);
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>
		/// Reads the commands from standard input; runs on its own thread.
		/// </summary>
		void ReadInput()
		{
			try
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					line = line.Trim();
					if (line == "close")
					{
						break;
					}
					string command = line;
					Invoke(new MethodInvoker(delegate { Handle(command); }));
				}
				BeginInvoke(new MethodInvoker(Close));
			}
			catch (InvalidOperationException)
			{
				// The window was closed by hand.
			}
		}

		void Handle(string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (command)
			{
				case "image":
					image = Describe(argument);
					break;
				case "context":
					string[] parts = argument.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					context = parts.Length == 3
						? string.Format("device {0}, channel {1}, {2}", parts[0], parts[1], parts[2])
						: "(bad context: " + argument + ")";
					break;
				case "":
					return;
				default:
					context = "(unknown command: " + line + ")";
					break;
			}
			ShowState();
		}

		void ShowState()
		{
			contextLabel.Text = "Context: " + context;
			imageBox.Text = image;
		}

		/// <summary>
		/// What the image file holds, read with the RCPImage layout.
		/// </summary>
		static string Describe(string path)
		{
			StringBuilder s = new StringBuilder();
			s.AppendLine("Image: " + path);
			byte[] b;
			try
			{
				b = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				s.AppendLine("cannot read: " + e.Message);
				return s.ToString();
			}
			s.AppendLine("Size: " + b.Length + " bytes");
			if (b.Length < 32 || Encoding.ASCII.GetString(b, 0, 4) != "RCPI")
			{
				s.AppendLine("no RCPI image");
				return s.ToString();
			}
			try
			{
				s.AppendFormat("Layout version {0}, code {1}", BitConverter.ToUInt16(b, 4), BitConverter.ToInt32(b, 24)).AppendLine();
				s.AppendFormat("Comm data: {0}, {1}, {2}, {3}, phys. address 0x{4:X4}, domain address {5}, {6}",
					BitConverter.ToInt16(b, 6), BitConverter.ToInt32(b, 8), BitConverter.ToInt16(b, 12), BitConverter.ToInt16(b, 14),
					BitConverter.ToUInt16(b, 16), BitConverter.ToInt16(b, 18), BitConverter.ToInt32(b, 20)).AppendLine();
				int devices = BitConverter.ToUInt16(b, 28);
				int count = BitConverter.ToUInt16(b, 30);
				s.AppendFormat("Devices {0}, sections {1}", devices, count).AppendLine();
				string[] kinds = { "?", "device", "system texts", "font", "user symbols" };
				for (int i = 0; i < count; i++)
				{
					int at = 32 + i * 12;
					int kind = BitConverter.ToUInt16(b, at);
					int index = BitConverter.ToUInt16(b, at + 2);
					int offset = BitConverter.ToInt32(b, at + 4);
					int length = BitConverter.ToInt32(b, at + 8);
					s.AppendFormat("  {0,-12} {1,2}  offset {2,6}  length {3,6}", kind < kinds.Length ? kinds[kind] : kind.ToString(), index, offset, length);
					if (kind == 1 && length > 0)
					{
						s.AppendLine().Append("      " + DescribeDevice(b, offset));
					}
					s.AppendLine();
				}
			}
			catch (Exception e)
			{
				s.AppendLine("damaged image: " + e.Message);
			}
			return s.ToString();
		}

		/// <summary>
		/// The counts of a device section's parts 2 to 4 (objects, group addresses, links, texts,
		/// symbols).
		/// </summary>
		static string DescribeDevice(byte[] b, int at)
		{
			at += 4 + BitConverter.ToInt32(b, at);		// part 1: parameters
			int links = at + 4;
			at = links + BitConverter.ToInt32(b, at);
			int objects = BitConverter.ToUInt16(b, links);
			links += 2 + objects;
			int addresses = BitConverter.ToUInt16(b, links);
			int linkCount = BitConverter.ToUInt16(b, links + 2 + addresses * 2);
			int texts = BitConverter.ToUInt16(b, at + 4);
			at += 4 + BitConverter.ToInt32(b, at);
			int symbols = BitConverter.ToUInt16(b, at + 4);
			return string.Format("objects {0}, addresses {1}, links {2}, texts {3}, symbols {4}", objects, addresses, linkCount, texts, symbols);
		}

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new SimulationForm());
		}
	}
}
