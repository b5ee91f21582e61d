// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// SourceLibrary: the scrolling base control, the typed combo box and the blocking drop-down.
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SourceLibrary.ComponentModel;

namespace SourceLibrary.ComponentModel
{
	/// <summary>What a combo box asks of its editor: the choices and their display text.</summary>
	public interface IValidator
	{
		ICollection StandardValues { get; set; }
		string ValueToDisplayString(object value);
	}
}

namespace SourceLibrary.Windows.Forms
{
	/// <summary>
	/// A control with its own scroll bars over a content area of CustomScrollArea. The bars are
	/// shown only when the content does not fit, and the properties return null while hidden.
	/// </summary>
	public class CustomScrollControl : UserControl
	{
		private readonly HScrollBar hBar = new HScrollBar();
		private readonly VScrollBar vBar = new VScrollBar();
		private Size scrollArea;

		public CustomScrollControl()
		{
			hBar.Visible = vBar.Visible = false;
			hBar.SmallChange = vBar.SmallChange = 20;
			hBar.ValueChanged += delegate { ScrollBarChanged(hBar, true); };
			vBar.ValueChanged += delegate { ScrollBarChanged(vBar, false); };
			hBar.VisibleChanged += delegate { OnViewChanged(); };
			vBar.VisibleChanged += delegate { OnViewChanged(); };
			Controls.Add(hBar);
			Controls.Add(vBar);
		}

		public HScrollBar HScrollBar { get { EnsureLayout(); return hBar.Visible ? hBar : null; } }

		public VScrollBar VScrollBar { get { EnsureLayout(); return vBar.Visible ? vBar : null; } }

		/// <summary>The scroll offset (positive x/y into the content).</summary>
		public Point CustomScrollPosition
		{
			get { return new Point(hBar.Visible ? hBar.Value : 0, vBar.Visible ? vBar.Value : 0); }
			set
			{
				if (hBar.Visible)
					hBar.Value = Math.Max(0, Math.Min(MaxValue(hBar), value.X));
				if (vBar.Visible)
					vBar.Value = Math.Max(0, Math.Min(MaxValue(vBar), value.Y));
			}
		}

		/// <summary>Size of the whole content.</summary>
		public Size CustomScrollArea
		{
			get { return scrollArea; }
			set { scrollArea = value; RecalcScrollBars(); }
		}

		/// <summary>Client (display) rectangle to content coordinates.</summary>
		public Rectangle RectangleRelativeToAbsolute(Rectangle r)
		{
			Point offset = CustomScrollPosition;
			r.Offset(offset.X, offset.Y);
			return r;
		}

		/// <summary>The client area not covered by the scroll bars.</summary>
		internal Rectangle ViewRectangle
		{
			get
			{
				Size client = ClientSize;
				return new Rectangle(0, 0, Math.Max(0, client.Width - (vBar.Visible ? vBar.Width : 0)), Math.Max(0, client.Height - (hBar.Visible ? hBar.Height : 0)));
			}
		}

		internal virtual void EnsureLayout() { }

		internal virtual void OnViewChanged() { }

		internal virtual void OnScrollChanged(bool horizontal) { }

		internal virtual void LayoutContent()
		{
			RecalcScrollBars();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			LayoutContent();
			base.OnSizeChanged(e);
		}

		internal void RecalcScrollBars()
		{
			Size client = ClientSize;
			int vw = SystemInformation.VerticalScrollBarWidth, hh = SystemInformation.HorizontalScrollBarHeight;
			bool needV = scrollArea.Height > client.Height;
			bool needH = scrollArea.Width > client.Width - (needV ? vw : 0);
			if (needH && !needV)
				needV = scrollArea.Height > client.Height - hh;
			int viewW = Math.Max(0, client.Width - (needV ? vw : 0)), viewH = Math.Max(0, client.Height - (needH ? hh : 0));
			vBar.Bounds = new Rectangle(viewW, 0, vw, viewH);
			hBar.Bounds = new Rectangle(0, viewH, viewW, hh);
			SetBar(vBar, needV, scrollArea.Height, viewH);
			SetBar(hBar, needH, scrollArea.Width, viewW);
			OnViewChanged();
		}

		private static void SetBar(ScrollBar bar, bool visible, int total, int view)
		{
			if (!visible)
			{
				bar.Value = 0;
				bar.Visible = false;
				return;
			}
			bar.Minimum = 0;
			bar.Maximum = Math.Max(0, total - 1);
			bar.LargeChange = Math.Max(1, view);
			if (bar.Value > MaxValue(bar))
				bar.Value = MaxValue(bar);
			bar.Visible = true;
		}

		private static int MaxValue(ScrollBar bar)
		{
			return Math.Max(0, bar.Maximum - bar.LargeChange + 1);
		}

		private void ScrollBarChanged(ScrollBar bar, bool horizontal)
		{
			if (bar.Value > MaxValue(bar))
				bar.Value = MaxValue(bar);
			else
				OnScrollChanged(horizontal);
		}
	}

	/// <summary>A text box with a drop-down button whose value is one of the validator's standard values.</summary>
	public class ComboBoxTyped : UserControl
	{
		private readonly TextBox textBox = new TextBox();
		private readonly Button button = new Button();
		private object value;

		public ComboBoxTyped()
		{
			textBox.BorderStyle = BorderStyle.None;
			textBox.BackColor = SystemColors.Window;
			textBox.Dock = DockStyle.Fill;
			button.Dock = DockStyle.Right;
			button.Width = 18;
			button.TabStop = false;
			button.Text = "\u25BC";
			button.Font = new Font(FontFamily.GenericSansSerif, 6);
			button.Click += delegate { ShowStandardValues(); };
			BackColor = SystemColors.Window;
			Controls.Add(textBox);
			Controls.Add(button);
		}

		public TextBox TextBox { get { return textBox; } }

		public IValidator Validator { get; set; }

		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				textBox.Text = Validator != null ? Validator.ValueToDisplayString(value) : value == null ? string.Empty : value.ToString();
			}
		}

		/// <summary>Index of Value within Validator.StandardValues, or -1.</summary>
		public int SelectedIndex
		{
			get
			{
				if (Validator == null || Validator.StandardValues == null)
					return -1;
				int index = 0;
				foreach (object item in Validator.StandardValues)
				{
					if (Equals(item, value))
						return index;
					index++;
				}
				return -1;
			}
			set
			{
				if (Validator == null || Validator.StandardValues == null)
					return;
				int index = 0;
				foreach (object item in Validator.StandardValues)
				{
					if (index++ == value)
					{
						Value = item;
						if (SelectedIndexChanged != null)
							SelectedIndexChanged(this, EventArgs.Empty);
						return;
					}
				}
			}
		}

		public event EventHandler DropDownOpen;
		public event EventHandler DropDownClosed;
		public event EventHandler SelectedIndexChanged;

		/// <summary>The typed text when it may be free text and differs from Value, otherwise Value.</summary>
		internal object EditedValue
		{
			get
			{
				if (!textBox.ReadOnly && textBox.Text != (Validator != null ? Validator.ValueToDisplayString(value) : Convert.ToString(value)))
					return textBox.Text;
				return value;
			}
		}

		protected virtual void OnDropDownOpen(EventArgs e)
		{
			if (DropDownOpen != null)
				DropDownOpen(this, e);
		}

		protected virtual void OnDropDownClosed(EventArgs e)
		{
			if (DropDownClosed != null)
				DropDownClosed(this, e);
		}

		private void ShowStandardValues()
		{
			if (Validator == null || Validator.StandardValues == null)
				return;
			OnDropDownOpen(EventArgs.Empty);
			using (ListBox list = new ListBox())
			{
				list.BorderStyle = BorderStyle.FixedSingle;
				foreach (object item in Validator.StandardValues)
					list.Items.Add(Validator.ValueToDisplayString(item));
				list.Width = Width;
				list.Height = Math.Min(200, list.ItemHeight * Math.Max(1, list.Items.Count) + 4);
				list.SelectedIndex = SelectedIndex < list.Items.Count ? SelectedIndex : -1;
				list.Click += delegate { SelectedIndex = list.SelectedIndex; textBox.Focus(); };
				using (DropDownCustom dropDown = new DropDownCustom(this, list))
					dropDown.ShowDropDown();
			}
			textBox.Focus();
			OnDropDownClosed(EventArgs.Empty);
		}
	}

	/// <summary>
	/// A borderless pop-up holding InnerControl below (or above) ParentControl. ShowDropDown
	/// blocks until the pop-up closes: on deactivation, focus loss, Escape or Enter.
	/// </summary>
	public class DropDownCustom : IDisposable
	{
		private Form form;

		public DropDownCustom() { }

		public DropDownCustom(Control parentControl, Control innerControl)
		{
			ParentControl = parentControl;
			InnerControl = innerControl;
		}

		public Control InnerControl { get; set; }

		public Control ParentControl { get; set; }

		public void ShowDropDown()
		{
			Control inner = InnerControl;
			form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.Manual;
			form.KeyPreview = true;
			form.ClientSize = inner.Size;
			inner.Dock = DockStyle.Fill;
			form.Controls.Add(inner);

			Rectangle screen = Screen.FromControl(ParentControl).WorkingArea;
			Point location = ParentControl.PointToScreen(new Point(0, ParentControl.Height));
			if (location.Y + form.Height > screen.Bottom)
				location.Y = ParentControl.PointToScreen(Point.Empty).Y - form.Height;
			location.X = Math.Max(screen.Left, Math.Min(location.X, screen.Right - form.Width));
			form.Location = location;

			EventHandler close = delegate { form.Hide(); };
			form.Deactivate += close;
			inner.LostFocus += close;
			form.KeyUp += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter)
					form.Hide();
			};
			form.Show(ParentControl.FindForm());
			// The control whose click opened the list may still hold the mouse; taking it and letting
			// it go frees it, so that a press on an item reaches the list.
			inner.Capture = true;
			inner.Capture = false;
			inner.Focus();
			while (form.Visible && !ParentControl.IsDisposed)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			inner.LostFocus -= close;
			form.Hide();
			form.Controls.Remove(inner);
		}

		/// <summary>Disposes the pop-up, not the inner control.</summary>
		public void Dispose()
		{
			if (form != null)
				form.Dispose();
			form = null;
		}
	}
}
