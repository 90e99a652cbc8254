/*
 * Drives the zip tab of the main form through a Bench against a fresh temporary folder, and checks
 * the resulting archives with System.IO.Compression. That library is aliased as Zip so its
 * ZipArchive does not clash with the DevelopDotNet one. Dialogs are answered by handlers queued
 * with Answer before the click that raises them, one per dialog in the order they appear.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zip = System.IO.Compression;

namespace ZTest.Tests
{
	public class ZipTests : IDisposable
	{
		/// <summary>
		/// Unique per instance, and xUnit makes a new instance for each test and disposes it
		/// afterwards, so tests never share files.
		/// </summary>
		private string _folder = Path.Combine( Path.GetTempPath(), "ztest-" + Guid.NewGuid() );
		private Bench _bench = new Bench();

		public ZipTests()
		{
			Directory.CreateDirectory( Path.Combine( _folder, "dir/sub" ) );
			// Each file holds "contents of " plus its relative name, which later assertions
			// compare against.
			foreach( string name in new string[] { "a.txt", "b.log", "dir/c.txt", "dir/e.log", "dir/sub/d.txt" } )
				File.WriteAllText( Path.Combine( _folder, name ), "contents of " + name );
			_bench.Get<TabControl>( "tabControl" ).SelectedIndex = 3;
		}

		public void Dispose()
		{
			Directory.Delete( _folder, true );
			_bench.Dispose();
		}

		private string In( string name )
		{
			return Path.Combine( _folder, name );
		}

		private void Pick( string path )
		{
			_bench.Answer( delegate( Form dialog ) { Bench.PickFile( dialog, path ); } );
		}

		private void Add( string include, params string[] names )
		{
			_bench.Answer( Adding( include, names ) );
			_bench.Toolbar( "Add" );
		}

		/// <summary>
		/// Fills the Add dialog with full paths, sets the include filter, keeps stored paths and
		/// confirms; it is returned as a handler so tests can set other options first.
		/// </summary>
		private Action<Form> Adding( string include, params string[] names )
		{
			return delegate( Form dialog )
			{
				foreach( string name in names )
					Bench.Get<ListBox>( dialog, "lstFiles" ).Items.Add( In( name ) );
				Bench.Get<TextBox>( dialog, "txtInclude" ).Text = include;
				Bench.Get<CheckBox>( dialog, "chkStorePath" ).Checked = true;
				Bench.Close( dialog, DialogResult.OK );
			};
		}

		/// <summary>
		/// With the *.txt filter, b.log and dir/e.log are skipped, and the folder's files are
		/// stored relative to it, so the list reads a.txt c.txt sub/d.txt.
		/// </summary>
		private string NewZipWithFiles()
		{
			Pick( In( "test.zip" ) );
			_bench.Toolbar( "New" );
			Add( "*.txt", "a.txt", "b.log", "dir" );
			return In( "test.zip" );
		}

		private ListView List
		{
			get { return _bench.Get<ListView>( "lvwZipFiles" ); }
		}

		/// <summary>
		/// Each name is followed by a space, so an empty list gives "" and a single entry gives
		/// "a.txt ".
		/// </summary>
		private string Names()
		{
			string names = "";
			foreach( ListViewItem item in List.Items )
				names += item.Text + " ";
			return names;
		}

		/// <summary>
		/// Selects only the exact match and clears every other selection.
		/// </summary>
		private void Select( string name )
		{
			foreach( ListViewItem item in List.Items )
				item.Selected = item.Text == name;
		}

		/// <summary>
		/// The one-element array lets the returned handler append each box's text to the caller's
		/// string; appending keeps every message when several boxes share it.
		/// </summary>
		private Action<Form> Box( DialogResult answer, string[] message )
		{
			return delegate( Form box )
			{
				message[0] += Bench.MessageText( box );
				Bench.Close( box, answer );
			};
		}

		// Makes a zip with another tool; each file entry holds its own name.
		private string OtherZip( string file, DateTime modified, params string[] names )
		{
			using( Zip.ZipArchive zip = Zip.ZipFile.Open( In( file ), Zip.ZipArchiveMode.Create ) )
			{
				foreach( string name in names )
				{
					Zip.ZipArchiveEntry entry = zip.CreateEntry( name );
					entry.LastWriteTime = modified;
					using( StreamWriter writer = new StreamWriter( entry.Open() ) )
						writer.Write( name.EndsWith( "/" ) ? "" : name );
				}
			}
			return In( file );
		}

		private void Open( string file )
		{
			Pick( file );
			_bench.Toolbar( "Open" );
		}

		private static string Read( Zip.ZipArchive zip, string name )
		{
			return new StreamReader( zip.GetEntry( name ).Open() ).ReadToEnd();
		}

		[Fact]
		public void NewMakesAFileAndAMemoryZipIsSavedOnTheNextNewAndOnClosing()
		{
			Pick( In( "new.zip" ) );
			_bench.Toolbar( "New" );
			using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( In( "new.zip" ) ) )
				Assert.Empty( zip.Entries );
			string[] message = { "" };
			// Picking a name that already exists must bring up a message naming it and leave no
			// archive open.
			_bench.Answer( delegate( Form dialog ) { Bench.PickFile( dialog, In( "new.zip" ) ); }, Box( DialogResult.OK, message ) );
			_bench.Toolbar( "New" );
			Assert.Contains( "new.zip", message[0] );
			Assert.Null( _bench.Get<object>( "_archive" ) );

			// With this mode on, New asks for no file name; the entries reach a file only through
			// the save question that a later New or Open raises.
			_bench.Menu( "cmnuOpenMemory" );
			_bench.Toolbar( "New" );
			Add( "", "a.txt" );
			// The save question comes before the file picker, so the Yes handler is queued first.
			_bench.Answer( Box( DialogResult.Yes, message ), delegate( Form dialog ) { Bench.PickFile( dialog, In( "memory.zip" ) ); } );
			_bench.Toolbar( "New" );
			Assert.Equal( "", Names() );
			// Declining to save the empty memory archive and then opening memory.zip must show the
			// a.txt saved by the step above.
			_bench.Answer( Box( DialogResult.No, message ), delegate( Form dialog ) { Bench.PickFile( dialog, In( "memory.zip" ) ); } );
			_bench.Toolbar( "Open" );
			Assert.Equal( "a.txt ", Names() );

			// closing the form offers to save a memory zip, and closes the archive
			_bench.Toolbar( "New" );
			Add( "", "a.txt" );
			DevelopDotNet.Compression.ZipArchive archive = _bench.Get<DevelopDotNet.Compression.ZipArchive>( "_archive" );
			_bench.Answer( Box( DialogResult.Yes, message ), delegate( Form dialog ) { Bench.PickFile( dialog, In( "exit.zip" ) ); } );
			_bench.Menu( "mnuFileExit" );
			// Exiting must close the archive's stream, leaving it unreadable.
			Assert.False( archive.ArchiveStream.CanRead );
			using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( In( "exit.zip" ) ) )
				Assert.Equal( "contents of a.txt", Read( zip, "a.txt" ) );
		}

		[Fact]
		public void OpenListsAZipMadeByAnotherToolAndRefusesAnyOtherFile()
		{
			DateTime modified = new DateTime( 2020, 5, 17, 10, 30, 0 );
			Open( OtherZip( "other.zip", modified, "hello.txt" ) );
			ListViewItem item = List.Items[0];
			// Each entry holds its own name, so hello.txt is 9 bytes; stored in 11, the ratio (9 −
			// 11) / 9 shows as −22.2%, and 10:30:00 fits ZIP's two-second time steps exactly.
			Assert.Equal( new string[] { "hello.txt", "9", "11", "-22.2%", modified.ToString(), "1260CEBB", "" },
				Array.ConvertAll( new int[] { 0, 1, 2, 3, 4, 5, 6 }, delegate( int i ) { return item.SubItems[i].Text; } ) );
			Assert.False( _bench.Get<TextBox>( "txtComment" ).Visible );

			string[] message = { "" };
			// A file that is not a zip must bring up a message and leave no archive and an empty
			// list.
			_bench.Answer( delegate( Form dialog ) { Bench.PickFile( dialog, In( "a.txt" ) ); }, Box( DialogResult.OK, message ) );
			_bench.Toolbar( "Open" );
			Assert.NotEqual( "", message[0] );
			Assert.Null( _bench.Get<object>( "_archive" ) );
			Assert.Empty( List.Items );
		}

		[Fact]
		public void AddTakesFilesAndAFolderThroughTheFilters()
		{
			string file = NewZipWithFiles();
			Assert.Equal( "a.txt c.txt sub/d.txt ", Names() );
			Assert.Equal( 3, _bench.Get<int>( "_totalFilesFound" ) );
			Assert.Equal( 100, _bench.Get<ProgressBar>( "_progressBar" ).Value );
			using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( file ) )
				Assert.Equal( "contents of dir/sub/d.txt", Read( zip, "sub/d.txt" ) );

			// an entry of the same name is kept, and replaced only when Overwrite is checked
			File.WriteAllText( In( "a.txt" ), "changed" );
			// The first pass keeps the old entry and the second replaces it with the changed file;
			// either way no second a.txt entry appears.
			foreach( bool overwrite in new bool[] { false, true } )
			{
				_bench.Answer( delegate( Form dialog ) { Bench.Get<CheckBox>( dialog, "chkOverwrite" ).Checked = overwrite; Adding( "", "a.txt" )( dialog ); } );
				_bench.Toolbar( "Add" );
				using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( file ) )
					Assert.Equal( overwrite ? "changed" : "contents of a.txt", Read( zip, "a.txt" ) );
			}
			Assert.Equal( "a.txt c.txt sub/d.txt ", Names() );
		}

		[Fact]
		public void RemoveFromTheToolbarAndTheContextMenu()
		{
			string file = NewZipWithFiles();
			Select( "a.txt" );
			_bench.Toolbar( "Remove" );
			Select( "sub/d.txt" );
			_bench.Menu( "cmnuZipFilesRemove" );
			Assert.Equal( "c.txt ", Names() );
			using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( file ) )
				Assert.Single( zip.Entries );

			// a folder entry goes with its contents
			Open( OtherZip( "folders.zip", DateTime.Now, "folder/", "folder/x.txt", "y.txt" ) );
			Select( "folder/" );
			_bench.Toolbar( "Remove" );
			Assert.Equal( "y.txt ", Names() );
		}

		[Fact]
		public void ExtractToWritesTheTree()
		{
			NewZipWithFiles();
			Directory.CreateDirectory( In( "out" ) );
			// The folder browser starts at out, and the extract dialog is confirmed by clicking
			// its button labelled OK.
			_bench.Get<FolderBrowserDialog>( "folderBrowserDialog" ).SelectedPath = In( "out" );
			_bench.Answer( delegate( Form dialog )
			{
				foreach( Control c in dialog.Controls )
				{
					if( c.Text == "OK" )
						((Button)c).PerformClick();
				}
			} );
			_bench.Toolbar( "ExtractTo" );
			Assert.Equal( "contents of dir/sub/d.txt", File.ReadAllText( In( "out/sub/d.txt" ) ) );
			Assert.Equal( "contents of a.txt", File.ReadAllText( In( "out/a.txt" ) ) );
		}

		[Fact]
		public void TestFindsTheDamagedEntry()
		{
			string file = OtherZip( "damaged.zip", DateTime.Now, "bad.txt", "good.txt" );
			byte[] bytes = File.ReadAllBytes( file );
			// A ZIP local header is 30 fixed bytes followed by the entry name, so offset 40 (30 +
			// 7 + 3) falls just past bad.txt's name, inside its stored data when the header has no
			// extra field; the central directory stays intact, so the archive still opens.
			bytes[30 + "bad.txt".Length + 3] ^= 0xFF;
			File.WriteAllBytes( file, bytes );
			Open( file );

			string[] message = { "" };
			_bench.Answer( Box( DialogResult.OK, message ) );
			_bench.Toolbar( "Test" );
			Assert.StartsWith( "Some error were found", message[0] );
			message[0] = "";
			Select( "bad.txt" );
			_bench.Menu( "cmnuZipFilesTest" );
			_bench.Answer( Box( DialogResult.OK, message ) );
			// Only good.txt's result may end up in message, which must be exactly the success
			// text.
			Select( "good.txt" );
			_bench.Menu( "cmnuZipFilesTest" );
			Assert.Equal( "Test successfully completed.", message[0] );
		}

		[Fact]
		public void CommentsStayAfterTheArchiveIsOpenedAgain()
		{
			string file = NewZipWithFiles();
			_bench.Answer( delegate( Form dialog ) { ((ZipComment)dialog).Comment = "archive note"; Bench.Close( dialog, DialogResult.OK ); } );
			_bench.Toolbar( "Comment" );
			_bench.Answer( delegate( Form dialog ) { ((ZipComment)dialog).Comment = "entry note"; Bench.Close( dialog, DialogResult.OK ); } );
			Select( "c.txt" );
			_bench.Menu( "cmnuZipFilesComment" );
			// Reopening reads both comments back from the file; c.txt is item 1 in a.txt c.txt
			// sub/d.txt, and column 6 holds its note.
			Open( file );
			Assert.Equal( "archive note", _bench.Get<TextBox>( "txtComment" ).Text );
			Assert.True( _bench.Get<TextBox>( "txtComment" ).Visible );
			Assert.Equal( "entry note", List.Items[1].SubItems[6].Text );
		}

		[Fact]
		public void AddOfAMissingPathAsksAbortRetryIgnore()
		{
			Pick( In( "test.zip" ) );
			_bench.Toolbar( "New" );
			string[] message = { "" };
			// missing.txt raises an Abort/Retry/Ignore box; Retry asks again, so a second box is
			// queued, and Ignore skips the file and goes on to a.txt.
			_bench.Answer( Adding( "", "missing.txt", "a.txt" ), Box( DialogResult.Retry, message ), Box( DialogResult.Ignore, message ) );
			_bench.Toolbar( "Add" );
			Assert.Contains( "missing.txt", message[0] );
			Assert.Equal( "a.txt ", Names() );
			// Abort ends the whole add, so b.log, listed after the missing file, is not added
			// either.
			_bench.Answer( Adding( "", "missing.txt", "b.log" ), Box( DialogResult.Abort, message ) );
			_bench.Toolbar( "Add" );
			Assert.Equal( "a.txt ", Names() );
		}
	}
}
