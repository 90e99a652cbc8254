/*
 * Drives the main form through a Bench to check three features: zlib round trips of text, saving
 * and loading a generated Fibonacci data set through a compressed file, and Adler and CRC
 * checksums of a picked file. Settings change only through menu clicks made by Choose. Results are
 * read back from text boxes, labels and the grid, so each assertion depends on the order of the
 * clicks before it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevelopDotNet.Compression;
using Xunit;

namespace ZTest.Tests
{
	public class CompressionTests
	{
		/// <summary>
		/// Clicks every item under the named menu whose text matches exactly; with no match nothing
		/// changes and the earlier setting stays in force.
		/// </summary>
		private static void Choose( Bench bench, string menu, string text )
		{
			foreach( MenuItem item in bench.Get<MenuItem>( menu ).MenuItems )
			{
				if( item.Text == text )
					item.PerformClick();
			}
		}

		[Fact]
		public void CompressorRoundTripsTextAtTheCheckedLevel()
		{
			using( Bench bench = new Bench() )
			{
				string text = "Compressor test, compressor test, compressor test.";
				TextBox data = bench.Get<TextBox>( "txtData" );
				string[] shown = new string[2];
				foreach( int i in new int[] { 0, 1 } )
				{
					Choose( bench, "mnuCompressionLevel", i == 0 ? "NoCompression" : "BestCompression" );
					data.Text = text;
					bench.Click( "btnCompress" );
					shown[i] = data.Text;
				}
				Assert.NotEqual( shown[0], shown[1] );
				Assert.NotEqual( text, shown[1] );
				// Uncompress works from the bytes held in _compressedData, not from the box text,
				// so this restores the BestCompression result; the Set below relies on that field.
				bench.Click( "btnUncompress" );
				Assert.Equal( text, data.Text );

				// bytes that are no zlib data
				bench.Set( "_compressedData", new byte[] { 1, 2, 3, 4 } );
				// Bytes that are not zlib data must leave some text in the box other than the
				// original, with the click returning normally.
				bench.Click( "btnUncompress" );
				Assert.NotEqual( text, data.Text );
				Assert.NotEmpty( data.Text );
			}
		}

		[Fact]
		public void ZStreamSavesAndLoadsTheSeries()
		{
			string file = Application.StartupPath + "\\Fibonacci.dat";
			using( Bench bench = new Bench() )
			{
				TextBox output = bench.Get<TextBox>( "txtOut" );
				DataGrid grid = bench.Get<DataGrid>( "dataGrid1" );
				// Loading with the file absent must name it on the second output line.
				File.Delete( file );
				bench.Click( "btnLoad" );
				Assert.Contains( "Fibonacci.dat", output.Lines[1] );

				bench.Click( "btnGenerate" );
				Assert.Equal( 1000, ((FibonacciDataSet)grid.DataSource).Fibonacci.Rows.Count );
				string[] sizes = new string[3];
				foreach( int i in new int[] { 0, 1, 2 } )
				{
					// The third pass changes only the strategy, so it saves with BestCompression
					// and HuffmanOnly; Lines[4] holds the compressed size each time.
					if( i == 2 )
						Choose( bench, "mnuCompressionStrategy", "HuffmanOnly" );
					else
						Choose( bench, "mnuCompressionLevel", i == 0 ? "NoCompression" : "BestCompression" );
					bench.Click( "btnSave" );
					sizes[i] = output.Lines[4];
				}
				string saved = output.Text.Substring( output.Text.IndexOf( "Checksum" ) );
				Assert.NotEqual( sizes[0], sizes[1] );
				Assert.NotEqual( sizes[1], sizes[2] );
				Assert.Equal( "Compressed Size " + new FileInfo( file ).Length + " Bytes", output.Lines[4] );

				bench.Click( "btnGenerate" );
				bench.Click( "btnLoad" );
				Assert.Equal( saved, output.Text.Substring( output.Text.IndexOf( "Checksum" ) ) );
				FibonacciDataSet loaded = (FibonacciDataSet)grid.DataSource;
				Assert.Equal( 1000, loaded.Fibonacci.Rows.Count );
				// Index 9 holding 55.0 fits a series that starts 1, 1: 1, 1, 2, 3, 5, 8, 13, 21,
				// 34, 55.
				Assert.Equal( 55.0, loaded.Fibonacci.Rows[9][1] );
			}
			File.Delete( file );
		}

		[Fact]
		public void CrcTabChecksumsAPickedFileAndReportsAMissingOne()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText( file, "123456789" );
			using( Bench bench = new Bench() )
			{
				bench.Answer( delegate( Form dialog ) { Bench.PickFile( dialog, file ); } );
				bench.Click( "btnBrowseIn" );
				bench.Click( "btnAdler" );
				bench.Click( "btnCrc" );
				Assert.Equal( "91E01DE", bench.Get<Label>( "lblAdler" ).Text );
				Assert.Equal( "CBF43926", bench.Get<Label>( "lblCrc" ).Text );

				string message = null;
				bench.Answer( delegate( Form box ) { message = Bench.MessageText( box ); Bench.Close( box, DialogResult.OK ); } );
				// A path that does not exist must raise a message box naming it and reset the CRC
				// label to 0.
				bench.Get<TextBox>( "txtFileIn" ).Text = file + ".missing";
				bench.Click( "btnCrc" );
				Assert.Contains( ".missing", message );
				Assert.Equal( "0", bench.Get<Label>( "lblCrc" ).Text );
			}
			File.Delete( file );
		}
	}
}
