/*
 * A Windows Forms test harness for the DevelopDotNet.Compression library, with four tabs:
 * compressing text in memory, writing and reading a generated Fibonacci DataSet through a ZStream
 * file, computing Adler32 or CRC32 checksums of a chosen file, and managing a zip archive. The
 * constructor builds the Level and Strategy menus from the enum values. Handlers recover the
 * chosen enum by parsing the checked item's Text, so that text must stay equal to the enum names.
 * One `_archive` field is shared by the toolbar and context-menu handlers, and an old archive goes
 * through NeedSave and Dispose before it is replaced. Archive events drive the status-bar progress
 * bar and file counter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml;

using DevelopDotNet.Compression;

namespace ZTest
{
	public class ZTest : Form
	{
		#region Variables Definition
		/// <summary>
		/// File name only; Save and Load both join it to Application.StartupPath.
		/// </summary>
		private const string _sFibonacci = "Fibonacci.dat";
		/// <summary>
		/// _FN1 and _FN2 hold the last two terms produced by Fibonacci, so that method carries
		/// state between calls and must be called with n rising from 1.
		/// </summary>
		double _FN1 = 0;
		double _FN2 = 0;
		/// <summary>
		/// The archive the Zip tab works on, or null when none is open; the form disposes it when
		/// it is replaced and in Dispose.
		/// </summary>
		ZipArchive _archive;
		/// <summary>
		/// Reset to zero on every toolbar click, then summed by OnZipFilter while an operation
		/// runs.
		/// </summary>
		int _totalFilesFound = 0;
		/// <summary>
		/// Toggled by the Memory drop-down item; OnNewZipArchive reads it to choose a
		/// MemoryStream-backed archive over a file.
		/// </summary>
		bool _isMemoryZip = false;
		
		MenuItem mnuCompressionStrategy;
		/// <summary>
		/// mnuStrategy and mnuLevel track the currently checked child item, while
		/// mnuCompressionStrategy and mnuCompressionLevel are their parent menus.
		/// </summary>
		MenuItem mnuStrategy;

		private ProgressBar _progressBar = null;
		/// <summary>
		/// Output of the last Compress; Uncompress works from this array, not from the text box.
		/// </summary>
		private byte[] _compressedData = null;
		private MenuItem mnuLevel;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileExit;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuHelpAbout;
		private System.Windows.Forms.TabPage tabZStream;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.TabPage tabCompressor;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtData;
		private System.Windows.Forms.Button btnUncompress;
		private System.Windows.Forms.Button btnCompress;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MenuItem mnuCompression;
		private System.Windows.Forms.MenuItem mnuCompressionLevel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.Button btnGenerate;
		private System.Windows.Forms.TextBox txtOut;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabCrc;
		private System.Windows.Forms.Button btnAdler;
		private System.Windows.Forms.Button btnCrc;
		private System.Windows.Forms.Label lblAdler;
		private System.Windows.Forms.Label lblCrc;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabZip;
		private System.Windows.Forms.ImageList imglZipToolbar;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.TextBox txtComment;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panelZipFiles;
		private System.Windows.Forms.ListView lvwZipFiles;
		private System.Windows.Forms.ToolBar toolBarZip;
		private System.Windows.Forms.ColumnHeader clhZipName;
		private System.Windows.Forms.ToolBarButton tlbSetPassword;
		private System.Windows.Forms.ToolBarButton tlbRemove;
		private System.Windows.Forms.ToolBarButton tlbExtractTo;
		private System.Windows.Forms.ToolBarButton tlbAddComment;
		private System.Windows.Forms.ToolBarButton tlbZipTest;
		private System.Windows.Forms.ColumnHeader clhZipSize;
		private System.Windows.Forms.ColumnHeader clhZipSizePacked;
		private System.Windows.Forms.ColumnHeader clhZipDateModified;
		private System.Windows.Forms.ColumnHeader clhZipCRC32;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.ColumnHeader clhZipCompressRatio;
		private System.Windows.Forms.ColumnHeader clhZipComment;
		private System.Windows.Forms.ContextMenu cmnuZipFiles;
		private System.Windows.Forms.MenuItem cmnuZipFilesComment;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem cmnuZipFilesTest;
		private System.Windows.Forms.MenuItem cmnuZipFilesRemove;
		private System.Windows.Forms.MenuItem cmnuOpenMemory;
		private System.Windows.Forms.ToolBarButton tlbOpen;
		private System.Windows.Forms.ToolBarButton tlbAdd;
		private System.Windows.Forms.ToolBarButton tlbNew;
		private System.Windows.Forms.Button btnBrowseIn;
		private System.Windows.Forms.TextBox txtFileIn;
		private System.Windows.Forms.ContextMenu cmnuNewZip;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		public ZTest()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// create Compression Level menu
			EventHandler handler = new EventHandler( OnCompressionLevelClick );
			// One variable is reused for every generated item; each item is added to the menu
			// before the next is created.
			MenuItem item;
			foreach(CompressionLevel val in Enum.GetValues(typeof(CompressionLevel)))
			{
				item = new MenuItem( val.ToString(), handler );
				item.RadioCheck = true;
				mnuCompressionLevel.MenuItems.Add( item );
			}
			// Defaults to the fourth enum value, so CompressionLevel needs at least four members
			// or this indexer throws.
			mnuLevel = mnuCompressionLevel.MenuItems[3];
			mnuLevel.Checked = true;

			// Create Compression Strategy menu
			handler = new EventHandler( OnCompressionStrategyClick );
			foreach(CompressionStrategy val in Enum.GetValues(typeof(CompressionStrategy)))
			{
				item = new MenuItem( val.ToString(), handler );
				item.RadioCheck = true;
				mnuCompressionStrategy.MenuItems.Add( item );
			}
			mnuStrategy = mnuCompressionStrategy.MenuItems[0];
			mnuStrategy.Checked = true;

			// create loading progress bar on status bar
			_progressBar = new ProgressBar();
			statusBar.Controls.Add( _progressBar );

			// Must run last, because UpdateStatusBar reads mnuLevel, mnuStrategy and _progressBar,
			// and all three are set just above.
			UpdateStatusBar();
		}

		#region Control Code Generated Functions
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( _archive != null )
				{
					// A memory-backed archive is offered for saving before it is disposed, because
					// its data lives only in that stream.
					NeedSave();
					_archive.Dispose();
					_archive = null;
				}
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZTest));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.mnuCompression = new System.Windows.Forms.MenuItem();
			this.mnuCompressionLevel = new System.Windows.Forms.MenuItem();
			this.mnuCompressionStrategy = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabCompressor = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.txtData = new System.Windows.Forms.TextBox();
			this.btnUncompress = new System.Windows.Forms.Button();
			this.btnCompress = new System.Windows.Forms.Button();
			this.tabZStream = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.txtOut = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.tabCrc = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCrc = new System.Windows.Forms.Label();
			this.lblAdler = new System.Windows.Forms.Label();
			this.btnBrowseIn = new System.Windows.Forms.Button();
			this.btnCrc = new System.Windows.Forms.Button();
			this.txtFileIn = new System.Windows.Forms.TextBox();
			this.btnAdler = new System.Windows.Forms.Button();
			this.tabZip = new System.Windows.Forms.TabPage();
			this.panelZipFiles = new System.Windows.Forms.Panel();
			this.lvwZipFiles = new System.Windows.Forms.ListView();
			this.clhZipName = new System.Windows.Forms.ColumnHeader();
			this.clhZipSize = new System.Windows.Forms.ColumnHeader();
			this.clhZipSizePacked = new System.Windows.Forms.ColumnHeader();
			this.clhZipCompressRatio = new System.Windows.Forms.ColumnHeader();
			this.clhZipDateModified = new System.Windows.Forms.ColumnHeader();
			this.clhZipCRC32 = new System.Windows.Forms.ColumnHeader();
			this.clhZipComment = new System.Windows.Forms.ColumnHeader();
			this.cmnuZipFiles = new System.Windows.Forms.ContextMenu();
			this.cmnuZipFilesComment = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.cmnuZipFilesRemove = new System.Windows.Forms.MenuItem();
			this.cmnuZipFilesTest = new System.Windows.Forms.MenuItem();
			this.toolBarZip = new System.Windows.Forms.ToolBar();
			this.tlbNew = new System.Windows.Forms.ToolBarButton();
			this.cmnuNewZip = new System.Windows.Forms.ContextMenu();
			this.cmnuOpenMemory = new System.Windows.Forms.MenuItem();
			this.tlbOpen = new System.Windows.Forms.ToolBarButton();
			this.tlbAdd = new System.Windows.Forms.ToolBarButton();
			this.tlbRemove = new System.Windows.Forms.ToolBarButton();
			this.tlbExtractTo = new System.Windows.Forms.ToolBarButton();
			this.tlbAddComment = new System.Windows.Forms.ToolBarButton();
			this.tlbZipTest = new System.Windows.Forms.ToolBarButton();
			this.tlbSetPassword = new System.Windows.Forms.ToolBarButton();
			this.imglZipToolbar = new System.Windows.Forms.ImageList(this.components);
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.txtComment = new System.Windows.Forms.TextBox();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			this.tabControl.SuspendLayout();
			this.tabCompressor.SuspendLayout();
			this.tabZStream.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.tabCrc.SuspendLayout();
			this.tabZip.SuspendLayout();
			this.panelZipFiles.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFile,
																					this.mnuCompression,
																					this.mnuHelp});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFileExit});
			this.mnuFile.Text = "&File";
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Index = 0;
			this.mnuFileExit.Text = "E&xit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			// 
			// mnuCompression
			// 
			this.mnuCompression.Index = 1;
			this.mnuCompression.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mnuCompressionLevel,
																						   this.mnuCompressionStrategy});
			this.mnuCompression.Text = "&Compression";
			// 
			// mnuCompressionLevel
			// 
			this.mnuCompressionLevel.Index = 0;
			this.mnuCompressionLevel.Text = "Level";
			// 
			// mnuCompressionStrategy
			// 
			this.mnuCompressionStrategy.Index = 1;
			this.mnuCompressionStrategy.Text = "Strategy";
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 2;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuHelpAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 0;
			this.mnuHelpAbout.Text = "About...";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 355);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.statusBarPanel1,
																						 this.statusBarPanel2});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(408, 22);
			this.statusBar.TabIndex = 2;
			this.statusBar.Layout += new System.Windows.Forms.LayoutEventHandler(this.StatusBarLayout);
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel1.MinWidth = 150;
			this.statusBarPanel1.Width = 150;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel2.Width = 242;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabCompressor);
			this.tabControl.Controls.Add(this.tabZStream);
			this.tabControl.Controls.Add(this.tabCrc);
			this.tabControl.Controls.Add(this.tabZip);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.ItemSize = new System.Drawing.Size(52, 18);
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(408, 355);
			this.tabControl.TabIndex = 10;
			// 
			// tabCompressor
			// 
			this.tabCompressor.Controls.Add(this.label3);
			this.tabCompressor.Controls.Add(this.txtData);
			this.tabCompressor.Controls.Add(this.btnUncompress);
			this.tabCompressor.Controls.Add(this.btnCompress);
			this.tabCompressor.Location = new System.Drawing.Point(4, 22);
			this.tabCompressor.Name = "tabCompressor";
			this.tabCompressor.Size = new System.Drawing.Size(400, 329);
			this.tabCompressor.TabIndex = 1;
			this.tabCompressor.Text = "Compressor";
			this.tabCompressor.Visible = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "Data:";
			// 
			// txtData
			// 
			this.txtData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtData.Location = new System.Drawing.Point(8, 24);
			this.txtData.Multiline = true;
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(384, 264);
			this.txtData.TabIndex = 4;
			this.txtData.Text = "";
			// 
			// btnUncompress
			// 
			this.btnUncompress.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnUncompress.Location = new System.Drawing.Point(304, 296);
			this.btnUncompress.Name = "btnUncompress";
			this.btnUncompress.Size = new System.Drawing.Size(81, 23);
			this.btnUncompress.TabIndex = 6;
			this.btnUncompress.Text = "Uncompress";
			this.btnUncompress.Click += new System.EventHandler(this.btnUncompress_Click);
			// 
			// btnCompress
			// 
			this.btnCompress.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCompress.Location = new System.Drawing.Point(216, 296);
			this.btnCompress.Name = "btnCompress";
			this.btnCompress.Size = new System.Drawing.Size(81, 23);
			this.btnCompress.TabIndex = 5;
			this.btnCompress.Text = "Compress";
			this.btnCompress.Click += new System.EventHandler(this.btnCompress_Click);
			// 
			// tabZStream
			// 
			this.tabZStream.Controls.Add(this.panel1);
			this.tabZStream.Controls.Add(this.splitter1);
			this.tabZStream.Controls.Add(this.dataGrid1);
			this.tabZStream.Location = new System.Drawing.Point(4, 22);
			this.tabZStream.Name = "tabZStream";
			this.tabZStream.Size = new System.Drawing.Size(400, 329);
			this.tabZStream.TabIndex = 0;
			this.tabZStream.Text = "ZStream";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txtOut);
			this.panel1.Controls.Add(this.btnSave);
			this.panel1.Controls.Add(this.btnLoad);
			this.panel1.Controls.Add(this.btnGenerate);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 163);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 166);
			this.panel1.TabIndex = 9;
			// 
			// txtOut
			// 
			this.txtOut.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtOut.Location = new System.Drawing.Point(0, 0);
			this.txtOut.Multiline = true;
			this.txtOut.Name = "txtOut";
			this.txtOut.ReadOnly = true;
			this.txtOut.Size = new System.Drawing.Size(400, 120);
			this.txtOut.TabIndex = 11;
			this.txtOut.TabStop = false;
			this.txtOut.Text = "";
			// 
			// btnSave
			// 
			this.btnSave.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnSave.Location = new System.Drawing.Point(224, 132);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(81, 23);
			this.btnSave.TabIndex = 9;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnLoad
			// 
			this.btnLoad.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnLoad.Location = new System.Drawing.Point(312, 132);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(81, 23);
			this.btnLoad.TabIndex = 10;
			this.btnLoad.Text = "Load";
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// btnGenerate
			// 
			this.btnGenerate.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnGenerate.Location = new System.Drawing.Point(136, 132);
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(81, 23);
			this.btnGenerate.TabIndex = 8;
			this.btnGenerate.Text = "Generate";
			this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 160);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(400, 3);
			this.splitter1.TabIndex = 8;
			this.splitter1.TabStop = false;
			// 
			// dataGrid1
			// 
			this.dataGrid1.CaptionText = "Fibonacci\'s series";
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Top;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(400, 160);
			this.dataGrid1.TabIndex = 4;
			// 
			// tabCrc
			// 
			this.tabCrc.Controls.Add(this.label1);
			this.tabCrc.Controls.Add(this.lblCrc);
			this.tabCrc.Controls.Add(this.lblAdler);
			this.tabCrc.Controls.Add(this.btnBrowseIn);
			this.tabCrc.Controls.Add(this.btnCrc);
			this.tabCrc.Controls.Add(this.txtFileIn);
			this.tabCrc.Controls.Add(this.btnAdler);
			this.tabCrc.Location = new System.Drawing.Point(4, 22);
			this.tabCrc.Name = "tabCrc";
			this.tabCrc.Size = new System.Drawing.Size(400, 329);
			this.tabCrc.TabIndex = 2;
			this.tabCrc.Text = "CRC";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Input File:";
			// 
			// lblCrc
			// 
			this.lblCrc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblCrc.Location = new System.Drawing.Point(16, 96);
			this.lblCrc.Name = "lblCrc";
			this.lblCrc.Size = new System.Drawing.Size(216, 16);
			this.lblCrc.TabIndex = 5;
			// 
			// lblAdler
			// 
			this.lblAdler.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblAdler.Location = new System.Drawing.Point(16, 64);
			this.lblAdler.Name = "lblAdler";
			this.lblAdler.Size = new System.Drawing.Size(216, 16);
			this.lblAdler.TabIndex = 4;
			// 
			// btnBrowseIn
			// 
			this.btnBrowseIn.Location = new System.Drawing.Point(296, 27);
			this.btnBrowseIn.Name = "btnBrowseIn";
			this.btnBrowseIn.Size = new System.Drawing.Size(16, 16);
			this.btnBrowseIn.TabIndex = 1;
			this.btnBrowseIn.Text = "...";
			this.btnBrowseIn.Click += new System.EventHandler(this.btnBrowseIn_Click);
			// 
			// btnCrc
			// 
			this.btnCrc.Location = new System.Drawing.Point(248, 93);
			this.btnCrc.Name = "btnCrc";
			this.btnCrc.Size = new System.Drawing.Size(81, 23);
			this.btnCrc.TabIndex = 3;
			this.btnCrc.Text = "CRC32";
			this.btnCrc.Click += new System.EventHandler(this.btnCrc_Click);
			// 
			// txtFileIn
			// 
			this.txtFileIn.Location = new System.Drawing.Point(16, 25);
			this.txtFileIn.Name = "txtFileIn";
			this.txtFileIn.Size = new System.Drawing.Size(272, 20);
			this.txtFileIn.TabIndex = 0;
			this.txtFileIn.Text = "";
			// 
			// btnAdler
			// 
			this.btnAdler.Location = new System.Drawing.Point(248, 61);
			this.btnAdler.Name = "btnAdler";
			this.btnAdler.Size = new System.Drawing.Size(81, 23);
			this.btnAdler.TabIndex = 2;
			this.btnAdler.Text = "Adler32";
			this.btnAdler.Click += new System.EventHandler(this.btnAdler_Click);
			// 
			// tabZip
			// 
			this.tabZip.Controls.Add(this.panelZipFiles);
			this.tabZip.Controls.Add(this.splitter2);
			this.tabZip.Controls.Add(this.txtComment);
			this.tabZip.Location = new System.Drawing.Point(4, 22);
			this.tabZip.Name = "tabZip";
			this.tabZip.Size = new System.Drawing.Size(400, 329);
			this.tabZip.TabIndex = 3;
			this.tabZip.Text = "Zip";
			// 
			// panelZipFiles
			// 
			this.panelZipFiles.Controls.Add(this.lvwZipFiles);
			this.panelZipFiles.Controls.Add(this.toolBarZip);
			this.panelZipFiles.Cursor = System.Windows.Forms.Cursors.Default;
			this.panelZipFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelZipFiles.Location = new System.Drawing.Point(0, 0);
			this.panelZipFiles.Name = "panelZipFiles";
			this.panelZipFiles.Size = new System.Drawing.Size(400, 262);
			this.panelZipFiles.TabIndex = 21;
			// 
			// lvwZipFiles
			// 
			this.lvwZipFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.clhZipName,
																						  this.clhZipSize,
																						  this.clhZipSizePacked,
																						  this.clhZipCompressRatio,
																						  this.clhZipDateModified,
																						  this.clhZipCRC32,
																						  this.clhZipComment});
			this.lvwZipFiles.ContextMenu = this.cmnuZipFiles;
			this.lvwZipFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwZipFiles.FullRowSelect = true;
			this.lvwZipFiles.Location = new System.Drawing.Point(0, 58);
			this.lvwZipFiles.Name = "lvwZipFiles";
			this.lvwZipFiles.Size = new System.Drawing.Size(400, 204);
			this.lvwZipFiles.TabIndex = 18;
			this.lvwZipFiles.View = System.Windows.Forms.View.Details;
			// 
			// clhZipName
			// 
			this.clhZipName.Text = "Name";
			this.clhZipName.Width = 180;
			// 
			// clhZipSize
			// 
			this.clhZipSize.Text = "Size";
			// 
			// clhZipSizePacked
			// 
			this.clhZipSizePacked.Text = "Packed";
			// 
			// clhZipCompressRatio
			// 
			this.clhZipCompressRatio.Text = "Ratio";
			// 
			// clhZipDateModified
			// 
			this.clhZipDateModified.Text = "Modified";
			this.clhZipDateModified.Width = 130;
			// 
			// clhZipCRC32
			// 
			this.clhZipCRC32.Text = "CRC32";
			this.clhZipCRC32.Width = 80;
			// 
			// clhZipComment
			// 
			this.clhZipComment.Text = "Comment";
			this.clhZipComment.Width = 160;
			// 
			// cmnuZipFiles
			// 
			this.cmnuZipFiles.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.cmnuZipFilesComment,
																						 this.menuItem4,
																						 this.cmnuZipFilesRemove,
																						 this.cmnuZipFilesTest});
			// 
			// cmnuZipFilesComment
			// 
			this.cmnuZipFilesComment.Index = 0;
			this.cmnuZipFilesComment.Text = "Comment";
			this.cmnuZipFilesComment.Click += new System.EventHandler(this.cmnuZipFilesComment_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "-";
			// 
			// cmnuZipFilesRemove
			// 
			this.cmnuZipFilesRemove.Index = 2;
			this.cmnuZipFilesRemove.Text = "Remove";
			this.cmnuZipFilesRemove.Click += new System.EventHandler(this.cmnuZipFilesRemove_Click);
			// 
			// cmnuZipFilesTest
			// 
			this.cmnuZipFilesTest.Index = 3;
			this.cmnuZipFilesTest.Text = "Test";
			this.cmnuZipFilesTest.Click += new System.EventHandler(this.cmnuZipFilesTest_Click);
			// 
			// toolBarZip
			// 
			this.toolBarZip.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarZip.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						  this.tlbNew,
																						  this.tlbOpen,
																						  this.tlbAdd,
																						  this.tlbRemove,
																						  this.tlbExtractTo,
																						  this.tlbAddComment,
																						  this.tlbZipTest,
																						  this.tlbSetPassword});
			this.toolBarZip.ButtonSize = new System.Drawing.Size(32, 32);
			this.toolBarZip.DropDownArrows = true;
			this.toolBarZip.ImageList = this.imglZipToolbar;
			this.toolBarZip.Location = new System.Drawing.Point(0, 0);
			this.toolBarZip.Name = "toolBarZip";
			this.toolBarZip.ShowToolTips = true;
			this.toolBarZip.Size = new System.Drawing.Size(400, 58);
			this.toolBarZip.TabIndex = 17;
			this.toolBarZip.Wrappable = false;
			this.toolBarZip.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarZip_ButtonClick);
			// 
			// tlbNew
			// 
			this.tlbNew.DropDownMenu = this.cmnuNewZip;
			this.tlbNew.ImageIndex = 0;
			this.tlbNew.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tlbNew.Text = "New";
			// 
			// cmnuNewZip
			// 
			this.cmnuNewZip.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.cmnuOpenMemory});
			// 
			// cmnuOpenMemory
			// 
			this.cmnuOpenMemory.Index = 0;
			this.cmnuOpenMemory.RadioCheck = true;
			this.cmnuOpenMemory.Text = "Memory";
			this.cmnuOpenMemory.Click += new System.EventHandler(this.cmnuOpenMemory_Click);
			// 
			// tlbOpen
			// 
			this.tlbOpen.ImageIndex = 1;
			this.tlbOpen.Text = "Open";
			// 
			// tlbAdd
			// 
			this.tlbAdd.ImageIndex = 2;
			this.tlbAdd.Text = "Add";
			// 
			// tlbRemove
			// 
			this.tlbRemove.ImageIndex = 3;
			this.tlbRemove.Text = "Remove";
			// 
			// tlbExtractTo
			// 
			this.tlbExtractTo.ImageIndex = 4;
			this.tlbExtractTo.Text = "ExtractTo";
			// 
			// tlbAddComment
			// 
			this.tlbAddComment.ImageIndex = 7;
			this.tlbAddComment.Text = "Comment";
			// 
			// tlbZipTest
			// 
			this.tlbZipTest.ImageIndex = 5;
			this.tlbZipTest.Text = "Test";
			// 
			// tlbSetPassword
			// 
			this.tlbSetPassword.ImageIndex = 6;
			this.tlbSetPassword.Text = "Password";
			this.tlbSetPassword.Visible = false;
			// 
			// imglZipToolbar
			// 
			this.imglZipToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imglZipToolbar.ImageSize = new System.Drawing.Size(32, 32);
			this.imglZipToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglZipToolbar.ImageStream")));
			this.imglZipToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 262);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(400, 3);
			this.splitter2.TabIndex = 20;
			this.splitter2.TabStop = false;
			// 
			// txtComment
			// 
			this.txtComment.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.txtComment.Location = new System.Drawing.Point(0, 265);
			this.txtComment.Multiline = true;
			this.txtComment.Name = "txtComment";
			this.txtComment.ReadOnly = true;
			this.txtComment.Size = new System.Drawing.Size(400, 64);
			this.txtComment.TabIndex = 19;
			this.txtComment.Text = "";
			this.txtComment.Visible = false;
			// 
			// ZTest
			// 
			this.ClientSize = new System.Drawing.Size(408, 377);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.MinimumSize = new System.Drawing.Size(360, 390);
			this.Name = "ZTest";
			this.Text = "ZTest";
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.tabCompressor.ResumeLayout(false);
			this.tabZStream.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.tabCrc.ResumeLayout(false);
			this.tabZip.ResumeLayout(false);
			this.panelZipFiles.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Entry point
		/// <summary>
		/// WinForms and its common dialogs need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run( new ZTest() );
		}
		#endregion

		#region Helper functions
		/// <summary>
		/// Returns the percentage of space saved, for example 1000 bytes packed to 250 gives
		/// (1000-250)*100/1000 = 75. Output larger than input gives a negative value, and a size of
		/// zero or less returns 0 to avoid dividing by zero.
		/// </summary>
		private float CompressRatio( long sizeUncompressed, long sizeCompressed )
		{
			if(sizeUncompressed > 0)
			{
				return (float)(sizeUncompressed - sizeCompressed)*100/sizeUncompressed;
			}
			else
				return 0.0f;
		}
		#endregion

		#region MainMenu Event Handlers
		private void mnuFileExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void mnuHelpAbout_Click(object sender, System.EventArgs e)
		{
			About dlg = new About();
			dlg.ShowDialog();
		}
		#endregion

		#region Compression Level Handlers
		/// <summary>
		/// Shared by every generated Level item: it unchecks the previous choice and checks the
		/// clicked one, which gives radio behaviour by hand.
		/// </summary>
		private void OnCompressionLevelClick( object sender, EventArgs args )
		{
			mnuLevel.Checked = false;
			mnuLevel = (MenuItem)sender;
			mnuLevel.Checked = true;
			UpdateStatusBar();
		}

		private void OnCompressionStrategyClick( object sender, EventArgs args )
		{
			mnuStrategy.Checked = false;
			mnuStrategy = (MenuItem)sender;
			mnuStrategy.Checked = true;
			UpdateStatusBar();
		}
		#endregion

		#region StatusBar Event Handlers
		private void StatusBarLayout(object sender, LayoutEventArgs e)
		{
			// move the progress bar to the right place
			if(_progressBar != null && statusBar.Panels.Count >= 2)
			{
				// Covers the second panel, starting at the first panel's width. With widths 150
				// and 242 and height 22, the rectangle is (150,1,242,22), and after Inflate(-2,-1)
				// it becomes (152,2,238,20).
				Rectangle r = new Rectangle( new Point( statusBar.Panels[0].Width, 1), new Size( statusBar.Panels[1].Width, statusBar.Height ) );
				r.Inflate(-2, -1);
				_progressBar.Bounds = r;
			}
		}

		private void UpdateStatusBar()
		{
			StatusBarPanel p = statusBar.Panels[0];
			p.Text = "Level: " + mnuLevel.Text + " - Strategy: " + mnuStrategy.Text;

			// The progress bar is reset whenever the settings or the archive change, so an old
			// percentage does not linger.
			_progressBar.Value = 0;
		}
		#endregion

		#region ZStream Event Handlers
		private void btnGenerate_Click(object sender, System.EventArgs e)
		{
			// Runs only while the ZStream tab is the one selected.
			if(tabControl.SelectedTab.Text.Equals( "ZStream" ) )
				GenerateFibonacciData();
		}

		private void btnLoad_Click(object sender, System.EventArgs e)
		{
			txtOut.Clear();
			txtOut.AppendText( "Deserializing data from file " + _sFibonacci + " ..." + Environment.NewLine);
			
			string f = Application.StartupPath + "\\" + _sFibonacci;
			FileStream fs = null;
			Stream s = null;
			try
			{
				fs = new FileStream( f , FileMode.Open);
				CRC32 crc = new CRC32();
				// Reads the file through a ZStream that carries a CRC32 instance; the XML reader
				// then takes its input from that ZStream.
				s = new ZStream( fs, false, 15, crc );
				XmlReaderSettings settings = new XmlReaderSettings();
				// The reader rejects DTDs and resolves no external references.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				FibonacciDataSet newDS = new FibonacciDataSet();
				newDS.ReadXml( XmlReader.Create( s, settings ) );
				// The ZStream is closed here, before its counters are read by UpdateStatistics
				// below.
				s.Close();
				dataGrid1.DataSource = newDS;
				dataGrid1.DataMember = "Fibonacci";

				UpdateStatistics(s);
			}
			catch(Exception ex)
			{
				txtOut.AppendText( ex.Message );
			}
			finally
			{
				// The FileStream is closed here even when the ZStream constructor or ReadXml
				// throws; errors before this point only reach txtOut.
				if(fs != null)
					fs.Close();
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// DataSource is either null or a FibonacciDataSet set by Load or Generate; when it is
			// null, fresh data is generated first.
			FibonacciDataSet ds = (FibonacciDataSet)dataGrid1.DataSource;
			if(ds == null)
				ds = (FibonacciDataSet)GenerateFibonacciData();

			txtOut.Clear();
			txtOut.AppendText( "Serializing data to file " + _sFibonacci + " ..." + Environment.NewLine);
			
			string f = Application.StartupPath + "\\" + _sFibonacci;
			FileStream fs = null;
			Stream s = null;
			try
			{
				fs = new FileStream( f , FileMode.Create, FileAccess.Write, FileShare.None );
				CRC32 crc = new CRC32();
				// Level and strategy come from parsing the checked menu items' text, and the CRC32
				// instance is the one whose value appears in the statistics.
				s = new ZStream( fs,
					(CompressionLevel)Enum.Parse(typeof(CompressionLevel), mnuLevel.Text),
					(CompressionStrategy)Enum.Parse(typeof(CompressionStrategy), mnuStrategy.Text),
					15, crc );
				// The schema is written with the data, so ReadXml in Load can rebuild the typed
				// columns.
				ds.WriteXml( s, XmlWriteMode.WriteSchema );
				s.Close();
				UpdateStatistics(s);
			}
			catch(Exception ex)
			{
				txtOut.AppendText( ex.Message );
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}

		private void UpdateStatistics( Stream s )
		{
			// Streams that are not a ZStream are ignored, so nothing is printed for them.
			ZStream z = s as ZStream;
			if( z != null )
			{
				int checksum = z.Checksum;
				long compressedSize = z.CompressedLength;
				long uncompressedSize = z.UncompressedLength;
				float compressRatio = CompressRatio( uncompressedSize, compressedSize );
				// The checksum is shown in hex, followed by the raw sizes in bytes and the
				// percentage from CompressRatio.
				txtOut.AppendText( string.Format( "\r\nChecksum {0:X}\r\nSize {1} Bytes\r\nCompressed Size {2} Bytes\r\nCompression Ratio {3}%",
					checksum, uncompressedSize, compressedSize, compressRatio ) );
			}
		}

		/// <summary>
		/// Builds 1000 rows of index, term and the ratio of the last two terms, then binds the
		/// grid. For i=1 and 2 the ratio is 1/1; for i=3, Fibonacci returns 2 and leaves _FN1=2 and
		/// _FN2=1, so the ratio is 2.
		/// </summary>
		private DataSet GenerateFibonacciData()
		{
			txtOut.Clear();
			dataGrid1.DataSource = null;
			// Create the DataSet and populate it.
			FibonacciDataSet ds = new FibonacciDataSet();
			txtOut.AppendText( "Creating Fibonacci series data..." + Environment.NewLine);
			for(int i=1; i<=1000; i++)
			{
				double value = Fibonacci( i );
				ds.Fibonacci.AddFibonacciRow( i, value, _FN1/_FN2 );
			}
			dataGrid1.DataSource = ds;
			dataGrid1.DataMember = "Fibonacci";
			txtOut.AppendText( "Done.");
			return ds;
		}

		/// <summary>
		/// Builds each term from the previous call's state, not by recursion. Terms stay exact in a
		/// double only through n=78, because F(79) exceeds 2^53. By n=1000 the value is about
		/// 4.3e208, which is still within double range.
		/// </summary>
		private double Fibonacci( double n )
		{
			// Values of n below 1 return 0 and leave _FN1 and _FN2 unchanged.
			if(n < 1) // fibonacci (0) is undefined here
				return 0;

			if(n == 1 || n == 2)
			{
				_FN1 = _FN2 = 1;
				return 1;
			}

			double f = _FN1 + _FN2;
			_FN2 = _FN1;
			_FN1 = f;
			return f;
		}
		#endregion

		#region Compressor Event Handler
		/// <summary>
		/// Encodes the text as UTF-7, compresses it at the chosen level without the strategy
		/// setting, keeps the bytes in _compressedData, and shows them decoded back as UTF-7 text.
		/// </summary>
		private void btnCompress_Click(object sender, System.EventArgs e)
		{
			string s = txtData.Text;
			System.Text.Encoding encoding = System.Text.Encoding.UTF7;
			try
			{
				Byte[] bytesIn = encoding.GetBytes(s);
				_compressedData = ZCompressor.Compress( bytesIn,
					(CompressionLevel)Enum.Parse(typeof(CompressionLevel), mnuLevel.Text) );
				txtData.Text = encoding.GetString(_compressedData);
			}
			catch(ZException ex)
			{
				// Only ZException is caught here, so any other exception propagates to the caller.
				txtData.Text = ex.Message;
			}
		}

		private void btnUncompress_Click(object sender, System.EventArgs e)
		{
			// Returns silently when Compress has not produced data yet.
			if(_compressedData == null)
				return;

			try
			{
				System.Text.Encoding encoding = System.Text.Encoding.UTF7;
				Byte[] bytesOut = ZCompressor.Uncompress( _compressedData );				
				txtData.Text = encoding.GetString(bytesOut);
			}
			catch(ZException ex)
			{
				txtData.Text = ex.Message;
			}
		}
		#endregion

		#region CRC Event Handler
		private void btnBrowseIn_Click(object sender, System.EventArgs e)
		{
			txtFileIn.Text = Common.BrowseForFile( "Choose file", "All files (*.*)|*.*" );
		}

		private void btnAdler_Click(object sender, System.EventArgs e)
		{
			Adler32 adler = new Adler32();
			DoChecksum( txtFileIn.Text, adler );
			// The label shows the checksum object's own Checksum in hex, not DoChecksum's return
			// value.
			lblAdler.Text = adler.Checksum.ToString("X");
		}

		private void btnCrc_Click(object sender, System.EventArgs e)
		{
			CRC32 crc = new CRC32();
			DoChecksum( txtFileIn.Text, crc );
			lblCrc.Text = crc.Checksum.ToString("X");
		}

		/// <summary>
		/// Feeds the file to the checksum in 32 KB blocks and returns the last Update result. It
		/// returns 0 for an empty file or when opening fails, and errors are shown and swallowed.
		/// </summary>
		private long DoChecksum( string sFile, IChecksum chk)
		{
			FileStream stream = null;
			uint checksum = 0;
			try
			{
				byte[] buffer = new byte[32768];
				stream = new FileStream( sFile, FileMode.Open);

				int bytesRead = stream.Read( buffer, 0, buffer.Length );
				while(bytesRead > 0)
				{
					checksum = chk.Update( buffer, 0, bytesRead );
					bytesRead = stream.Read( buffer, 0, buffer.Length );
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message, "Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}
			return checksum;
		}
		#endregion

		#region Zip event handlers

		/// <summary>
		/// Dispatches on the button's Text, so toolbar texts must match these labels; the hidden
		/// Password button has no case.
		/// </summary>
		private void toolBarZip_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			_totalFilesFound = 0;
			switch(e.Button.Text)
			{
				case "New":
					// The old archive is offered for saving and disposed first; if the new or open
					// call returns null, _archive becomes null.
					if(_archive != null)
					{
						NeedSave();
						_archive.Dispose();
					}
					_archive = this.OnNewZipArchive();
					break;
				case "Open":
					if(_archive != null)
					{
						NeedSave();
						_archive.Dispose();
					}
					_archive = OnOpenZipArchive();
					break;
				case "Add":
					OnAddZipArchive( _archive );
					break;
				case "Remove":
					OnRemoveZipArchive( _archive );
					break;
				case "ExtractTo":
					OnExtractToZipArchive( _archive );
					break;
				case "Test":
					OnTestZipArchive( _archive );
					break;
				case "Comment":
					OnCommentZipArchive( _archive );
					break;
			}
		}

		/// <summary>
		/// Prompts only when the stream's exact type is MemoryStream, so subclasses are skipped. It
		/// copies the stream from position 0 into the chosen file and expects _archive to be
		/// non-null.
		/// </summary>
		private void NeedSave()
		{
			Stream s = _archive.ArchiveStream;
			if(s.GetType() == typeof(MemoryStream))
			{
				// checks whether the memory zip archive need to be saved
				DialogResult ret = MessageBox.Show("Do you want save Memory Zip archive to file?"
					, "Save Memory Zip Archive",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(ret == DialogResult.Yes)
				{
					SaveFileDialog dlg = new SaveFileDialog();
					dlg.Filter = "zip files (*.zip)|*.zip|All files (*.*)|*.*";
					if(dlg.ShowDialog() == DialogResult.OK)
					{
						using(FileStream fs = new FileStream( 
						   dlg.FileName, FileMode.Create, FileAccess.Write))
						{
							StreamUtilities.StreamCopy( s, 0, fs );
						}
					}
				}
			}
		}

		private ZipArchive OnNewZipArchive()
		{
			ZipArchive archive = null;
			try
			{
				if(_isMemoryZip)
				{
					MemoryStream ms = new MemoryStream();
					archive = new ZipArchive(ms);
				}
				else
				{
					string sTempFile = Common.BrowseForFile("New zip file", "zip files (*.zip)|*.zip|All files (*.*)|*.*");
					// An empty path means the user cancelled; this returns before the views are
					// refreshed.
					if(sTempFile.Length == 0)
						return null;

					// CreateNew throws when the file already exists; the catch shows the error and
					// the archive stays null.
					archive = new ZipArchive( sTempFile, FileMode.CreateNew, FileAccess.ReadWrite );
				}
				
				archive.Progress += new ZipProgressEventHandler( this.OnZipProgress );
				archive.Filter += new ZipFilterEventHandler( this.OnZipFilter );
				archive.Fail += new ZipFailEventHandler( this.OnZipFail );
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "New Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			// Runs even when archive is null: the list is then cleared, and the comment box is
			// left as it was.
			UpdateCommentView( archive );
			UpdateArchiveListView( archive );
			UpdateStatusBar();
			return archive;
		}

		private ZipArchive OnOpenZipArchive()
		{
			// let user choose the zip archive
			string sTempFile = Common.BrowseForFile("Open zip file", "zip files (*.zip)|*.zip|All files (*.*)|*.*");
			if(sTempFile.Length == 0)
				return null;

			ZipArchive archive = null;
			try
			{
				// On failure the archive stays null, and the list below is cleared by
				// UpdateArchiveListView.
				archive = new ZipArchive( sTempFile, FileMode.Open, FileAccess.ReadWrite );
				archive.Progress += new ZipProgressEventHandler( this.OnZipProgress );
				archive.Filter += new ZipFilterEventHandler( this.OnZipFilter );
				archive.Fail += new ZipFailEventHandler( this.OnZipFail );
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Open Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}

			UpdateCommentView( archive );
			UpdateArchiveListView( archive );
			UpdateStatusBar();
			return archive;
		}

		private void OnAddZipArchive( ZipArchive archive )
		{
			if(archive == null) return;

			// get user preferences
			ZipAdd zipAdd = new ZipAdd();			
			// The dialog starts from the archive's current overwrite setting, and its choices are
			// copied onto the archive before Add runs.
			zipAdd.OverwriteExisting = archive.OverwriteExisting;
			zipAdd.Recursive = true;				// default to true
			DialogResult rc = zipAdd.ShowDialog();
			if(rc == DialogResult.Cancel)
				return;

			archive.DefaultCompressionLevel = (CompressionLevel)Enum.Parse(typeof(CompressionLevel), mnuLevel.Text);
			archive.OverwriteExisting = zipAdd.OverwriteExisting;
			archive.StoreFilePaths = zipAdd.StoreFilePath;
			archive.IncludeFilter = zipAdd.IncludeFilter;
			archive.ExcludeFilter = zipAdd.ExcludeFilter;

			string [] files = zipAdd.AddFiles;
			if(files.Length > 0)
			{
				try
				{
					// Only ZipException is caught; the list is refreshed after any attempt,
					// whether or not it succeeded.
					archive.Add( files, archive.DefaultCompressionLevel, zipAdd.Recursive );
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "Add Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				UpdateArchiveListView( archive );
			}
		}

		private void OnRemoveZipArchive(ZipArchive archive)
		{
			if(archive == null) return;

			// Each selected row's Tag holds the ZipEntry set in UpdateArchiveListView. A failure
			// is reported for each entry, and the loop goes on with the next.
			foreach(ListViewItem item in lvwZipFiles.SelectedItems)
			{
				ZipEntry entry = (ZipEntry)item.Tag;
				try
				{
					archive.Remove(entry.FileName, true);
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "Remove Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
			UpdateArchiveListView( archive );
		}

		private void OnExtractToZipArchive( ZipArchive archive )
		{
			if(archive == null) return;

			if(folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// These two settings stay on the archive after the extraction and apply to
					// later operations as well.
					archive.OverwriteExisting = true;
					archive.BuildTree = true;
					archive.ExtractTo( folderBrowserDialog.SelectedPath );
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "ExtractTo Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		private void OnTestZipArchive( ZipArchive archive )
		{
			if(archive == null) return;

			// b stays false when Test throws, so the corruption message follows the error box.
			bool b = false;
			try
			{
				b = archive.Test();
			}
			catch(ZipException ex)
			{
				MessageBox.Show(ex.Message, "ExtractTo Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			if(b)
			{
				MessageBox.Show("Test successfully completed.", "Test",
					MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			else
			{
				MessageBox.Show("Some error were found during test operation, the archive may be corrupted.", "Test",
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void OnCommentZipArchive( ZipArchive archive )
		{
			if(archive == null) return;

			ZipComment dlg = new ZipComment();
			dlg.Comment = archive.Comment;
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				archive.Comment = dlg.Comment;
				this.UpdateCommentView( archive );
			}
		}

		private void OnZipProgress(object sender, ZipProgressEventArgs args)
		{
			// Percent is truncated to int, and the ProgressBar default range is 0 to 100.
			_progressBar.Value = (int)args.Percent;
		}

		private void OnZipFilter(object sender, ZipFilterEventArgs args)
		{
			// Counts accumulate across the Filter events of one operation; Update repaints the
			// panel at once.
			_totalFilesFound += args.FilesFound;
			statusBarPanel1.Text = "Found " + _totalFilesFound + " file(s)";
			statusBar.Update();
		}

		private void OnZipFail(object sender, ZipFailEventArgs args)
		{
			// Stops the library from throwing, then maps the user's Abort, Retry or Ignore choice
			// onto the recovery action.
			args.ThrowException = false;
			DialogResult ret = 
				MessageBox.Show( args.Exception.Message, "Error: ",
				MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning );

			switch(ret)
			{
				case DialogResult.Ignore:
					args.RecoveryAction = ZipRecoveryAction.Ignore;
					break;
				case DialogResult.Abort:
					args.RecoveryAction = ZipRecoveryAction.Abort;
					break;
				case DialogResult.Retry:
					args.RecoveryAction = ZipRecoveryAction.Retry;
					break;
			}
		}

		private void UpdateArchiveListView(ZipArchive archive)
		{				
			// The list is cleared before the null check, so a null archive leaves an empty view.
			lvwZipFiles.Items.Clear();

			if(archive == null) return;

			lvwZipFiles.BeginUpdate();
			foreach(ZipEntry entry in archive.Entries)
			{
				ListViewItem item = new ListViewItem(entry.FileName);
				item.Tag = entry;
				if(entry.IsDirectory)
				{
					// Directories get three blanks in place of Size, Packed and Ratio, so the
					// later sub-items still line up with their headers.
					item.SubItems.AddRange( new string[]{"", "", ""} );
				}
				else
				{
					item.SubItems.Add(entry.UncompressedSize.ToString());
					item.SubItems.Add(entry.CompressedSize.ToString());
					
					float ratio = CompressRatio( entry.UncompressedSize, entry.CompressedSize );
					// G3 keeps three significant digits, for example 66.666 becomes "66.7%".
					item.SubItems.Add(string.Format("{0:G3}%", ratio));
				}
				item.SubItems.Add(entry.LastModifiedDateTime.ToString());
				item.SubItems.Add(entry.CRC32.ToString("X"));
				item.SubItems.Add(entry.Comment);
				lvwZipFiles.Items.Add(item);
			}
			lvwZipFiles.EndUpdate();
			statusBarPanel1.Text = "";
			statusBar.Update();
		}

		private void UpdateCommentView(ZipArchive archive)
		{
			if(archive == null) return;
			// The comment box is shown only for a non-empty comment.
			txtComment.Visible = archive.Comment.Length > 0;
			if(txtComment.Visible)
			{
				txtComment.Text = archive.Comment;
			}
		}

		#region Files context menu
		/// <summary>
		/// The dialog starts empty, and its text is applied to every selected entry; the list is
		/// then rebuilt to show the change.
		/// </summary>
		private void cmnuZipFilesComment_Click(object sender, EventArgs e)
		{
			if(_archive == null) return;

			ZipComment dlg = new ZipComment();
			DialogResult ret = dlg.ShowDialog();
			if(ret == DialogResult.OK && lvwZipFiles.SelectedItems.Count > 0)
			{
				try
				{
					foreach(ListViewItem item in lvwZipFiles.SelectedItems)
					{
						ZipEntry entry = (ZipEntry)item.Tag;
						entry.Comment = dlg.Comment;
					}
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "set comment error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				UpdateArchiveListView( _archive );
			}
		}

		private void cmnuZipFilesRemove_Click(object sender, EventArgs e)
		{
			if(_archive == null) return;
			
			if(lvwZipFiles.SelectedItems.Count > 0)
			{
				try
				{
					foreach(ListViewItem item in lvwZipFiles.SelectedItems)
					{
						ZipEntry entry = (ZipEntry)item.Tag;
						// Removes through the Entries collection by object, whereas
						// OnRemoveZipArchive removes by file name.
						_archive.Entries.Remove(entry);
					}
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "remove error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				UpdateArchiveListView( _archive );
			}
		}

		private void cmnuZipFilesTest_Click(object sender, EventArgs e)
		{
			if(_archive == null) return;
			
			if(lvwZipFiles.SelectedItems.Count > 0)
			{
				try
				{
					bool b = false;
					foreach(ListViewItem item in lvwZipFiles.SelectedItems)
					{
						ZipEntry entry = (ZipEntry)item.Tag;
						// Stops at the first entry that fails; the success box appears only when
						// every selected entry passed.
						b = _archive.Entries.Test(entry);
						if(!b)
							break;
					}
					if(b)
					{
						MessageBox.Show("Test successfully completed.", "Test",
							MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
				catch(ZipException ex)
				{
					MessageBox.Show(ex.Message, "ExtractTo Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}
		#endregion
		private void cmnuOpenMemory_Click(object sender, EventArgs e)
		{
			MenuItem item = sender as MenuItem;
			// Flips the check mark and the flag together, so the next New follows the menu state.
			_isMemoryZip = item.Checked = !item.Checked;
		}
		#endregion
	}
}
