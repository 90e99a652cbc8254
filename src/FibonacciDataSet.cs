using System;
using System.Data;

namespace ZTest
{
	/// <summary>
	/// The Fibonacci series: one row for each index, with its value and the ratio to the one before.
	/// </summary>
	public class FibonacciDataSet : DataSet
	{
		private FibonacciDataTable _fibonacci = new FibonacciDataTable();

		public FibonacciDataSet()
		{
			DataSetName = "FibonacciDataSet";
			Tables.Add( _fibonacci );
		}

		public FibonacciDataTable Fibonacci
		{
			get { return _fibonacci; }
		}

		public class FibonacciDataTable : DataTable
		{
			public FibonacciDataTable() : base( "Fibonacci" )
			{
				Columns.Add( "Index", typeof(int) );
				Columns.Add( "Value", typeof(double) );
				Columns.Add( "Ratio", typeof(double) );
			}

			public DataRow AddFibonacciRow( int index, double value, double ratio )
			{
				return Rows.Add( new object[] { index, value, ratio } );
			}
		}
	}
}
