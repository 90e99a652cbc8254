using System;
using System.Windows.Forms;

namespace ZTest
{
	public class Common
	{
		/// <summary>
		/// Lets the user choose a file, an existing one or a new name; returns "" when cancelled.
		/// </summary>
		public static string BrowseForFile( string title, string filter )
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = title;
			dlg.Filter = filter;
			dlg.CheckFileExists = false;
			if( dlg.ShowDialog() == DialogResult.OK )
				return dlg.FileName;
			return "";
		}
	}
}
