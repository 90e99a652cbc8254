// Stand-in for the DevelopDotNet.Compression library: zip archives, handed to SharpZipLib's zip
// reader and writer and to its deflater.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Sz = ICSharpCode.SharpZipLib.Zip;

namespace DevelopDotNet.Compression
{
	#region Events
	public enum ZipRecoveryAction
	{
		Abort,
		Retry,
		Ignore
	}

	public class ZipProgressEventArgs : EventArgs
	{
		public float Percent;

		public ZipProgressEventArgs( float percent )
		{
			Percent = percent;
		}
	}

	public class ZipFilterEventArgs : EventArgs
	{
		public int FilesFound;

		public ZipFilterEventArgs( int filesFound )
		{
			FilesFound = filesFound;
		}
	}

	public class ZipFailEventArgs : EventArgs
	{
		public Exception Exception;
		public bool ThrowException = true;
		public ZipRecoveryAction RecoveryAction = ZipRecoveryAction.Abort;

		public ZipFailEventArgs( Exception exception )
		{
			Exception = exception;
		}
	}

	public delegate void ZipProgressEventHandler( object sender, ZipProgressEventArgs args );
	public delegate void ZipFilterEventHandler( object sender, ZipFilterEventArgs args );
	public delegate void ZipFailEventHandler( object sender, ZipFailEventArgs args );
	#endregion

	public class ZipException : Exception
	{
		public ZipException( string message, Exception inner ) : base( message, inner )
		{
		}
	}

	/// <summary>
	/// An entry: its header and its data as stored in the archive.
	/// </summary>
	public class ZipEntry
	{
		private ZipArchive _archive;
		internal Sz.ZipEntry Header;
		internal byte[] Data;

		internal ZipEntry( ZipArchive archive, Sz.ZipEntry header, byte[] data )
		{
			_archive = archive;
			Header = header;
			Data = data;
		}

		public string FileName
		{
			get { return Header.Name; }
		}

		public bool IsDirectory
		{
			get { return Header.IsDirectory; }
		}

		public long UncompressedSize
		{
			get { return Header.Size; }
		}

		public long CompressedSize
		{
			get { return Header.CompressedSize; }
		}

		public DateTime LastModifiedDateTime
		{
			get { return Header.DateTime; }
		}

		public uint CRC32
		{
			get { return (uint)Header.Crc; }
		}

		public string Comment
		{
			get { return Header.Comment == null ? "" : Header.Comment; }
			set
			{
				Header.Comment = value;
				_archive.Save();
			}
		}

		internal byte[] Uncompress()
		{
			if( Header.CompressionMethod == Sz.CompressionMethod.Stored )
				return Data;
			MemoryStream output = new MemoryStream();
			using( InflaterInputStream input = new InflaterInputStream( new MemoryStream( Data ), new Inflater( true ) ) )
				input.CopyTo( output );
			return output.ToArray();
		}

		internal bool Test()
		{
			try
			{
				byte[] data = Uncompress();
				return new CRC32().Update( data, 0, data.Length ) == Header.Crc && data.Length == Header.Size;
			}
			catch( Exception )
			{
				return false;
			}
		}
	}

	public class ZipEntryCollection : IEnumerable
	{
		private ZipArchive _archive;
		internal List<ZipEntry> List = new List<ZipEntry>();

		internal ZipEntryCollection( ZipArchive archive )
		{
			_archive = archive;
		}

		internal ZipEntry Find( string fileName )
		{
			return List.Find( delegate( ZipEntry entry ) { return entry.FileName == fileName; } );
		}

		public IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}

		public void Remove( ZipEntry entry )
		{
			List.Remove( entry );
			_archive.Save();
		}

		public bool Test( ZipEntry entry )
		{
			return entry.Test();
		}
	}

	/// <summary>
	/// A zip archive on a stream. The entries are kept in memory, and every change writes the
	/// whole archive to the stream again, so that the stream always holds a whole zip.
	/// </summary>
	public class ZipArchive : IDisposable
	{
		private delegate void FileAction();

		private Stream _stream;
		private string _comment = "";
		private ZipEntryCollection _entries;

		public event ZipProgressEventHandler Progress;
		public event ZipFilterEventHandler Filter;
		public event ZipFailEventHandler Fail;

		public CompressionLevel DefaultCompressionLevel = CompressionLevel.Default;
		public bool OverwriteExisting;
		public bool StoreFilePaths;
		public bool BuildTree;
		public string IncludeFilter = "";
		public string ExcludeFilter = "";

		public ZipArchive( Stream stream )
		{
			_stream = stream;
			_entries = new ZipEntryCollection( this );
			if( stream.Length == 0 )
			{
				Save();
				return;
			}
			try
			{
				using( Sz.ZipFile zip = new Sz.ZipFile( stream, true ) )
				{
					_comment = zip.ZipFileComment;
					BinaryReader reader = new BinaryReader( stream );
					foreach( Sz.ZipEntry header in zip )
					{
						// the data follows the local header and its name and extra field
						stream.Position = header.Offset + 26;
						stream.Position += 4 + reader.ReadUInt16() + reader.ReadUInt16();
						_entries.List.Add( new ZipEntry( this, header, reader.ReadBytes( (int)header.CompressedSize ) ) );
					}
				}
			}
			catch( Exception ex )
			{
				stream.Close();
				throw new ZipException( ex.Message, ex );
			}
		}

		public ZipArchive( string path, FileMode mode, FileAccess access ) : this( new FileStream( path, mode, access ) )
		{
		}

		public Stream ArchiveStream
		{
			get { return _stream; }
		}

		public ZipEntryCollection Entries
		{
			get { return _entries; }
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				_comment = value;
				Save();
			}
		}

		public void Dispose()
		{
			_stream.Close();
		}

		internal void Save()
		{
			MemoryStream zip = new MemoryStream();
			using( Sz.ZipOutputStream output = new Sz.ZipOutputStream( zip ) )
			{
				output.IsStreamOwner = false;
				foreach( ZipEntry entry in _entries.List )
				{
					// stored data is written as it is; deflated data passes through as it is stored
					Sz.ZipEntry header = (Sz.ZipEntry)entry.Header.Clone();
					if( header.CompressionMethod == Sz.CompressionMethod.Stored )
						output.PutNextEntry( header );
					else
						output.PutNextPassthroughEntry( header );
					output.Write( entry.Data, 0, entry.Data.Length );
				}
				output.SetComment( _comment );
			}
			_stream.SetLength( 0 );
			zip.WriteTo( _stream );
			_stream.Flush();
		}

		#region Add, Remove, ExtractTo, Test
		public void Add( string[] paths, CompressionLevel level, bool recursive )
		{
			List<string> files = new List<string>();
			List<string> names = new List<string>();
			foreach( string path in paths )
			{
				string folder = Path.GetDirectoryName( path );
				string[] found = new string[] { path };
				if( Directory.Exists( path ) )
				{
					folder = path;
					found = Directory.GetFiles( path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly );
				}
				found = Array.FindAll( found, Matches );
				if( Filter != null )
					Filter( this, new ZipFilterEventArgs( found.Length ) );
				foreach( string file in found )
				{
					files.Add( file );
					names.Add( StoreFilePaths
						? file.Substring( folder.Length ).TrimStart( Path.DirectorySeparatorChar ).Replace( Path.DirectorySeparatorChar, '/' )
						: Path.GetFileName( file ) );
				}
			}
			try
			{
				for( int i = 0; i < files.Count; i++ )
				{
					ZipEntry old = _entries.Find( names[i] );
					byte[] data = null;
					if( old == null || OverwriteExisting )
					{
						if( !TryFile( delegate { data = File.ReadAllBytes( files[i] ); } ) )
							break;
					}
					if( data != null )
					{
						ZipEntry entry = NewEntry( names[i], data, level, File.GetLastWriteTime( files[i] ) );
						if( old != null )
							_entries.List[_entries.List.IndexOf( old )] = entry;
						else
							_entries.List.Add( entry );
					}
					OnProgress( i + 1, files.Count );
				}
			}
			finally
			{
				Save();
			}
		}

		public void Remove( string fileName, bool recursive )
		{
			ZipEntry entry = _entries.Find( fileName );
			if( entry == null )
				throw new ZipException( fileName + " is not in the archive.", null );
			_entries.List.RemoveAll( delegate( ZipEntry e )
				{
					return e == entry || recursive && entry.IsDirectory && e.FileName.StartsWith( fileName );
				} );
			Save();
		}

		public void ExtractTo( string folder )
		{
			for( int i = 0; i < _entries.List.Count; i++ )
			{
				ZipEntry entry = _entries.List[i];
				string name = entry.FileName.TrimEnd( '/' );
				string target = Path.Combine( folder, BuildTree ? name : Path.GetFileName( name ) );
				if( entry.IsDirectory )
				{
					if( BuildTree )
						Directory.CreateDirectory( target );
				}
				else if( OverwriteExisting || !File.Exists( target ) )
				{
					if( !TryFile( delegate
						{
							Directory.CreateDirectory( Path.GetDirectoryName( target ) );
							File.WriteAllBytes( target, entry.Uncompress() );
						} ) )
						break;
				}
				OnProgress( i + 1, _entries.List.Count );
			}
		}

		public bool Test()
		{
			bool passed = true;
			for( int i = 0; i < _entries.List.Count; i++ )
			{
				passed &= _entries.List[i].Test();
				OnProgress( i + 1, _entries.List.Count );
			}
			return passed;
		}
		#endregion

		#region Helpers
		private bool Matches( string file )
		{
			string name = Path.GetFileName( file );
			return ( IncludeFilter.Length == 0 || Wildcard( IncludeFilter ).IsMatch( name ) )
				&& ( ExcludeFilter.Length == 0 || !Wildcard( ExcludeFilter ).IsMatch( name ) );
		}

		private static Regex Wildcard( string filter )
		{
			return new Regex( "^" + Regex.Escape( filter ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$", RegexOptions.IgnoreCase );
		}

		// Runs a file's read or write; on failure the Fail handler chooses: false means Abort.
		private bool TryFile( FileAction action )
		{
			while( true )
			{
				try
				{
					action();
					return true;
				}
				catch( Exception ex )
				{
					ZipFailEventArgs args = new ZipFailEventArgs( ex );
					if( Fail != null )
						Fail( this, args );
					if( Fail == null || args.ThrowException )
						throw new ZipException( ex.Message, ex );
					if( args.RecoveryAction != ZipRecoveryAction.Retry )
						return args.RecoveryAction == ZipRecoveryAction.Ignore;
				}
			}
		}

		private void OnProgress( int done, int total )
		{
			if( Progress != null )
				Progress( this, new ZipProgressEventArgs( done * 100f / total ) );
		}

		private ZipEntry NewEntry( string name, byte[] data, CompressionLevel level, DateTime modified )
		{
			MemoryStream output = new MemoryStream();
			using( DeflaterOutputStream deflater = new DeflaterOutputStream( output, new Deflater( (int)level, true ) ) )
				deflater.Write( data, 0, data.Length );
			byte[] compressed = output.ToArray();
			Sz.ZipEntry header = new Sz.ZipEntry( name );
			header.DateTime = modified;
			header.Size = data.Length;
			header.CompressedSize = compressed.Length;
			header.Crc = new CRC32().Update( data, 0, data.Length );
			header.CompressionMethod = Sz.CompressionMethod.Deflated;
			return new ZipEntry( this, header, compressed );
		}
		#endregion
	}
}
