// Stand-in for the DevelopDotNet.Compression library: the checksums, handed to SharpZipLib's.
using System;

using Sz = ICSharpCode.SharpZipLib.Checksum;

namespace DevelopDotNet.Compression
{
	public interface IChecksum
	{
		uint Checksum { get; }
		uint Update( byte[] buffer, int offset, int count );
	}

	public abstract class ChecksumBase : IChecksum
	{
		private Sz.IChecksum _checksum;

		protected ChecksumBase( Sz.IChecksum checksum )
		{
			_checksum = checksum;
		}

		public uint Checksum
		{
			get { return (uint)_checksum.Value; }
		}

		public uint Update( byte[] buffer, int offset, int count )
		{
			_checksum.Update( new ArraySegment<byte>( buffer, offset, count ) );
			return Checksum;
		}
	}

	public class CRC32 : ChecksumBase
	{
		public CRC32() : base( new Sz.Crc32() )
		{
		}
	}

	public class Adler32 : ChecksumBase
	{
		public Adler32() : base( new Sz.Adler32() )
		{
		}
	}
}
