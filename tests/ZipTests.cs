using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zip = System.IO.Compression;

namespace ZTest.Tests
{
	public class ZipTests : IDisposable
	{
		private string _folder = Path.Combine( Path.GetTempPath(), "ztest-" + Guid.NewGuid() );
		private Bench _bench = new Bench();

		public ZipTests()
		{
			Directory.CreateDirectory( Path.Combine( _folder, "dir/sub" ) );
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

		private string Names()
		{
			string names = "";
			foreach( ListViewItem item in List.Items )
				names += item.Text + " ";
			return names;
		}

		private void Select( string name )
		{
			foreach( ListViewItem item in List.Items )
				item.Selected = item.Text == name;
		}

		private Action<Form> Box( DialogResult answer, string[] message )
		{
			return delegate( Form box )
			{
				message[0] += Bench.MessageText( box );
				Bench.Close( box, answer );
			};
		}

		private static string Read( Zip.ZipArchive zip, string name )
		{
			return new StreamReader( zip.GetEntry( name ).Open() ).ReadToEnd();
		}

		[Fact]
		public void NewMakesAFileAndAMemoryZipIsSavedOnTheNextNew()
		{
			Pick( In( "new.zip" ) );
			_bench.Toolbar( "New" );
			using( Zip.ZipArchive zip = Zip.ZipFile.OpenRead( In( "new.zip" ) ) )
				Assert.Empty( zip.Entries );
			string[] message = { "" };
			_bench.Answer( delegate( Form dialog ) { Bench.PickFile( dialog, In( "new.zip" ) ); }, Box( DialogResult.OK, message ) );
			_bench.Toolbar( "New" );
			Assert.Contains( "new.zip", message[0] );
			Assert.Null( _bench.Get<object>( "_archive" ) );

			_bench.Menu( "cmnuOpenMemory" );
			_bench.Toolbar( "New" );
			Add( "", "a.txt" );
			_bench.Answer( Box( DialogResult.Yes, message ), delegate( Form dialog ) { Bench.PickFile( dialog, In( "memory.zip" ) ); } );
			_bench.Toolbar( "New" );
			Assert.Equal( "", Names() );
			_bench.Answer( Box( DialogResult.No, message ), delegate( Form dialog ) { Bench.PickFile( dialog, In( "memory.zip" ) ); } );
			_bench.Toolbar( "Open" );
			Assert.Equal( "a.txt ", Names() );
		}

		[Fact]
		public void OpenListsAZipMadeByAnotherTool()
		{
			DateTime modified = new DateTime( 2020, 5, 17, 10, 30, 0 );
			using( Zip.ZipArchive zip = Zip.ZipFile.Open( In( "other.zip" ), Zip.ZipArchiveMode.Create ) )
			{
				Zip.ZipArchiveEntry entry = zip.CreateEntry( "hello.txt" );
				entry.LastWriteTime = modified;
				using( StreamWriter writer = new StreamWriter( entry.Open() ) )
					writer.Write( "hello" );
			}
			Pick( In( "other.zip" ) );
			_bench.Toolbar( "Open" );
			ListViewItem item = List.Items[0];
			Assert.Equal( new string[] { "hello.txt", "5", "7", "-40%", modified.ToString(), "3610A686", "" },
				Array.ConvertAll( new int[] { 0, 1, 2, 3, 4, 5, 6 }, delegate( int i ) { return item.SubItems[i].Text; } ) );
			Assert.False( _bench.Get<TextBox>( "txtComment" ).Visible );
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
		}

		[Fact]
		public void ExtractToWritesTheTree()
		{
			NewZipWithFiles();
			Directory.CreateDirectory( In( "out" ) );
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
			using( Zip.ZipArchive zip = Zip.ZipFile.Open( In( "damaged.zip" ), Zip.ZipArchiveMode.Create ) )
			{
				foreach( string name in new string[] { "bad.txt", "good.txt" } )
				{
					using( StreamWriter writer = new StreamWriter( zip.CreateEntry( name ).Open() ) )
						writer.Write( "some text to compress, some text to compress" );
				}
			}
			byte[] bytes = File.ReadAllBytes( In( "damaged.zip" ) );
			bytes[30 + "bad.txt".Length + 5] ^= 0xFF;
			File.WriteAllBytes( In( "damaged.zip" ), bytes );
			Pick( In( "damaged.zip" ) );
			_bench.Toolbar( "Open" );

			string[] message = { "" };
			_bench.Answer( Box( DialogResult.OK, message ) );
			_bench.Toolbar( "Test" );
			Assert.StartsWith( "Some error were found", message[0] );
			message[0] = "";
			Select( "bad.txt" );
			_bench.Menu( "cmnuZipFilesTest" );
			_bench.Answer( Box( DialogResult.OK, message ) );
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
			Pick( file );
			_bench.Toolbar( "Open" );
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
			_bench.Answer( Adding( "", "missing.txt", "a.txt" ), Box( DialogResult.Retry, message ), Box( DialogResult.Ignore, message ) );
			_bench.Toolbar( "Add" );
			Assert.Contains( "missing.txt", message[0] );
			Assert.Equal( "a.txt ", Names() );
			_bench.Answer( Adding( "", "missing.txt", "b.log" ), Box( DialogResult.Abort, message ) );
			_bench.Toolbar( "Add" );
			Assert.Equal( "a.txt ", Names() );
		}
	}
}
