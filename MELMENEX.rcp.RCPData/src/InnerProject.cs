/*
 * Creates, loads and re-saves a project kept as a binary blob, and holds the resources shared by
 * the whole program (supports, system texts, user bitmaps, font, channel names and family code) in
 * static fields. GetProjectData either builds a new project through GetNewProject and SetPath, or
 * reads the blob in DeserializeProject, where ProjectBinder limits the types read and
 * InitStaticProperties copies the loaded resources into the statics. The host first fills static
 * hashtables through SetActualProjectData, SetActualActions and SetPPDevice and sets ForceUpdate.
 * UpdateProjectedActions then matches the actions against those maps, removes associations and
 * actions that no longer match, and clears ForceUpdate and Device. GetUpdatedBlob reloads a blob,
 * rewrites external group address IDs from the address map and serializes it again. AskForLanguage
 * lets the user choose a culture from the language XML files found in the program directory.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Threading;
using System.Security.Permissions;
using System.Globalization;
using System.Data.SqlTypes;

using MELMENEX.pp.Persistence;
using MELMENEX.pp.ProductData;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using MELMENEX.pp.PDBEnums;

using Action = MELMENEX.pp.BLogic.Action;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Holds one project, its internal addresses, a new-project flag and per-instance copies of the
	/// shared resources, and writes them through ISerializable under a version number.
	/// </summary>
	[Serializable]
	public class InnerProject : ISerializable
	{
		/// <summary>
		/// Always written as 3. The reading constructor uses the stored value to decide which
		/// entries exist: below 2 only project, addresses and flag; from 2 also the resources and
		/// code; from 3 also channel names and the super global list.
		/// </summary>
		int version = 3;
		/// <summary>
		/// When left null, the RCPSystemTexts getter asks through a new AskForLanguage instead.
		/// </summary>
		public static IAskForLanguage askForLanguage;

		/// <summary>
		/// These statics are shared by every instance, so the instance whose InitStaticProperties
		/// ran last decides what the getters below return.
		/// </summary>
		static RCPSupports rcpSupports;
		static RCPUserBitmaps rcpUserBitmaps;
		static RCPFont rcpFont;
		static RCPSystemTexts rcpSystemTexts;
		static ChannelNameList channelNameList;

		IProject project;
		InternalAddresses internalAddresses = null;
		bool newProject = false;

		/// <summary>
		/// These public copies are filled by the deserializing constructor (codePrivate also by
		/// GetNewProject) and only reach the static getters through InitStaticProperties.
		/// </summary>
		public RCPSupports rcpSupportsPrivate;
		public RCPSystemTexts rcpSystemTextsPrivate;

		public RCPUserBitmaps rcpUserBitmapsPrivate;
		public RCPFont rcpFontPrivate;

		public ChannelNameList channelNameListPrivate;

		public int codePrivate;

		SuperGlobalParameterList superGlobalList;


		/// <summary>
		/// Built and filled on the first get. Setting null makes the next get build a fresh list.
		/// </summary>
		public static ChannelNameList ChannelNameList
		{
			get
			{
				if (channelNameList == null)
				{
					channelNameList = new ChannelNameList();
					channelNameList.Fill();
				}
				return channelNameList;
			}
			set
			{
				channelNameList = value;
			}
		}

		public static RCPSupports RCPSupports
		{
			get
			{
				if (rcpSupports == null)
				{
					// Built with the current static Code, so Code must be set before the first
					// read; GetProjectData does this as its first step.
					rcpSupports = new RCPSupports(Code);
				}
				return rcpSupports;
			}
			set
			{
				rcpSupports = value;
			}
		}

		public static RCPUserBitmaps RCPUserBitmaps
		{
			get
			{
				if (rcpUserBitmaps == null)
				{
					rcpUserBitmaps = new RCPUserBitmaps(new SymbolManagement());
				}

				return rcpUserBitmaps;
			}
			set
			{
				rcpUserBitmaps = value;
			}
		}

		public static RCPFont RCPFont
		{
			get
			{
				// Without Unicode support this returns null even when a font was set. Reading
				// RCPSupports here may itself create the supports object.
				if (!RCPSupports.SupportsUnicode)
				{
                    return null;
				}
				if (rcpFont == null)
					rcpFont = new RCPFont(RCPSystemTexts);
				return rcpFont;
			}
			set
			{
				rcpFont = value;
			}
		}

		public static RCPSystemTexts RCPSystemTexts
		{
			get
			{
				if (!RCPSupports.SupportsUnicode)
				{
                    return null;
				}
				if (rcpSystemTexts == null)
				{
					// If construction throws, the message is shown and null is returned. Because
					// the field stays null, the next get tries again.
					try
					{
						if (askForLanguage == null)
						{
							rcpSystemTexts = new RCPSystemTexts(new AskForLanguage());
						}
						else
						{
							rcpSystemTexts = new RCPSystemTexts(askForLanguage);
						}
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message);
					}
				}
				return rcpSystemTexts;
			}
			set
			{
				rcpSystemTexts = value;
			}
		}

		public bool NewProject
		{
			get
			{
				return newProject;
			}
			set
			{
				newProject = value;
			}
		}

		public int Version
		{
			get
			{
				return version;
			}
		}





		/// <summary>
		/// The handlers are static methods, so a removed delegate equals an added one. Removing
		/// before adding keeps at most one subscription per event, however many instances are
		/// created.
		/// </summary>
		public InnerProject()
		{
			superGlobalList = SuperGlobalParameterList.Instance;
			PrjParameter.GlobalParameterChanged -= new PrjParameter.GlobalParameterChangedEventHandler(PrjParameter_GlobalParameterChanged);
			PrjParameter.ManufacturerSymbolInitialized -= new PrjParameter.ManufacturerSymbolInitializedEventHandler(PrjParameter_ManufacturerSymbolInitialized);
			PrjParameter.GlobalParameterChanged += new PrjParameter.GlobalParameterChangedEventHandler(PrjParameter_GlobalParameterChanged);
			PrjParameter.ManufacturerSymbolInitialized += new PrjParameter.ManufacturerSymbolInitializedEventHandler(PrjParameter_ManufacturerSymbolInitialized);
		}

		/// <summary>
		/// Reads only the instance copies. The statics are left unchanged until
		/// InitStaticProperties is called, as DeserializeProject does.
		/// </summary>
		protected InnerProject(SerializationInfo info, StreamingContext context)
		{
			PrjParameter.GlobalParameterChanged -= new PrjParameter.GlobalParameterChangedEventHandler(PrjParameter_GlobalParameterChanged);
			PrjParameter.ManufacturerSymbolInitialized -= new PrjParameter.ManufacturerSymbolInitializedEventHandler(PrjParameter_ManufacturerSymbolInitialized);
			PrjParameter.GlobalParameterChanged += new PrjParameter.GlobalParameterChangedEventHandler(PrjParameter_GlobalParameterChanged);
			PrjParameter.ManufacturerSymbolInitialized += new PrjParameter.ManufacturerSymbolInitializedEventHandler(PrjParameter_ManufacturerSymbolInitialized);
			version = info.GetInt32("version");

			project = (IProject)info.GetValue("project", typeof(IProject));
			internalAddresses = (InternalAddresses)info.GetValue("internalAddresses", typeof(InternalAddresses));
			newProject = info.GetBoolean("newProject");

			if (version >= 2)
			{
				rcpSupportsPrivate = (RCPSupports)info.GetValue("rcpSupports", typeof(RCPSupports));
				rcpSystemTextsPrivate = (RCPSystemTexts)info.GetValue("rcpSystemTexts", typeof(RCPSystemTexts));
				// Re-initialises the culture from the stored culture name after reading the texts.
				if (rcpSystemTextsPrivate != null)
				{
					rcpSystemTextsPrivate.InitCulture(rcpSystemTextsPrivate.CultureName);
				}
				rcpUserBitmapsPrivate = (RCPUserBitmaps)info.GetValue("rcpUserBitmaps", typeof(RCPUserBitmaps));
				rcpFontPrivate = (RCPFont)info.GetValue("rcpFont", typeof(RCPFont));
				codePrivate = info.GetInt32("code");
			}
			if (version >= 3)
			{
				channelNameListPrivate = (ChannelNameList)info.GetValue("channelNameList", typeof(ChannelNameList));

				// The MDS symbol index offset must follow the loaded bitmaps before other code
				// uses the list.
				if (rcpUserBitmapsPrivate != null) GlobalMDSSymbolList.IndexOffset = rcpUserBitmapsPrivate.FirstMDSIndex;
				// If the super global list cannot be read, the exception is swallowed and
				// SuperGlobalParameterList.Instance keeps its previous value.
				try
				{
					superGlobalList = (SuperGlobalParameterList)info.GetValue("superGlobalList", typeof(SuperGlobalParameterList));
					SuperGlobalParameterList.Instance = superGlobalList;	
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Before an MDSStyle parameter changes, the bitmaps are told and reference removal is
		/// blocked. The After phase of any global parameter unblocks it, so the two phases must
		/// come in pairs.
		/// </summary>
		private static void PrjParameter_GlobalParameterChanged(PrjParameter parameter, PrjParameter.GlobalParameterChangedEventArgs eventArgs)
		{
			switch (eventArgs.Phase)
			{
				case PrjParameter.GlobalParameterChangedPhase.Before:
					if (((IPrjParameter)parameter).Parameter.SubType == ParameterSubType.MDSStyle)
					{
						RCPUserBitmaps.MDSStyleChanged();
						RCPUserBitmaps.BlockRemoveReference = true;
					}
					break;
				case PrjParameter.GlobalParameterChangedPhase.After:
					RCPUserBitmaps.BlockRemoveReference = false;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Convert.ToUInt16 throws OverflowException if the image value is outside 0 to 65535.
		/// </summary>
		private static void PrjParameter_ManufacturerSymbolInitialized(PrjParameter parameter, EventArgs eventArgs)
		{
			RCPUserBitmaps.AddReference(Convert.ToUInt16(parameter.ImageValue));
		}

		#region ISerializable Members

		/// <summary>
		/// Writes the static resources and static code, not the instance copies, so a saved blob
		/// holds whatever the statics contain at save time. The keys match those read by the
		/// protected constructor.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("version", version);

			info.AddValue("project", project);
			info.AddValue("internalAddresses", internalAddresses);
			info.AddValue("newProject", newProject);

			info.AddValue("rcpSupports", rcpSupports);
			info.AddValue("rcpUserBitmaps", rcpUserBitmaps);
			info.AddValue("rcpFont", rcpFont);
			info.AddValue("rcpSystemTexts", rcpSystemTexts);

			info.AddValue("code", code);
			info.AddValue("channelNameList", channelNameList);
			info.AddValue("superGlobalList", superGlobalList);
		}

		#endregion

		public IProject Project
		{
			get
			{
				return project;
			}
			set
			{
				project = value;
			}
		}

		/// <summary>
		/// Throws NullReferenceException if the project is not a Project, because the as cast then
		/// gives null.
		/// </summary>
		public IDevicesList RCPDevicesList
		{
			get
			{
				return (project as Project).RCPDevicesList;
			}
		}

		/// <summary>
		/// Created on first read, so callers never get null unless null was set.
		/// </summary>
		public InternalAddresses InternalAddresses
		{
			get
			{
				if (internalAddresses == null)
				{
					internalAddresses = new InternalAddresses();
				}
				return internalAddresses;
			}
			set
			{
				internalAddresses = value;
			}
		}




		/// <summary>
		/// Static code used by RCPSupports and GetProjectData; it can differ from the instance's
		/// codePrivate that GetCode returns.
		/// </summary>
		static int code;

		private static int Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public int GetCode()
		{
			return codePrivate;
		}

		#region public static methods for retrieving data from Access database

		/// <summary>
		/// Reads a project from a database blob and makes it the active one.
		/// </summary>
		private static InnerProject DeserializeProject(object dataBlob)
		{
			InnerProject ip = null;

			IFormatter formatter = new BinaryFormatter();
			// Every type in the stream passes through ProjectBinder, so a blob naming any other
			// type fails with SerializationException.
			formatter.Binder = new ProjectBinder();
			// The argument must be a SqlBinary; any other type throws InvalidCastException.
			Stream stream = new MemoryStream(((SqlBinary)dataBlob).Value);
			ip = (InnerProject)formatter.Deserialize(stream);
			stream.Close();

			// Must come after deserializing: it replaces the statics with the loaded resources
			// before the project subscribes its events.
			ip.InitStaticProperties();
			(ip.Project as Project).SubscribeEvents();

			return ip;
		}

		/// <summary>
		/// Copies every resource, including nulls. A null resets that static, so its lazy getter
		/// builds a fresh default on the next read.
		/// </summary>
		public void InitStaticProperties()
		{
			RCPSupports = rcpSupportsPrivate;
			RCPSystemTexts = rcpSystemTextsPrivate;
			RCPUserBitmaps = rcpUserBitmapsPrivate;
			RCPFont = rcpFontPrivate;
			ChannelNameList = channelNameListPrivate;
			// A stored code of 0 or less keeps the code already set, for example the one
			// GetProjectData received.
			if (codePrivate > 0)
			{
				Code = codePrivate;
			}
		}

		/// <summary>
		/// Sets the static Code first so any RCPSupports built later uses it. Both host branches
		/// behave alike; only the first also reads RCPDevicesList after loading, which fails early
		/// if the project is not a Project. An unknown host throws NotSupportedException.
		/// </summary>
		public static InnerProject GetProjectData(string host, object dataBlob, int code)
		{
			Code = code;

			Utilities.WriteLine(string.Format("Info InnerProject_GetProjectData(host={0}, code={1})", host, code.ToString()));

			InnerProject ip = null;

			switch (host)
			{
				case ("POWERPRO_40"):
					// A null reference or a SQL null blob starts a new project; GetNewProject sets
					// NewProject and codePrivate.
					if (dataBlob == null || ((SqlBinary)dataBlob).IsNull)
					{
						Utilities.WriteLine("Info InnerProject_GetProjectData(innerProject = null)");
						ip = new InnerProject();
						ip.project = ip.GetNewProject(host, code);
					}
					else
					{
						try
						{
							ip = DeserializeProject(dataBlob);
							IDevicesList rcpDevicesList = ip.RCPDevicesList;
							Utilities.WriteLine(string.Format("Info InnerProject_GetProjectData(InnerProject={0}bytes) was successfully deserialized", ((SqlBinary)dataBlob).Value.Length.ToString()));
							UpdateProjectedActions(host, ip);
						}
						catch (SerializationException see)
						{
							Utilities.WriteLine(see.Message);
							throw see;
						}
						catch (ArgumentNullException ane)
						{
							Utilities.WriteLine(ane.Message);
							throw ane;
						}
						catch (Exception e)
						{
							Utilities.WriteLine(e);
							throw e;
						}
					}
					break;
				case ("ETS3 PROFESSIONAL"):
				case ("ETS2V13"):
					if (dataBlob == null || ((SqlBinary)dataBlob).IsNull)
					{
						Utilities.WriteLine("Info InnerProject_GetProjectData(innerProject = null)");
						ip = new InnerProject();
						ip.project = ip.GetNewProject(host, code);
					}
					else
					{
						try
						{
							ip = DeserializeProject(dataBlob);
							Utilities.WriteLine(string.Format("Info InnerProject_GetProjectData(InnerProject={0}bytes) was successfully deserialized", ((SqlBinary)dataBlob).Value.Length.ToString()));
							UpdateProjectedActions(host, ip);
						}
						catch (SerializationException see)
						{
							Utilities.WriteLine(see.Message);
							throw see;
						}
						catch (ArgumentNullException ane)
						{
							Utilities.WriteLine(ane.Message);
							throw ane;
						}
						catch (Exception e)
						{
							Utilities.WriteLine(e.Message);
							throw e;
						}
					}
					break;
				default:
					Utilities.WriteLine("Error InnerProject_GetProjectData()" + "Unbekanntes Hauptprogramm " + host);
					throw new NotSupportedException("Unbekanntes Hauptprogramm " + host);
			}
			return ip;
		}


		/// <summary>
		/// Creates a project in a plug-in-mode PrjDatabase with fixed name, number, ID, product
		/// database name, version and manufacturer. It stamps Created and Changed with the current
		/// time, resolves the product database through SetPath (which throws if no family matches
		/// code) and marks the instance as new.
		/// </summary>
		public IProject GetNewProject(string host, int code)
		{

			codePrivate = code;

			Utilities.WriteLine(string.Format("Info InnerProject_GetNewProject(host={0}, code={1})", host, code.ToString()));

			IPrjDatabase db = new PrjDatabase();
			(db as PrjDatabase).PlugIn = true;
			IProjects projects = db.Projects;
			IProject project = null;
			int i = 0;
			// AddNew fills project through the ref parameter.
			projects.AddNew(ref project, ref i);

			(project as Project).SerializeAll = true;

			project.Name = "ppTest";
			project.Number = 1;
			project.ProjectID = "1";

			project.Created = DateTime.Now;
			project.Changed = DateTime.Now;
			project.ProductDatabaseName = "MELMENEX_RCP";
			project.ProductDatabaseVersion = "1.0.0.0";

			SetPath(db, project, code);

			project.Manufacturer = 7;

			NewProject = true;

			return project;
		}

		void SetPath(IPrjDatabase db, IProject project, int code)
		{
			string path = Assembly.GetExecutingAssembly().CodeBase;

			// Without a triple slash the whole CodeBase is kept and only the cut at the last slash
			// applies.
			int posOfColons = path.IndexOf(@"///");
			if (posOfColons > -1)
				path = path.Substring(posOfColons + 3, path.Length - (posOfColons + 3));

			// If no slash remains, LastIndexOf gives -1 and Substring throws
			// ArgumentOutOfRangeException.
			path = path.Substring(0, path.LastIndexOf(@"/"));
			path += @"\Products\RCP\";

			project.ProductDatabasePath = path;

			Utilities.WriteLine("Info InnerProject_SetPath(): Expected RCP databasepath=" + project.ProductDatabasePath);

			// The first assembly whose Family equals code sets the complete path and ends the
			// search. If none matches, a localized message with the code is logged and thrown as
			// ApplicationException.
			IProductAssemblies assemblies = db.ProductAssemblies(path);
			foreach (IProductAsm asm in assemblies)
			{
				if (code == asm.Family)
				{
					project.ProductDatabaseCompletePath = path + asm.DBName;
					return;
				}
			}
			{
				string msgText = ResourceFactory.RManager.GetString("innerProject_#Keine Produktdatenbank für DatabaseHeader.Code = {0} gefunden.");

				string text = string.Format(msgText, code);
				Utilities.WriteLine("Error InnerProject_SetPath():" + text);
				throw new ApplicationException(text);
			}
		}


		#region ForceUpdate

		/// <summary>
		/// UpdateProjectedActions does nothing while this is false, and sets it back to false after
		/// each pass, so every update needs a new request.
		/// </summary>
		static bool bForceUpdate = false;

		public static bool ForceUpdate
		{
			get
			{
				return bForceUpdate;
			}
			set
			{
				bForceUpdate = value;
			}
		}
		#endregion
		/// <summary>
		/// The key format depends on the caller. UpdateProjectedActions looks up subAddressMap,
		/// subNameMap and assObjectMap by external ID string and expects int addresses as values.
		/// GetUpdatedBlob looks up subAddressMap and subNameMap by int group address. subTypeMap
		/// uses the same keys as subAddressMap and holds int type codes for ObjectSize.
		/// </summary>
		static Hashtable subAddressMap;
		static Hashtable subNameMap;
		static Hashtable assObjectMap;
		static Hashtable assSendMap;
		static Hashtable assAcknowledgeMap;

		static Hashtable subTypeMap;
		static object Device = null;

		/// <summary>
		/// A null argument becomes an empty Hashtable, so later ContainsKey calls still work. A
		/// non-null argument that is not a Hashtable throws InvalidCastException.
		/// </summary>
		public static void SetActualProjectData(object subaddrMap, object subnameMap, object assobjMap, object asssendMap, object assackMap)
		{
			if (subaddrMap != null)
			{
				subAddressMap = (Hashtable)subaddrMap;
			}
			else subAddressMap = new Hashtable();

			if (subnameMap != null)
			{
				subNameMap = (Hashtable)subnameMap;
			}
			else subNameMap = new Hashtable();

			if (assobjMap != null)
			{
				assObjectMap = (Hashtable)assobjMap;
			}
			else assObjectMap = new Hashtable();

			if (asssendMap != null)
			{
				assSendMap = (Hashtable)asssendMap;
			}
			else assSendMap = new Hashtable();

			if (assackMap != null)
			{
				assAcknowledgeMap = (Hashtable)assackMap;
			}
			else assAcknowledgeMap = new Hashtable();
		}

		/// <summary>
		/// Replaces only the address and name maps; the other maps keep their earlier contents.
		/// </summary>
		public static void SetActualActions(object subaddrMap, object subnameMap)
		{
			if (subaddrMap != null)
			{
				subAddressMap = (Hashtable)subaddrMap;
			}
			else
			{
				subAddressMap = new Hashtable();
			}
			if (subnameMap != null) 
			{
				subNameMap = (Hashtable)subnameMap;
			}
			else
			{
				subNameMap = new Hashtable();
			}
		}

		/// <summary>
		/// A null device keeps the previously set Device. UpdateProjectedActions clears it at the
		/// end of each pass.
		/// </summary>
		public static void SetPPDevice(object subtypeMap, object device)
		{
			if (subtypeMap != null)
			{
				subTypeMap = (Hashtable)subtypeMap;
			}
			else
			{
				subTypeMap = new Hashtable();
			}
			if (device != null) 
			{
				Device = device;
			}
		}

		/// <summary>
		/// The maps must have been set before this runs with ForceUpdate true, since they are read
		/// without checks. Both host branches work the same way: an action whose external ID is not
		/// in assObjectMap loses its associations, and is removed when the ID is also not in
		/// subAddressMap. A kept action takes its address, and its name if present, from the maps.
		/// </summary>
		public static void UpdateProjectedActions(string host, InnerProject ip)
		{
			if (!ForceUpdate)
			{
				return;
			}                            
			Utilities.WriteLine("Info InnerProject_UpdateProjectedActions():");

			// Only the actions of the first room of the first domain are checked.
			IActions actions = (IActions)ip.Project.Domains.Item(0).Rooms.Item(0).Actions;
			IDevicesList rcpdevList = ip.RCPDevicesList;

			if (actions.Count > 0)
			{
				Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): {0} actions in innerproject will be updated", actions.Count.ToString()));
			}
			else
			{
				Utilities.WriteLine("Info InnerProject_UpdateProjectedActions(): there is no action in innerproject");
			}

			// Walks backwards because actions can be removed during the loop. With 3 actions it
			// visits indices 2, 1 and 0, so a removal never shifts an index still to be visited.
			for (int k = actions.Count; k > 0; k--)
			{
				IAction a = actions.Item(k-1);
				if (!(a as Action).InternalAddress)
				{
					Guid eGad;

					switch (host)
					{
						case ("POWERPRO_40"):
							string myExternalGroupAddressID;

							// Keys here are the lower-case GUID in braces. A null ID gives "{}",
							// which matches only a key that is literally "{}".
							myExternalGroupAddressID = "{";
							if ((a as Action).ExternalGroupAddressID != null) myExternalGroupAddressID += (a as Action).ExternalGroupAddressID.ToString().ToLower();
							myExternalGroupAddressID += "}";
							if (!assObjectMap.ContainsKey(myExternalGroupAddressID))
							{	// Action löschen wenn ExternalGroupAddrID nicht in Liste assObjectMap vorhanden ist

								//den "szenarien-fall" (Trennung der communikationsobjekte, ride80 Kanal A/B
								//der Aktionen auf verschiedene gruppenadressen sind) erkennen
								bool modified = false;
								// Handles actions split across group addresses. It takes the first
								// entry whose value equals the action's address, in Hashtable
								// order, and stops there whether or not it matches. The external
								// ID is moved to that entry's key only if its type size equals the
								// action's object size and the key is in assObjectMap.
								if (subTypeMap != null && subAddressMap.ContainsValue(a.GroupAddress))
								{
									IDictionaryEnumerator enumerator;
									enumerator = subAddressMap.GetEnumerator();
									while (enumerator.MoveNext())
									{
										if ((int)enumerator.Value == a.GroupAddress)
										{
											// ObjectSize returns UInt32.MaxValue for an unlisted
											// type code, so such an entry matches only if the
											// action's size cast to uint equals that value.
											if (subTypeMap.ContainsKey(enumerator.Key) && ObjectSize((int)subTypeMap[enumerator.Key]) == (uint)(a as Action).ObjectSize && assObjectMap.ContainsKey(enumerator.Key))
											{
												// objektGröße stimmt überein, ExternalGroupAddressID des aktionsende vorhanden
												// entspricht "Szenarien-fall": ExternalGroupAddressID ändern
												modified = true;
												// The Guid constructor accepts the braced form, so
												// the map key parses directly.
												eGad = new Guid(enumerator.Key.ToString());
												(a as Action).ExternalGroupAddressID = eGad;
												Utilities.WriteLine(string.Format("action({0}); ExternalGroupAddressID={1}", a.GroupAddress.ToString(), eGad.ToString()));
											}
											break;
										}
									}
								}
								// For each association, the matching association is removed from
								// every channel of every RCP device. If a Device was set by
								// SetPPDevice, it is also removed from that device.
								if (!modified)
								{
									Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): Action({0}): {1} associations will be deleted.", a.GroupAddress.ToString(), a.Associations.Count.ToString()));
									IAssociation asso;
									for (int l = a.Associations.Count; l > 0; l--)
									{
										asso = a.Associations.Item(l-1);
										foreach (IDevice device in rcpdevList)
										{
											foreach (IChannel channel in device.Channels)
											{
												DeleteAssociationFromChannel(channel, asso);
											}
										}
										if ((Device != null))
										{
											(Device as Device).RemoveAssociationFromPP40(asso);
										}
									}
									// The action is removed only when its key is also missing from
									// subAddressMap, so the update block below runs only for
									// actions that stay.
									if (!subAddressMap.ContainsKey(myExternalGroupAddressID))
									{
										Utilities.WriteLine(string.Format("Action({0}) was deleted from innerproject", a.GroupAddress.ToString()));
										(actions as Actions).DeleteFromCollectionOnly(a);
									}
								}
							}

							// Uses the key computed before any scenario change to the external ID.
							if (subAddressMap.ContainsKey(myExternalGroupAddressID)) //schon mal drin
							{
								int a1 = a.GroupAddress;
								a.GroupAddress = (int)subAddressMap[myExternalGroupAddressID];
								if (a1 != a.GroupAddress)
								{
									Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): Update action(externalGroupAddressID={0}) adress: before {1}; after {2}", myExternalGroupAddressID, a1.ToString(), a.GroupAddress.ToString()));
								}
								if (subNameMap.ContainsKey(myExternalGroupAddressID))
								{
									string a2 = a.Name;
									a.Name = (string)subNameMap[myExternalGroupAddressID];
									if (a2 != a.Name)
									{
										Utilities.WriteLine(string.Format("Update action(externalGroupAddressID={0}) name: before {1}; after {2}", myExternalGroupAddressID, a2, a.Name));
									}
								}
							}
							break;
						case ("ETS3 PROFESSIONAL"):
						case ("ETS2V13"):
							string myExternalGroupAddressID2;

							myExternalGroupAddressID2 = "";
							if ((a as Action).ExternalGroupAddressID != null) myExternalGroupAddressID2 = (a as Action).ExternalGroupAddressID.ToString().ToLower();
							// Keys for these hosts have no braces, and a null ID gives an empty
							// string. In this branch each association is also removed from the
							// action's own collection.
							if (!assObjectMap.ContainsKey(myExternalGroupAddressID2))
							{	// Achtung ETS2/ETS3: Action löschen wenn ExternalGroupAddrID nicht in Liste assObjectMap vorhanden ist

								Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): Action({0}): {1} associations will be deleted.", a.GroupAddress.ToString(), a.Associations.Count.ToString()));
								IAssociation asso;
								// Walks backwards because each pass removes the association at
								// that index.
								for (int l = a.Associations.Count; l > 0; l--)
								{
									asso = a.Associations.Item(l - 1);
									foreach (IDevice device in rcpdevList)
									{
										foreach (IChannel channel in device.Channels)
										{
											DeleteAssociationFromChannel(channel, asso);
										}
									}
									(a.Associations as Associations).DeleteFromCollectionOnly(asso);
								}

								if (!subAddressMap.ContainsKey(myExternalGroupAddressID2))
								{
									Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): Action({0}) was deleted from innerproject", a.GroupAddress.ToString()));
									(actions as Actions).DeleteFromCollectionOnly(a);
								}
							}

							if (subAddressMap.ContainsKey(myExternalGroupAddressID2)) //schon mal drin
							{
								int a1 = a.GroupAddress;
								a.GroupAddress = (int)subAddressMap[myExternalGroupAddressID2];
								if (a1 != a.GroupAddress)
								{
									Utilities.WriteLine(string.Format("Info InnerProject_UpdateProjectedActions(): Update action(externalGroupAddressID={0}) adress: before {1}; after {2}", myExternalGroupAddressID2, a1.ToString(), a.GroupAddress.ToString()));
								}
								if (subNameMap.ContainsKey(myExternalGroupAddressID2))
								{
									string a2 = a.Name;
									a.Name = (string)subNameMap[myExternalGroupAddressID2];
									if (a2 != a.Name)
									{
										Utilities.WriteLine(string.Format("action(externalGroupAddressID={0}) name: before {1}; after {2}", myExternalGroupAddressID2, a2, a.Name));
									}
								}
							}
							break;
						default:
							Utilities.WriteLine("Error InnerProject_UpdateProjectedActions(): Unbekanntes Hauptprogramm " + host);
							throw new NotSupportedException("Unbekanntes Hauptprogramm " + host);
					}
				}
			}

			Device = null;
			ForceUpdate = false;
		}


		/// <summary>
		/// Removes from a channel, its sub-channels recursively, and every communication object of
		/// its application each association whose ItemID equals that of ass. The channel must be a
		/// Channel for the sub-channel lookup.
		/// </summary>
		public static void DeleteAssociationFromChannel(IChannel channel, IAssociation ass)
		{
            foreach (IChannel chan in (channel as Channel).Channels)
            {
                DeleteAssociationFromChannel(chan, ass);
            }
			foreach (ICommunicationObject co in channel.Application.CommunicationObjects)
			{
				// Walks backwards so that a removal does not shift the indices still to be
				// checked.
				for (int j = co.Associations.Count; j > 0; j--)
				{
					IAssociation myass = co.Associations.Item(j - 1);
					if (myass.ItemID == ass.ItemID)
					{
						(co.Associations as Associations).DeleteFromCollectionOnly(myass);
					}
				}
			}
		}

		/// <summary>
		/// A null or empty blob is returned as null without loading anything.
		/// </summary>
		public static SqlBinary GetUpdatedBlob(string host, SqlBinary oldBlob)
		{
			if (oldBlob.IsNull)
			{
				return (byte[])null;
			}

			if (oldBlob.Length == 0)
			{
				return (byte[])null;
			}

			// Loads with the current static Code. If ForceUpdate is set, this also runs
			// UpdateProjectedActions before the rewrite below.
			InnerProject ip = GetProjectData(host, oldBlob, Code);

			IActions actions = (IActions)ip.Project.Domains.Item(0).Rooms.Item(0).Actions;
			IDevicesList rcpdevList = ip.RCPDevicesList;

			foreach (IAction action in actions)
			{
				if (!(action as Action).InternalAddress)
				{
					int gadr = action.GroupAddress;
					// Here subAddressMap is keyed by int group address, and its value is stored as
					// the new external group address ID. The name is replaced only when subNameMap
					// has the same address.
					if (subAddressMap.ContainsKey(gadr))
					{
						if ((action as Action).ExternalGroupAddressID != null) Utilities.WriteLine(string.Format("Info InnerProject_GetUpdatedBlob() Action(address={0}): before externalGroupAddressID={1}", gadr.ToString(), (action as Action).ExternalGroupAddressID.ToString()));
						(action as Action).ExternalGroupAddressID = subAddressMap[gadr];

						Utilities.WriteLine(string.Format("Info InnerProject_GetUpdatedBlob() Action(address={0}): after externalGroupAddressID={1}", gadr.ToString(), (action as Action).ExternalGroupAddressID.ToString()));
						if (subNameMap.ContainsKey(gadr))
						{
							action.Name = (string)subNameMap[gadr];
						}
					}
				}
			}

			// Writing goes through GetObjectData, so the blob holds the static resources that the
			// load has just installed.
			IFormatter formatter = new BinaryFormatter();

			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, ip);

			// GetBuffer returns the stream's whole internal array, whose length can exceed the
			// bytes written.
			SqlBinary dataBlob = new SqlBinary(stream.GetBuffer());
			stream.Close();
			return dataBlob;
		}


		/// <summary>
		/// Maps each listed type code to a size. For example, 5 gives 1, 2 gives 3 and 28 gives 14,
		/// while any unlisted code, such as 99, keeps UInt32.MaxValue.
		/// </summary>
		public static uint ObjectSize(int objType)
		{
			uint result = UInt32.MaxValue;
			switch (objType)
			{
				case (1):
				case (3):
				case (4):
					result = 0;
					break;
				case (5):
					result = 1;
					break;
				case (2):
					result = 3;
					break;
				case (11):
				case (12):
				case (13):
				case (14):
				case (15):
				case (24):
					result = 7;
					break;
				case (8):
				case (9):
				case (10):
				case (18):
				case (19):
				case (20):
				case (21):
				case (22):
				case (23):
				case (25):
					result = 8;
					break;
				case (6):
				case (7):
				case (26):
					result = 9;
					break;
				case (16):
				case (17):
				case (27):
				case (29):
					result = 10;
					break;
				case (28):
				case (30):
					result = 14;
					break;
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Admits only the types a saved project holds: those of the MELMENEX assemblies and the few
	/// framework types they keep their data in. Any other type in a blob stops the reading.
	/// </summary>
	public sealed class ProjectBinder : SerializationBinder
	{
		// The collections' comparers and, as declared member types, their interfaces come with them.
		static readonly string[] frameworkTypes = new string[] {
			"System.Guid", "System.Collections.ArrayList", "System.Collections.Hashtable",
			"System.Collections.IComparer", "System.Collections.IHashCodeProvider", "System.Collections.IEqualityComparer",
			"System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
			"System.Collections.Generic.IEqualityComparer`1", "System.Collections.Generic.EnumEqualityComparer`1",
			"System.Collections.Generic.GenericEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1" };

		/// <summary>
		/// Generic names are cut at the first bracket, so List`1[[...]] is checked as List`1. Types
		/// from assemblies with the project prefix pass without a check of the type name.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (!assemblyName.StartsWith("MELMENEX.") && Array.IndexOf(frameworkTypes, typeName.Split('[')[0]) < 0)
			{
				throw new SerializationException(string.Format("Der Typ {0} gehört nicht zu einem Projekt.", typeName));
			}
			// null: the formatter binds the admitted type as it always has.
			return null;
		}
	}

	/// <summary>
	/// Offers the user the cultures for which a language XML file exists and checks culture names.
	/// </summary>
	public class AskForLanguage : IAskForLanguage
	{
		public AskForLanguage()
		{
		}

		public string SelectLanguage()
		{
			char[] separator = new char[] { '.' };
			// The mask keeps the resource file name up to its first dot, so a name abc.res gives
			// abc.*.xml, searched in the program directory.
			string fileMask = string.Format("{0}.*.xml", RCPInit.SystemResourceFile.Split(separator)[0]);
			string[] fileNames = System.IO.Directory.GetFiles(Utilities.CurrentDir, fileMask);

			SelectLanguage selectLanguage = new SelectLanguage();
			Hashtable cultures = new Hashtable();
			selectLanguage.Languages = GetLanguages(cultures, fileNames);

			// A cancelled dialog returns an empty string instead of a culture name.
			if (selectLanguage.ShowDialog() != DialogResult.OK)
			{
				return "";
			}
			else
			{
				// The dialog returns a display name, which the table built by GetLanguages maps
				// back to its culture name.
				return ((CultureInfo)cultures[selectLanguage.Language]).Name;
			}
		}

		/// <summary>
		/// Returns false and shows the message when the name is not a known culture, because the
		/// CultureInfo constructor throws ArgumentException or a subclass of it.
		/// </summary>
		public bool IsLanguageInstalled(string cultureName)
		{
			// if language id not installed an exception will be raised
			try
			{
				new CultureInfo(cultureName);
				return true;
			}
			catch (ArgumentException e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}

		#region private methods
		/// <summary>
		/// Returns display names in file order and fills t so that each display name maps to its
		/// CultureInfo.
		/// </summary>
		private string[] GetLanguages(Hashtable t, string[] files)
		{
			string[] names = new string[files.Length];
			int ix = 0;
			foreach (string file in files)
			{
				names[ix] = GetLanguage(t, file);
				ix++;
			}
			return names;
		}

		private string GetLanguage(Hashtable t, string file)
		{
			char[] separator = new char[] { '.' };
			string[] parts = Path.GetFileName(file).Split(separator);
			// Takes the segment after the first dot as the culture, so abc.de-DE.xml gives de-DE.
			// A segment that is not a culture name throws.
			CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(parts[1]);
			// Hashtable.Add throws ArgumentException if two files give the same display name.
			t.Add(cultureInfo.DisplayName, cultureInfo);
			return cultureInfo.DisplayName;
		}
		#endregion
	}
}
