/*
 * Tests the commissioning paths of MainForm: writing the image file and pictures to a memory card
 * folder, refusing a card download without a physical address, the bus download question, and the
 * simulator preview. Window builds an unshown MainForm whose host data is set through IPlugInData
 * and whose project is optionally built, and Call invokes its private handlers by name. Answering
 * runs an action while a timer answers each modal dialog the action opens, and returns their
 * captions in the order they were seen. Static state the tests change, such as
 * InnerProject.RCPSupports and the pictures folder, is restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.RCPData;
using ResourceFactory;
using Xunit;
using Utilities = MELMENEX.pp.Utilities.Utilities;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// Download (memory card J14, bus J15) and the preview in the simulator (J16), through MainForm
	/// as the program joins them.
	/// </summary>
	public class CommissioningTests
	{
		/// <summary>
		/// The plug-in version given both to the host data and to InnerProject.GetProjectData.
		/// </summary>
		private const string Ets = "ETS3 PROFESSIONAL";

		/// <summary>
		/// The window as the host leaves it before Show: its PlugInData set up and the project built.
		/// </summary>
		private static MainForm Window(int physAddress, bool withProject)
		{
			PlugInData plugInData = new PlugInData();
			// The setters are called through the IPlugInData interface that the host uses, not on
			// PlugInData itself.
			IPlugInData host = plugInData;
			host.SetPlugInVersion(Ets);
			host.SetArtNumber("1234");
			host.SetRoomName("Flur");
			host.SetDeviceAddress("1.1.5");
			host.SetDomainAddress(3);
			// The tests pass 0 to get a device without a physical address, and 0x1105 otherwise.
			host.SetPhysAddress(physAddress);
			MainForm form = new MainForm();
			form.PlugInData = plugInData;
			if (withProject)
			{
				// A project built for panel code 4, which the image and preview tests read back
				// through GetChangedProjectImage.
				form.InnerProject = InnerProject.GetProjectData(Ets, null, 4);
			}
			return form;
		}

		private static object Call(MainForm form, string method, params object[] arguments)
		{
			// GetMethod matches by name alone. A missing method gives a null and so a
			// NullReferenceException, and an exception thrown by the handler arrives wrapped in a
			// TargetInvocationException.
			return typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, arguments);
		}

		/// <summary>
		/// Runs action and answers every modal dialog it opens; returns the dialogs' captions.
		/// </summary>
		private static List<string> Answering(DialogResult answer, Action action)
		{
			List<string> captions = new List<string>();
			HashSet<Form> answered = new HashSet<Form>();
			// A Windows Forms timer ticks on the UI thread whenever messages are pumped, including
			// inside a dialog's own ShowDialog loop, so it can answer dialogs while action is
			// blocked in them.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// The open forms are copied first because setting DialogResult closes a dialog,
				// which would change Application.OpenForms during the loop.
				foreach (Form dialog in new List<Form>(Application.OpenForms.Cast<Form>()))
				{
					// Add returns false for a dialog that was already answered, so a dialog still
					// open at the next tick is not recorded or answered twice.
					if (dialog.Modal && answered.Add(dialog))
					{
						captions.Add(dialog.Text);
						dialog.DialogResult = answer;
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Disposing the timer in finally stops it even if action throws, so it cannot
				// answer dialogs of a later test.
				timer.Dispose();
			}
			return captions;
		}

		[Fact]
		public void ViaCardWritesTheImageFileAndCopiesThePictures()
		{
			MainForm form = Window(0x1105, true);
			// A fresh folder under the temp path stands for the memory card, and it is deleted
			// with everything in it at the end.
			string card = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N"));
			string pictures = Path.Combine(Utilities.CurrentDir, RCPInit.PathOfPictureFiles);
			// Remembers whether the pictures folder already existed, so the cleanup deletes the
			// folder only if this test created it.
			bool madePictures = !Directory.Exists(pictures);
			string picture = Path.Combine(pictures, "test" + Guid.NewGuid().ToString("N") + ".bmp");
			Directory.CreateDirectory(card);
			Directory.CreateDirectory(pictures);
			File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });
			// A static value shared by every test, reset to null in finally.
			InnerProject.RCPSupports = new RCPSupports(8);
			try
			{
				string file = Path.Combine(card, "0101005.pid");
				Call(form, "SaveImageFile", file);
				// CopyPictures gets the image file's path and copies the pictures into a folder
				// under that file's directory, as the second assertion checks.
				Call(form, "CopyPictures", file);

				object info;
				// The expected bytes are those the host data builds for the whole project (-1),
				// and info is not used.
				Assert.Equal(form.PlugInData.GetChangedProjectImage(form.InnerProject, -1, out info), File.ReadAllBytes(file));
				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(card, RCPInit.PathOfPictureFilesOnSDCard, Path.GetFileName(picture))));
			}
			finally
			{
				InnerProject.RCPSupports = null;
				File.Delete(picture);
				if (madePictures)
				{
					Directory.Delete(pictures, true);
				}
				Directory.Delete(card, true);
				form.Dispose();
			}
		}

		[Fact]
		public void ViaCardRefusesADeviceWithoutPhysicalAddress()
		{
			MainForm form = Window(0, true);
			try
			{
				// Every dialog is cancelled, so if a save dialog followed the warning it would
				// show up as a second caption.
				List<string> captions = Answering(DialogResult.Cancel, () => Call(form, "viaCard_Click", form, EventArgs.Empty));
				// The warning alone: no save dialog follows.
				Assert.Equal(new[] { RManager.GetString("Warnung_#Warnung") }, captions);
			}
			finally
			{
				form.Dispose();
			}
		}

		[Fact]
		public void ViaBusClosesTheWindowOnlyOnYes()
		{
			MainForm form = Window(0x1105, false);
			bool closed = false;
			form.Closed += delegate { closed = true; };
			// With a handle, Close goes through the window's closing as it does when shown.
			Assert.NotEqual(IntPtr.Zero, form.Handle);
			try
			{
				string caption = RManager.GetString("msgBoxOpenCaption_#Frage an den Benutzer");
				// No must leave the window open. The same click answered with Yes must close it,
				// and each click asks exactly one question.
				Assert.Equal(new[] { caption }, Answering(DialogResult.No, () => Call(form, "viaBus_Click", form, EventArgs.Empty)));
				Assert.False(closed);
				Assert.Equal(new[] { caption }, Answering(DialogResult.Yes, () => Call(form, "viaBus_Click", form, EventArgs.Empty)));
				Assert.True(closed);
			}
			finally
			{
				form.Dispose();
			}
		}

		[Fact]
		public void PreviewShowsTheImageInTheSimulatorAndEndsItWhenTold()
		{
			MainForm form = Window(0x1105, true);
			// The file the preview writes into the temp folder, deleted in finally.
			string file = Path.GetTempPath() + "0101005_0.pid";
			Process simulator = null;
			try
			{
				// The private SimulationFile property gives the path Preview.Open starts the
				// simulator with, and the private static simulator field then holds that process.
				Preview.Open((string)typeof(MainForm).GetProperty("SimulationFile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form, null));
				simulator = (Process)typeof(Preview).GetField("simulator", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				Assert.EndsWith("Simulation.exe", simulator.StartInfo.FileName);

				// What the one-second timer after opening does: image file, image, context of every device.
				typeof(MainForm).GetField("timerDelay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, new Timer());
				Call(form, "timeDelay_Tick", null, EventArgs.Empty);
				object info;
				Assert.Equal(form.PlugInData.GetChangedProjectImage(form.InnerProject, -1, out info), File.ReadAllBytes(file));
				// WaitForExit returns false when the simulator is still running after 2 s, which
				// means writing the image did not end it.
				Assert.False(simulator.WaitForExit(2000));
				Assert.True(Preview.IsOpen());

				Preview.Close();
				// HasExited is checked right after Close, so Close must end the process before it
				// returns.
				Assert.True(simulator.HasExited);
				Assert.False(Preview.IsOpen());
			}
			finally
			{
				// Kills a simulator left running when an earlier assertion failed, so it does not
				// outlive the test.
				if (simulator != null && !simulator.HasExited)
				{
					simulator.Kill();
				}
				File.Delete(file);
				form.Dispose();
			}
		}
	}
}
