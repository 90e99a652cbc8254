/*
 * Runs the program's entry point and drives its main form from timers, which tick inside the
 * message loop that Main keeps running until the form exits. The first tick records the
 * compression menus and the status text, changes the level, opens and closes About, then exits.
 * The assertions run only after Main returns.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZTest.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void MainShowsMenusStatusAboutAndExits()
		{
			string levels = "", strategies = "", status = "", newStatus = "", about = "";
			Timer timer = new Timer();
			timer.Interval = 100;
			// Stopped at once so the checks run a single time.
			timer.Tick += delegate
			{
				timer.Stop();
				Form main = Application.OpenForms[0];
				MenuItem compression = main.Menu.MenuItems[1];
				foreach( MenuItem item in compression.MenuItems[0].MenuItems )
					levels += item.Text + (item.Checked ? "* " : " ");
				foreach( MenuItem item in compression.MenuItems[1].MenuItems )
					strategies += item.Text + (item.Checked ? "* " : " ");
				StatusBar statusBar = Bench.Get<StatusBar>( main, "statusBar" );
				status = statusBar.Panels[0].Text;
				compression.MenuItems[0].MenuItems[2].PerformClick();
				newStatus = statusBar.Panels[0].Text;
				// Started before the About click so it can close the dialog even while that click
				// waits on it; it keeps polling until the last open form is About.
				Timer answer = new Timer();
				answer.Interval = 100;
				answer.Tick += delegate
				{
					Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
					if( dialog is About )
					{
						answer.Stop();
						about = Bench.Get<Label>( dialog, "lblProduct" ).Text;
						Bench.Close( dialog, DialogResult.OK );
					}
				};
				answer.Start();
				main.Menu.MenuItems[2].MenuItems[0].PerformClick();
				main.Menu.MenuItems[0].MenuItems[0].PerformClick();
			};
			timer.Start();
			// Main is static and non-public, so it is reached by reflection; Invoke returns once
			// the exit item has closed the form.
			typeof(ZTest).GetMethod( "Main", BindingFlags.Static | BindingFlags.NonPublic ).Invoke( null, null );

			Assert.Equal( "NoCompression BestSpeed BestCompression Default* ", levels );
			Assert.Equal( "Default* Filtered HuffmanOnly ", strategies );
			Assert.Equal( "Level: Default - Strategy: Default", status );
			Assert.Equal( "Level: BestCompression - Strategy: Default", newStatus );
			Assert.Equal( "ZTest 1.0.0", about );
			Assert.Empty( Application.OpenForms );
		}
	}
}
