/*
 * Grid cell that, after a successful edit, copies its value as a long into the IParameter in Tag
 * and tells that parameter's device that parameters changed.
 */
using System;
using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using SourceGrid2.VisualModels;
using System.Drawing.Drawing2D;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary for ParameterCell.
	/// </summary>
	public class ParameterCell : Cell
	{
		public ParameterCell()
		{
		}
        public override bool EndEdit(bool p_bCancel)
        {
            bool val = base.EndEdit(p_bCancel);
            if (val)
            {
              IParameter p = (IParameter)this.Tag;
              // Skips the write and the notification when the value or parameter is null or the
              // value is unchanged.
              if (this.Value != null && p != null && p.Value != Convert.ToInt64(this.Value))
              {
                p.Value = Convert.ToInt64(this.Value);
                p.Device.ParametersChanged();
              }
            }
            return val;
        }
	}
}
