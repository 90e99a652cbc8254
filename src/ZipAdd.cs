/*
 * Modal dialog in which the user gathers files and folders to add to a zip and sets filters and
 * options. The caller reads the choices back through the properties after ShowDialog returns. The
 * Files... button appends every file chosen in a multi-select open dialog, and the Folder...
 * button appends the chosen folder path. Neither checks for duplicates. OK and Cancel close the
 * dialog with the matching DialogResult, and Enter and Escape trigger them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZTest
{
	public class ZipAdd : Form
	{
		#region Variables Definition
		private System.Windows.Forms.Label lblFiles;
		private System.Windows.Forms.ListBox lstFiles;
		private System.Windows.Forms.Button btnAddFiles;
		private System.Windows.Forms.Button btnAddFolder;
		private System.Windows.Forms.Label lblInclude;
		private System.Windows.Forms.TextBox txtInclude;
		private System.Windows.Forms.Label lblExclude;
		private System.Windows.Forms.TextBox txtExclude;
		private System.Windows.Forms.CheckBox chkRecursive;
		private System.Windows.Forms.CheckBox chkStorePath;
		private System.Windows.Forms.CheckBox chkOverwrite;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		#endregion

		public ZipAdd()
		{
			InitializeComponent();
		}

		#region Properties
		public string[] AddFiles
		{
			get
			{
				// The items are copied into a new array, so later changes to the list do not
				// affect it. The array is empty when nothing was added, and it holds file and
				// folder paths mixed, in the order they were added.
				string[] files = new string[lstFiles.Items.Count];
				lstFiles.Items.CopyTo( files, 0 );
				return files;
			}
		}

		public bool OverwriteExisting
		{
			get { return chkOverwrite.Checked; }
			set { chkOverwrite.Checked = value; }
		}

		public bool Recursive
		{
			get { return chkRecursive.Checked; }
			set { chkRecursive.Checked = value; }
		}

		/// <summary>
		/// StoreFilePath, IncludeFilter and ExcludeFilter have no setters, so they start unchecked
		/// or empty and only the user can change them.
		/// </summary>
		public bool StoreFilePath
		{
			get { return chkStorePath.Checked; }
		}

		public string IncludeFilter
		{
			get { return txtInclude.Text; }
		}

		public string ExcludeFilter
		{
			get { return txtExclude.Text; }
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblFiles = new System.Windows.Forms.Label();
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.btnAddFiles = new System.Windows.Forms.Button();
			this.btnAddFolder = new System.Windows.Forms.Button();
			this.lblInclude = new System.Windows.Forms.Label();
			this.txtInclude = new System.Windows.Forms.TextBox();
			this.lblExclude = new System.Windows.Forms.Label();
			this.txtExclude = new System.Windows.Forms.TextBox();
			this.chkRecursive = new System.Windows.Forms.CheckBox();
			this.chkStorePath = new System.Windows.Forms.CheckBox();
			this.chkOverwrite = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// lblFiles
			// 
			this.lblFiles.Location = new System.Drawing.Point(8, 8);
			this.lblFiles.Name = "lblFiles";
			this.lblFiles.Size = new System.Drawing.Size(200, 16);
			this.lblFiles.TabIndex = 0;
			this.lblFiles.Text = "Files and folders to add:";
			// 
			// lstFiles
			// 
			this.lstFiles.HorizontalScrollbar = true;
			this.lstFiles.Location = new System.Drawing.Point(8, 24);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(304, 108);
			this.lstFiles.TabIndex = 1;
			// 
			// btnAddFiles
			// 
			this.btnAddFiles.Location = new System.Drawing.Point(320, 24);
			this.btnAddFiles.Name = "btnAddFiles";
			this.btnAddFiles.Size = new System.Drawing.Size(81, 23);
			this.btnAddFiles.TabIndex = 2;
			this.btnAddFiles.Text = "Files...";
			this.btnAddFiles.Click += new System.EventHandler(this.btnAddFiles_Click);
			// 
			// btnAddFolder
			// 
			this.btnAddFolder.Location = new System.Drawing.Point(320, 56);
			this.btnAddFolder.Name = "btnAddFolder";
			this.btnAddFolder.Size = new System.Drawing.Size(81, 23);
			this.btnAddFolder.TabIndex = 3;
			this.btnAddFolder.Text = "Folder...";
			this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
			// 
			// lblInclude
			// 
			this.lblInclude.Location = new System.Drawing.Point(8, 144);
			this.lblInclude.Name = "lblInclude";
			this.lblInclude.Size = new System.Drawing.Size(56, 16);
			this.lblInclude.TabIndex = 4;
			this.lblInclude.Text = "Include:";
			// 
			// txtInclude
			// 
			this.txtInclude.Location = new System.Drawing.Point(64, 141);
			this.txtInclude.Name = "txtInclude";
			this.txtInclude.Size = new System.Drawing.Size(96, 20);
			this.txtInclude.TabIndex = 5;
			this.txtInclude.Text = "";
			// 
			// lblExclude
			// 
			this.lblExclude.Location = new System.Drawing.Point(168, 144);
			this.lblExclude.Name = "lblExclude";
			this.lblExclude.Size = new System.Drawing.Size(56, 16);
			this.lblExclude.TabIndex = 6;
			this.lblExclude.Text = "Exclude:";
			// 
			// txtExclude
			// 
			this.txtExclude.Location = new System.Drawing.Point(224, 141);
			this.txtExclude.Name = "txtExclude";
			this.txtExclude.Size = new System.Drawing.Size(88, 20);
			this.txtExclude.TabIndex = 7;
			this.txtExclude.Text = "";
			// 
			// chkRecursive
			// 
			this.chkRecursive.Location = new System.Drawing.Point(8, 168);
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.Size = new System.Drawing.Size(304, 20);
			this.chkRecursive.TabIndex = 8;
			this.chkRecursive.Text = "Include subfolders";
			// 
			// chkStorePath
			// 
			this.chkStorePath.Location = new System.Drawing.Point(8, 188);
			this.chkStorePath.Name = "chkStorePath";
			this.chkStorePath.Size = new System.Drawing.Size(304, 20);
			this.chkStorePath.TabIndex = 9;
			this.chkStorePath.Text = "Store file paths";
			// 
			// chkOverwrite
			// 
			this.chkOverwrite.Location = new System.Drawing.Point(8, 208);
			this.chkOverwrite.Name = "chkOverwrite";
			this.chkOverwrite.Size = new System.Drawing.Size(304, 20);
			this.chkOverwrite.TabIndex = 10;
			this.chkOverwrite.Text = "Overwrite existing entries";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(232, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(81, 23);
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(81, 23);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Multiselect = true;
			this.openFileDialog.Title = "Add files";
			// 
			// ZipAdd
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 272);
			this.Controls.Add(this.lblFiles);
			this.Controls.Add(this.lstFiles);
			this.Controls.Add(this.btnAddFiles);
			this.Controls.Add(this.btnAddFolder);
			this.Controls.Add(this.lblInclude);
			this.Controls.Add(this.txtInclude);
			this.Controls.Add(this.lblExclude);
			this.Controls.Add(this.txtExclude);
			this.Controls.Add(this.chkRecursive);
			this.Controls.Add(this.chkStorePath);
			this.Controls.Add(this.chkOverwrite);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZipAdd";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add to Zip";
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void btnAddFiles_Click(object sender, System.EventArgs e)
		{
			if(openFileDialog.ShowDialog() == DialogResult.OK)
				lstFiles.Items.AddRange( openFileDialog.FileNames );
		}

		private void btnAddFolder_Click(object sender, System.EventArgs e)
		{
			// A folder goes in as a single path, not as the files it contains.
			if(folderBrowserDialog.ShowDialog() == DialogResult.OK)
				lstFiles.Items.Add( folderBrowserDialog.SelectedPath );
		}
		#endregion
	}
}
