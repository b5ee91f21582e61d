using System;
using System.Data.SqlTypes;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MELMENEX.rcp.PlugInCommunication
{
	/// <summary>
	/// The calls of the plug-in to its host: a late-bound client of the host object handed in
	/// with IPlugInData.SetHost. Each member calls the host's method of the same name through the
	/// object's type, as the host's dispatch interface is called, and returns what the host returns.
	/// </summary>
	public class PlugInEvents
	{
		private object host;

		/// <param name="hostDispatch">the host object (PlugInData.HostDispatch)</param>
		/// <param name="plugInVersion">the host version (PlugInData.PlugInVersion); the host's method
		/// names and arguments are the same for every version</param>
		public PlugInEvents(object hostDispatch, string plugInVersion)
		{
			this.host = hostDispatch;
		}

		/// <summary>
		/// Calls the host's method <paramref name="name"/>. An exception the host's method throws is
		/// passed on as itself, not wrapped in a TargetInvocationException.
		/// </summary>
		private object Invoke(string name, params object[] args)
		{
			try
			{
				return host.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, host, args);
			}
			catch (TargetInvocationException e)
			{
				if (e.InnerException != null)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				throw;
			}
		}

		/// <summary>
		/// Asks the host to hide its window while the plug-in's window is open.
		/// </summary>
		public void HideHostWindow()
		{
			Invoke("HideHostWindow");
		}

		/// <summary>
		/// Creates a main group in the host; returns the host's id of the new group.
		/// </summary>
		public object CreateMainGroup(short address, string name)
		{
			return Invoke("CreateMainGroup", address, name);
		}

		/// <summary>
		/// Creates a middle group under the main group with the given id; returns the host's id.
		/// </summary>
		public object CreateMiddleGroup(object mainGroupId, short address, string name)
		{
			return Invoke("CreateMiddleGroup", mainGroupId, address, name);
		}

		/// <summary>
		/// Creates the group address main/middle/sub (by addresses); returns the host's id.
		/// </summary>
		public object CreateSubGroup(short mainGroup, string mainGroupName, short middleGroup, string middleGroupName, short subGroup, string name)
		{
			return Invoke("CreateSubGroup", mainGroup, mainGroupName, middleGroup, middleGroupName, subGroup, name);
		}

		public void DeleteMainGroup(object mainGroupId)
		{
			Invoke("DeleteMainGroup", mainGroupId);
		}

		public void DeleteMiddleGroup(object mainGroupId, object middleGroupId)
		{
			Invoke("DeleteMiddleGroup", mainGroupId, middleGroupId);
		}

		public void DeleteSubGroup(object mainGroupId, object middleGroupId, object subGroupId)
		{
			Invoke("DeleteSubGroup", mainGroupId, middleGroupId, subGroupId);
		}

		/// <summary>
		/// Links a communication object of the device to a group address.
		/// </summary>
		/// <param name="send">1 when the object sends on this address, else 0</param>
		/// <param name="groupSpeaker">1 when the object answers read requests, else 0</param>
		public void CreateAssociation(int deviceCommObjectId, object subGroupId, short send, short groupSpeaker)
		{
			Invoke("CreateAssociation", deviceCommObjectId, subGroupId, send, groupSpeaker);
		}

		/// <summary>
		/// Removes the link in the host and from the host's links the plug-in was handed.
		/// </summary>
		public void DeleteAssociation(int deviceCommObjectId, object subGroupId)
		{
			Invoke("DeleteAssociation", deviceCommObjectId, subGroupId);
			PlugInData.Instance.DeleteAssociation(deviceCommObjectId, subGroupId);
		}

		public void SetAcknowledgeFlag(int deviceCommObjectId, object subGroupId, int acknowledge)
		{
			Invoke("SetAcknowledgeFlag", deviceCommObjectId, subGroupId, acknowledge);
		}

		/// <summary>
		/// Hands the stored plug-in project to the host, which keeps it with the device.
		/// </summary>
		public void SetDeviceBlobData(SqlBinary blobData)
		{
			Invoke("SetDeviceBlobData", blobData);
		}

		/// <summary>
		/// Sets the device's physical address in the host; false when the host refuses it.
		/// </summary>
		public bool SetPhysAddr(int physicalAddress)
		{
			return (bool)Invoke("SetPhysAddr", physicalAddress);
		}

		public void SetInstallationPlace(string installationPlace)
		{
			Invoke("SetInstallationPlace", installationPlace);
		}
	}
}
