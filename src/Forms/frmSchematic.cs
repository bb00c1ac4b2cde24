/*
 * Shows a diagram image, or a diagram split into up to three pages, in a fixed-size window. Each
 * entry of the file-name array is a base name: OnPaint appends ".gif", loads that image and
 * centres it above the page row. When more than one name is given, the constructor adds a Page
 * label and page buttons. A click on a page button sets currentImageIndex, marks that button with
 * the MemberLabel font and the others with Label, and repaints. ResetDiagram reuses an open window
 * for another diagram, and closing stores the window position.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Forms
{
	/// <summary>
	/// Form used to display diagrams.
	/// </summary>
	public class frmSchematic : System.Windows.Forms.Form
	{
		string[] fileNames;
		/// <summary>
		/// Index into fileNames of the page being shown; a new window starts on page 1.
		/// </summary>
		int currentImageIndex = 0;

		#region c'tors

		public frmSchematic(string caption, string[] graphicFileNames)
		{
			// InitializeComponent sets a client height of 293, and the next line replaces it with
			// 295.
			InitializeComponent();
			//
			// Set initial size of form
			//
			this.ClientSize = new System.Drawing.Size(240,295);
			this.Left = App.WinSettings.DiagramFormLeft;
			this.Top = App.WinSettings.DiagramFormTop;

		    //
			// Set the icon for the form
			//
			this.Icon = App.Images.GetAppIcon();
			this.ShowInTaskbar = false;

			this.Text = caption;
			this.fileNames = graphicFileNames;

			// Page controls exist only for multi-file diagrams. Otherwise these fields stay null,
			// which ResetDiagram checks before touching them.
			if((fileNames!=null) && (fileNames.Length>1))
			{
				this.btnPage1 = new System.Windows.Forms.Button();
				this.btnPage2 = new System.Windows.Forms.Button();
				this.btnPage3 = new System.Windows.Forms.Button();
				this.lblPage = new System.Windows.Forms.Label();
				// lblPage
				lblPage.Location = new System.Drawing.Point(4,270);
				lblPage.Size = new System.Drawing.Size(40,16);
				lblPage.Text = "Page:";
				// btnPage1
				btnPage1.Location = new System.Drawing.Point(40,268);
				btnPage1.Size = new System.Drawing.Size(20,20);
				btnPage1.Text = "1";
				// Page 1 starts with MemberLabel, matching the initial currentImageIndex of 0.
				btnPage1.Font = App.Fonts.MemberLabel;
				btnPage1.Click += new System.EventHandler(this.btnPage1_Click);
				btnPage1.BackColor = System.Drawing.SystemColors.Control;
				btnPage1.TabIndex = 0;
				// btnPage2
				btnPage2.Location = new System.Drawing.Point(64,268);
				btnPage2.Size = new System.Drawing.Size(20,20);
				btnPage2.Text = "2";
				btnPage2.Font = App.Fonts.Label;
				btnPage2.Click += new System.EventHandler(this.btnPage2_Click);
				btnPage2.BackColor = System.Drawing.SystemColors.Control;
				btnPage2.TabIndex = 1;
				// btnPage3
				btnPage3.Location = new System.Drawing.Point(88,268);
				btnPage3.Size = new System.Drawing.Size(20,20);
				btnPage3.Text = "3";
				btnPage3.Font = App.Fonts.Label;
				btnPage3.Click += new System.EventHandler(this.btnPage3_Click);
				btnPage3.BackColor = System.Drawing.SystemColors.Control;
				btnPage3.TabIndex = 2;
				// a diagram of two files has no page 3
				btnPage3.Visible = (fileNames.Length > 2);
				// add controls
				this.Controls.Add(this.btnPage3);
				this.Controls.Add(this.btnPage2);
				this.Controls.Add(this.btnPage1);
				this.Controls.Add(this.lblPage);
			}
			this.TopMost = App.WinSettings.TopMost;
		} // constructor

		#endregion // c'tors

		#region lifecycle

		protected override void Dispose( bool disposing ){base.Dispose( disposing );}

		protected override void OnPaint(PaintEventArgs e)
		{
			// With no file names nothing is drawn, and base.OnPaint is not called either.
			if((fileNames!=null) && (fileNames.Length>0))
			{
				Image img = App.Images.GetImage(fileNames[currentImageIndex] + ".gif");
				// The image is centred in a 240 by 270 area above the page row at y 268. For
				// example, a 200 by 150 image lands at (20, 60).
				e.Graphics.DrawImage(img, (240-img.Width)/2, (270-img.Height)/2);
				base.OnPaint (e);
			}
		}

		#endregion // lifecycle
		
		#region event handling

		private void InitializeComponent()
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new System.Drawing.Size(240,293);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.BackColor = Color.White;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Icon = App.Images.GetAppIcon();
			this.Closing += new CancelEventHandler(frm_Closing);
		}

		#endregion // event handling

		#region multi-page diagram support

		private Label lblPage;
		private Button btnPage1;
		private Button btnPage2;
		private Button btnPage3;

		private void btnPage1_Click(object sender, System.EventArgs e)
		{
			// Clicking the page already shown does nothing, and otherwise Invalidate makes OnPaint
			// load the new page's image.
			if(currentImageIndex != 0)
			{
				currentImageIndex = 0;
				this.btnPage1.Font = App.Fonts.MemberLabel;
				this.btnPage2.Font = App.Fonts.Label;
				this.btnPage3.Font = App.Fonts.Label;
				this.Invalidate();
			}
		}

		private void btnPage2_Click(object sender, System.EventArgs e)
		{
			if(currentImageIndex != 1)
			{
				currentImageIndex = 1;
				this.btnPage2.Font = App.Fonts.MemberLabel;
				this.btnPage1.Font = App.Fonts.Label;
				this.btnPage3.Font = App.Fonts.Label;
				this.Invalidate();
			}
		}

		private void btnPage3_Click(object sender, System.EventArgs e)
		{
			if(currentImageIndex != 2)
			{
				currentImageIndex = 2;
				this.btnPage3.Font = App.Fonts.MemberLabel;
				this.btnPage1.Font = App.Fonts.Label;
				this.btnPage2.Font = App.Fonts.Label;
				this.Invalidate();
			}		
		}

		public void ResetDiagram(string caption, string[] graphicFileNames)
		{
			this.Text = caption;
			this.fileNames = graphicFileNames;
			// The new diagram opens at page 1, with buttons only for the pages it has.
			if(btnPage1 != null)
			{
				// This returns the view to page 1 when a multi-page window is reused. Without page
				// buttons currentImageIndex can never leave 0, so no reset is needed there.
				btnPage1_Click(this, EventArgs.Empty);
				// For a single-file diagram, the label and buttons 1 and 2 are hidden together by
				// this chained assignment.
				lblPage.Visible = btnPage1.Visible = btnPage2.Visible = (fileNames.Length > 1);
				btnPage3.Visible = (fileNames.Length > 2);
			}
			this.Invalidate();
		}

		private void frm_Closing(object sender, CancelEventArgs e)
		{
			if (this.WindowState == FormWindowState.Normal) 
			{
				// These coordinates are read back by the constructor the next time a diagram
				// window opens.
				App.WinSettings.DiagramFormLeft = this.Left;
				App.WinSettings.DiagramFormTop = this.Top;
			}
		}
		

		#endregion // multi-page diagram support
	} // class frmSchematic

	//
	// dummy class
	//
	public class dummySchematic
	{
		public dummySchematic() { }
	}
} // namespace
