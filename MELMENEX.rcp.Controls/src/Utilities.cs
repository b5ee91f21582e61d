/*
 * Carries a reference channel's application and parameter values over to another channel while
 * keeping the project's user-bitmap reference counts in step. SetApplication switches to the
 * selectable application whose ItemID matches the reference's product-database GUID, first
 * releasing the bitmap references held by the channel's parameters and visible sub-channels.
 * SetParameterValues pairs each reference parameter with an equal target parameter, copies its
 * value by type and recurses into child parameter lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using ResourceFactory;
using MELMENEX.rcp.RCPEnums;
using System.IO.Compression;
using SourceGrid2;

namespace MELMENEX.rcp.Controls
{
    public sealed class Utilities
    {
		/// <summary>
		/// The private constructor keeps the class from being instantiated, since every member is
		/// static.
		/// </summary>
		private Utilities()
		{
		}

		#region SetApplication

		#region
		/// <summary>
		/// 
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="channelRef"></param>
		/// <returns></returns>
        public static bool SetApplication(IChannel channel, IChannel channelRef)
		{
			// Both channels already use the same product-database application, so nothing is
			// changed.
			if (CompareApplications(channel.Application, channelRef.Application))
			{
				return true;
			}
			for (int i = 0; i < channel.Applications.Count; i++)
			{
				MELMENEX.pp.BLogic.IPDApplication applicationNew = channel.Applications.Item(i);
				// A selectable application matches when its ItemID equals the reference
				// application's ProductDBGuid.
				if (((PDApplication)applicationNew).ItemID.Equals(((MELMENEX.pp.BLogic.Application)channelRef.Application).ProductDBGuid))
				{
					// Bitmap references held by the current parameters are released before
					// SetApplication replaces the application.
					ChangeUserSymbolReference(channel);
					channel.SetApplication(applicationNew);
					return true;
				}
			}
			// No application of this channel matches the reference, so the channel and its image
			// references stay as they are.
			return false;
		}

		/// <summary>
		/// ändert die RCP-UserSymbolReferences in die des neuen Kanals
		/// </summary>
		/// <param name="channel"></param>
		public static void ChangeUserSymbolReference(IChannel channel)
		{
			// An invisible channel returns here, so neither it nor its sub-channels release any
			// references.
			if (! channel.Visible)
			{
				return;
			}

			foreach(IParameter parameter in channel.Application.Parameters)
			{
                ChangeUserSymbolReference(parameter);
			}

			if (((Channel)channel).HasSubChannels)
			{
				MELMENEX.pp.BLogic.IChannelsList subChannels = ((Channel)channel).Channels;
				foreach(IChannel subChannel in subChannels)
				{
					ChangeUserSymbolReference(subChannel);
				}
			}
		}

		/// <summary>
		/// ändert die RCP-UserSymbolReferences des Parameters und der Subparameter
		/// </summary>
		/// <param name="parameter"></param>
		public static void ChangeUserSymbolReference(IParameter parameter)
		{
			// Users parameters hold a bitmap number in Value and image symbols hold it in
			// ImageValue, and one reference is removed for each.
			if (parameter.Type == ParamType.Users)
			{
				RCPData.InnerProject.RCPUserBitmaps.RemoveReference((int)parameter.Value);
			}
			else if (parameter.Type == ParamType.Symbol && ((Parameter)parameter).SubType == ParameterSubType.Image)
			{
				RCPData.InnerProject.RCPUserBitmaps.RemoveReference((int)((Parameter)parameter).ImageValue);
			}

			foreach(IParameter subparam in parameter.Parameters)
			{
				ChangeUserSymbolReference(subparam);
			}
		}

		#endregion

		#region Compare
		public static bool CompareApplications(IApplications applications, IApplication application)
		{
			for (int i = 0; i < applications.Count; i++)
			{
				MELMENEX.pp.BLogic.IPDApplication applicationOrig = applications.Item(i);
				if (((PDApplication)applicationOrig).ItemID.Equals(((MELMENEX.pp.BLogic.Application)application).ProductDBGuid))
				{
					return true;
				}
			}
			return false;
		}

		public static bool CompareApplications(IApplication a1, IApplication a2)
		{
			return ((MELMENEX.pp.BLogic.Application)a1).ProductDBGuid.Equals(((MELMENEX.pp.BLogic.Application)a2).ProductDBGuid);
		}
		#endregion

		#endregion

		#region SetParameterValues
		private static IParameter GetCorresponding(IParametersList pList, IParameter parameter)
		{
			foreach(IParameter p in pList)
			{
				if (p.Equals(parameter))
				{
					return p;
				}
			}
			return null;
		}

        //
        // Hier wird einfach der ganze Wert kopiert
        //
		public static void SetParameterValues(IParametersList pList, IParametersList pRefList)
		{
			// Indices into pRefList of reference parameters with no equal parameter in pList, each
			// held once.
			ArrayList notFound = new ArrayList(pRefList.Count);
			int pRefListCount = pRefList.Count;

			bool isParameterFound = true;
			bool isInitial = true;

			// The first pass visits every reference parameter, and later passes retry only
			// unmatched ones while the previous pass matched at least one. For example, with
			// indices 1 and 2 unmatched after pass one, a pass matching only 2 leaves [1] and runs
			// again, and if 1 still fails the loop ends.
			while ((isParameterFound && notFound.Count > 0) || isInitial)
			{
				isParameterFound = false;

				for(int ii = 0; ii < pRefListCount; ii++)
				{
					// After the first pass only the reference parameters still unmatched are tried
					// again.
					if (!isInitial && !notFound.Contains(ii))
					{
						continue;
					}
					IParameter pRef = pRefList.Item(ii);
					IParameter p = GetCorresponding(pList, pRef);

					if (p == null)
					{
						// An index is recorded once, however many passes miss it.
						if (!notFound.Contains(ii))
						{
							notFound.Add(ii);
						}
					}
					else
					{
						isParameterFound = true;
						// Removes the matched index from the unmatched list, where it occurs at
						// most once.
						for(int i = 0; i < notFound.Count; i++)
						{
							if ((int)notFound[i] == ii)
							{
								notFound.RemoveAt(i);
							}
						}

						switch (p.Type)
						{
							case ParamType.Alpha:
								p.StringValue = pRef.StringValue;
								break;
							// Channel-name parameters also rename their channel to the copied
							// text.
							case ParamType.ChannelName:
								p.StringValue = pRef.StringValue;
								((Channel)p.Channel).SetNewChannelName(p.StringValue);
								break;
							case ParamType.Float:
								p.FloatValue = pRef.FloatValue;
								break;
							case ParamType.Symbol:
								// For image symbols the old bitmap reference is released and the
								// reference parameter's one added before Value is copied, keeping
								// the counts balanced.
								if (((Parameter)p).SubType == ParameterSubType.Image)
								{
									RCPData.InnerProject.RCPUserBitmaps.RemoveReference((int)((Parameter)p).ImageValue );
									RCPData.InnerProject.RCPUserBitmaps.AddReference((int)((Parameter)pRef).ImageValue );
								}
								p.Value = pRef.Value;
								break;
							case ParamType.Users:
								RCPData.InnerProject.RCPUserBitmaps.RemoveReference((int) p.Value);
								RCPData.InnerProject.RCPUserBitmaps.AddReference((int) pRef.Value);
								p.Value = pRef.Value;
								break;
							case ParamType.BitField:
								p.StringValue = pRef.StringValue;
								p.Value = pRef.Value;
								break;
							// Constants keep their own value.
							case ParamType.Constant:
								break;
							default:
								p.Value = pRef.Value;
								break;
						}

						// Sub-parameters are matched and copied by the same rules, recursively.
						if (p.Parameters.Count > 0)
						{
							SetParameterValues(p.Parameters, pRef.Parameters);
						}
					}
				}
				isInitial = false;
			}
		}
		#endregion

    }
}
