/*
 * Covers InnerProject.GetProjectData: a new project built from the catalogue of a code, a project
 * loaded back from a BinaryFormatter blob, the refusal of an unknown code, of an unsupported host
 * version and of a blob holding something else, and the release of the previous project when a
 * project is read again. The save test links a channel's communication object to a room action and
 * then expects that link back from both ends after loading.
 */
using System;
using System.Collections;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.RCPData;
using Xunit;

// The program keeps its project in static state (InnerProject, the grid's models): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELMENEX.rcp.Tests
{
	public class ProjectTests
	{
		private const string Ets = "ETS3 PROFESSIONAL";

		/// <summary>
		/// Returns the first of the channel's applications whose Name matches exactly, and throws
		/// ArgumentException carrying the name when none does.
		/// </summary>
		private static IPDApplication ApplicationNamed(IChannel channel, string name)
		{
			for (int i = 0; i < channel.Applications.Count; i++)
			{
				if (channel.Applications.Item(i).Name == name)
				{
					return channel.Applications.Item(i);
				}
			}
			throw new ArgumentException(name);
		}

		[Fact]
		public void NewProjectTakesItsDevicesFromTheCatalogueOfItsCode()
		{
			// A null blob makes a new project; code 4 selects the PDB_6936_30M.xml catalogue.
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);

			Assert.True(project.NewProject);
			Assert.EndsWith("PDB_6936_30M.xml", project.Project.ProductDatabaseCompletePath);
			Assert.True(project.RCPDevicesList.Count > 0);
			Assert.Equal(4, project.GetCode());
			// Code 5 has no catalogue and throws ApplicationException, and the "ETS4" version
			// throws NotSupportedException.
			Assert.Throws<ApplicationException>(() => InnerProject.GetProjectData(Ets, null, 5));
			Assert.Throws<NotSupportedException>(() => InnerProject.GetProjectData("ETS4", null, 4));
		}

		[Fact]
		public void SavedProjectLoadsBackWithApplicationValuesAndLinks()
		{
			InnerProject.ForceUpdate = false;
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);
			IChannel channel = project.RCPDevicesList.Item(0).Channels.Item(0);
			channel.SetApplication(ApplicationNamed(channel, "Schalten"));
			channel.Application.Parameters.Item(0).Value = 2;
			IRoom room = project.Project.Domains[0].Rooms[0];
			IAction action;
			int index;
			// AddNew hands out the new action and its index, and Update then commits it to the
			// room; the association below is added the same way.
			room.Actions.AddNew(out action, out index);
			action.GroupAddress = 0x0801;
			room.Actions.Update(action);
			ICommunicationObject communicationObject = channel.Application.CommunicationObjects.Item(0);
			IAssociation association;
			communicationObject.Associations.AddNew(out association, out index);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			communicationObject.Associations.Update(association);

			MemoryStream blob = new MemoryStream();
			new BinaryFormatter().Serialize(blob, project);
			// The serialized bytes go back in as an SqlBinary, the form in which GetProjectData
			// takes a saved project.
			InnerProject loaded = InnerProject.GetProjectData(Ets, new SqlBinary(blob.ToArray()), 4);

			Assert.Equal(project.RCPDevicesList.Count, loaded.RCPDevicesList.Count);
			IChannel loadedChannel = loaded.RCPDevicesList.Item(0).Channels.Item(0);
			Assert.Equal("Schalten", loadedChannel.Application.Name);
			Assert.Equal(2, loadedChannel.Application.Parameters.Item(0).Value);
			IAssociations links = loadedChannel.Application.CommunicationObjects.Item(0).Associations;
			Assert.Equal(1, links.Count);
			Assert.Equal(0x0801, links.Item(0).Action.GroupAddress);
			// The action's own association list must also hold the link, so loading restores it
			// from both ends.
			Assert.Equal(1, links.Item(0).Action.Associations.Count);
		}

		[Fact]
		public void BlobHoldingNoProjectIsRefusedBeforeItsObjectsAreMade()
		{
			MemoryStream blob = new MemoryStream();
			// A serialized Queue is a valid blob but not a project, and must end in
			// SerializationException.
			new BinaryFormatter().Serialize(blob, new Queue());
			Assert.Throws<SerializationException>(() => InnerProject.GetProjectData(Ets, new SqlBinary(blob.ToArray()), 4));
		}

		[Fact]
		public void ProjectReadAgainLetsTheOldOneGo()
		{
			InnerProject.ForceUpdate = false;
			WeakReference old = null;
			// Made on a thread of its own, so that no stack of this one still points at it.
			Thread load = new Thread(() => old = new WeakReference(InnerProject.GetProjectData(Ets, null, 4)));
			load.Start();
			load.Join();
			// Reading a project again must leave nothing holding the first one.
			InnerProject.GetProjectData(Ets, null, 4);
			GC.Collect();
			// Waiting for finalizers between the two collections lets objects that were kept alive
			// only by a finalizer be collected too.
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Assert.False(old.IsAlive);
		}
	}
}
