/*
 * Base form whose helper reports whether the focused control is a button with a Cancel dialog
 * result, so subclasses can skip validation.
 */
using System.Windows.Forms;

namespace MELMENEX.rcp.Controls
{
	public class FormBase : System.Windows.Forms.Form
	{
		public FormBase()
		{
		}

		
		protected virtual bool FocusOnCancelButton()
		{
			Control c = ActiveControl;
			if(c != null)
			{
				if(c is Button)
				{
					Button b = (Button)c;
					if(b.DialogResult == DialogResult.Cancel)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
