// Stand-in for the DevelopDotNet.Compression library: zlib streams, handed to SharpZipLib's deflater and inflater.
using System;
using System.IO;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace DevelopDotNet.Compression
{
	// Each value is the deflate level it names; GetValues lists Default (-1) last, as the fourth.
	public enum CompressionLevel
	{
		NoCompression = 0,
		BestSpeed = 1,
		BestCompression = 9,
		Default = -1
	}

	public enum CompressionStrategy
	{
		Default = DeflateStrategy.Default,
		Filtered = DeflateStrategy.Filtered,
		HuffmanOnly = DeflateStrategy.HuffmanOnly
	}

	public class ZException : Exception
	{
		public ZException( string message, Exception inner ) : base( message, inner )
		{
		}
	}

	/// <summary>
	/// A zlib stream: it deflates what is written to it, or inflates what is read from it, and
	/// feeds the checksum with the uncompressed bytes. The window is always 15 bits.
	/// </summary>
	public class ZStream : Stream
	{
		private Stream _stream;
		private Deflater _deflater;
		private Inflater _inflater;
		private IChecksum _checksum;

		public ZStream( Stream stream, CompressionLevel level, CompressionStrategy strategy, int windowBits, IChecksum checksum )
		{
			_deflater = new Deflater( (int)level );
			_deflater.SetStrategy( (DeflateStrategy)strategy );
			_stream = new DeflaterOutputStream( stream, _deflater );
			_checksum = checksum;
		}

		public ZStream( Stream stream, bool compress, int windowBits, IChecksum checksum )
		{
			if( compress )
			{
				_deflater = new Deflater();
				_stream = new DeflaterOutputStream( stream, _deflater );
			}
			else
			{
				_inflater = new Inflater();
				_stream = new InflaterInputStream( stream, _inflater );
			}
			_checksum = checksum;
		}

		public int Checksum
		{
			get { return (int)_checksum.Checksum; }
		}

		public long CompressedLength
		{
			get { return _deflater != null ? _deflater.TotalOut : _inflater.TotalIn; }
		}

		public long UncompressedLength
		{
			get { return _deflater != null ? _deflater.TotalIn : _inflater.TotalOut; }
		}

		public override bool CanRead
		{
			get { return _inflater != null; }
		}

		public override bool CanWrite
		{
			get { return _deflater != null; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			try
			{
				int read = _stream.Read( buffer, offset, count );
				_checksum.Update( buffer, offset, read );
				return read;
			}
			catch( SharpZipBaseException ex )
			{
				throw new ZException( ex.Message, ex );
			}
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			_checksum.Update( buffer, offset, count );
			_stream.Write( buffer, offset, count );
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override long Seek( long offset, SeekOrigin origin )
		{
			throw new NotSupportedException();
		}

		public override void SetLength( long value )
		{
			throw new NotSupportedException();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && _stream != null )
			{
				// a reader goes on to the end, so that the lengths and checksum cover the whole stream
				byte[] buffer = new byte[4096];
				while( CanRead && Read( buffer, 0, buffer.Length ) > 0 )
				{
				}
				_stream.Close();
				_stream = null;
			}
			base.Dispose( disposing );
		}
	}

	public class ZCompressor
	{
		public static byte[] Compress( byte[] data, CompressionLevel level )
		{
			MemoryStream output = new MemoryStream();
			using( ZStream z = new ZStream( output, level, CompressionStrategy.Default, 15, new Adler32() ) )
				z.Write( data, 0, data.Length );
			return output.ToArray();
		}

		public static byte[] Uncompress( byte[] data )
		{
			MemoryStream output = new MemoryStream();
			using( ZStream z = new ZStream( new MemoryStream( data ), false, 15, new Adler32() ) )
				z.CopyTo( output );
			return output.ToArray();
		}
	}

	public class StreamUtilities
	{
		public static void StreamCopy( Stream source, long offset, Stream destination )
		{
			source.Position = offset;
			source.CopyTo( destination );
		}
	}
}
