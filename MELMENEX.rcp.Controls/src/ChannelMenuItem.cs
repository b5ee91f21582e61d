/*
 * A menu item that carries an IChannel along with its caption and click handler, so the handler
 * can read back which channel the clicked entry stands for.
 */
using System;
using System.Windows.Forms;

using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	public class ChannelMenuItem : MenuItem
	{
		private IChannel channel;

		/// <summary>
		/// MenuItem constructor.
		/// </summary>
		public ChannelMenuItem(IChannel channel, string name, EventHandler eh)  
			: base(name, eh)
		{
			this.Channel = channel;
		}

		/// <summary>
		/// Channel 
		/// </summary>
		public IChannel Channel
		{
			get
			{
				return channel;
			}
			set
			{
				this.channel = value;
			}
		}
	}
}
