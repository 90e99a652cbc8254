/*
 * Modal dialog for editing a multi-line comment: set Comment before showing it and read it back
 * after OK. Escape triggers Cancel, and no accept button is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZTest
{
	public class ZipComment : Form
	{
		#region Variables Definition
		private System.Windows.Forms.TextBox txtComment;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		#endregion

		public ZipComment()
		{
			InitializeComponent();
		}

		public string Comment
		{
			get { return txtComment.Text; }
			set { txtComment.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.txtComment = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtComment
			// 
			this.txtComment.Location = new System.Drawing.Point(8, 8);
			this.txtComment.Multiline = true;
			this.txtComment.Name = "txtComment";
			this.txtComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtComment.Size = new System.Drawing.Size(304, 120);
			this.txtComment.TabIndex = 0;
			this.txtComment.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(144, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(81, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(232, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(81, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// ZipComment
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 168);
			this.Controls.Add(this.txtComment);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZipComment";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Comment";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
