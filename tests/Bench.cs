/*
 * Test helper that opens the program's main ZTest form and drives it through its non-public
 * controls, which it finds by reflection, by clicking buttons, menu items and toolbar buttons.
 * Modal dialogs opened by those clicks are handled from a WinForms timer that ticks every 50 ms.
 * Each newly visible modal form is passed to the next queued step, and unexpected dialogs or
 * failing steps are cancelled and recorded. Answer must be called before the action that opens the
 * dialogs. Dispose asserts that no errors were recorded and every queued step was used.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace ZTest.Tests
{
	/// <summary>
	/// Drives the program's form through its own controls and handlers, and answers the modal
	/// dialogs they open, in turn, from a timer.
	/// </summary>
	public class Bench : IDisposable
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		private Timer _timer = new Timer();
		private Action<Form>[] _steps = new Action<Form>[0];
		private int _next;
		/// <summary>
		/// Holds the last dialog already handled, so a dialog still open on later ticks is not
		/// answered twice.
		/// </summary>
		private Form _answered;
		private List<string> _errors = new List<string>();
		public ZTest Form;

		public Bench()
		{
			Form = new ZTest();
			Form.Show();
			_timer.Interval = 50;
			_timer.Tick += new EventHandler( OnTick );
			_timer.Start();
		}

		public static T Get<T>( object target, string field )
		{
			return (T)target.GetType().GetField( field, Members ).GetValue( target );
		}

		public T Get<T>( string field )
		{
			return Get<T>( Form, field );
		}

		public void Set( string field, object value )
		{
			Form.GetType().GetField( field, Members ).SetValue( Form, value );
		}

		// The steps answer the next dialogs, one each; any dialog beyond them is cancelled and fails the test.
		public void Answer( params Action<Form>[] steps )
		{
			// Every step from the previous call must have been used, or this assertion fails.
			Assert.Equal( _steps.Length, _next );
			_steps = steps;
			_next = 0;
		}

		public void Click( string button )
		{
			Button b = Get<Button>( button );
			Control page = b.Parent;
			// The loop stops only at a TabPage, so the button must sit inside one; that page is
			// selected before the click.
			while( !(page is TabPage) )
				page = page.Parent;
			((TabControl)page.Parent).SelectedTab = (TabPage)page;
			b.PerformClick();
		}

		public void Menu( string item )
		{
			Get<MenuItem>( item ).PerformClick();
		}

		public void Toolbar( string text )
		{
			ToolBar toolBar = Get<ToolBar>( "toolBarZip" );
			foreach( ToolBarButton button in toolBar.Buttons )
			{
				if( button.Text == text )
					typeof(ToolBar).GetMethod( "OnButtonClick", Members ).Invoke( toolBar, new object[] { new ToolBarButtonClickEventArgs( button ) } );
			}
		}

		public static void Close( Form dialog, DialogResult result )
		{
			// Setting DialogResult on a modal form closes it.
			dialog.DialogResult = result;
		}

		public static string MessageText( Form box )
		{
			// Reads the non-public field msgbox_text from the message box form by reflection.
			return Get<string>( box, "msgbox_text" );
		}

		// Types the path into a file dialog and presses its Open or Save button.
		public static void PickFile( Form dialog, string path )
		{
			foreach( Control c in dialog.Controls )
			{
				ComboBox combo = c as ComboBox;
				// Only a plain ComboBox in DropDown style gets the path as its text.
				if( combo != null && combo.GetType() == typeof(ComboBox) && combo.DropDownStyle == ComboBoxStyle.DropDown )
					combo.Text = path;
			}
			foreach( Control c in dialog.Controls )
			{
				if( c is Button && (c.Text == "Open" || c.Text == "Save") )
					((Button)c).PerformClick();
			}
		}

		private void OnTick( object sender, EventArgs e )
		{
			Form dialog = null;
			// If several modal forms are visible, the last one found in OpenForms is taken.
			foreach( Form f in Application.OpenForms )
			{
				if( f.Modal && f.Visible )
					dialog = f;
			}
			if( dialog == null || dialog == _answered )
				return;
			_answered = dialog;
			// Once all steps are used, any further dialog is cancelled and recorded as an error.
			if( _next == _steps.Length )
			{
				_errors.Add( "unexpected dialog: " + dialog.Text );
				Close( dialog, DialogResult.Cancel );
				return;
			}
			try
			{
				// _next advances before the step runs, so a step that throws still counts as used.
				_steps[_next++]( dialog );
			}
			catch( Exception ex )
			{
				_errors.Add( ex.ToString() );
				Close( dialog, DialogResult.Cancel );
			}
		}

		public void Dispose()
		{
			// The form is disposed before the assertions, so it is closed even when they fail.
			Form.Dispose();
			_timer.Stop();
			Assert.Empty( _errors );
			Assert.Equal( _steps.Length, _next );
		}
	}
}
