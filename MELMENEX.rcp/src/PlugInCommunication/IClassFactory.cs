using System;
using System.Runtime.InteropServices;

namespace MELMENEX.rcp.PlugInCommunication
{
	/// <summary>
	/// The COM class factory through which the host creates the plug-in object.
	/// </summary>
	[Guid("00000001-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClassFactory
	{
		IntPtr CreateInstance(IntPtr pUnkOuter, ref Guid riid);
		void LockServer([MarshalAs(UnmanagedType.Bool)] bool fLock);
		IntPtr RemoteCreateInstance(ref Guid riid);
		void RemoteLockServer([MarshalAs(UnmanagedType.Bool)] bool fLock);
	}
}
