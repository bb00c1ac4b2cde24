using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valsara.Advantage.Forms
{
	/// <summary>
	/// Asks for a registration code; used at the start when the evaluation has ended and by the
	/// main window's Register... item.
	/// </summary>
	public class frmRegister : Form
	{
		private TextBox txtCode;

		public frmRegister()
		{
			Label lbl = new Label();
			lbl.Text = "Registration code:";
			lbl.Bounds = new Rectangle(8, 8, 224, 16);

			txtCode = new TextBox();
			txtCode.Bounds = new Rectangle(8, 26, 224, 20);

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Bounds = new Rectangle(76, 56, 75, 23);

			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Bounds = new Rectangle(157, 56, 75, 23);

			this.Controls.AddRange(new Control[] {lbl, txtCode, btnOK, btnCancel});
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ClientSize = new Size(240, 88);
			this.Text = "Register " + App.Title;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Icon = App.Images.GetAppIcon();
			this.ShowInTaskbar = false;
		}

		/// <summary>
		/// Shows the dialog and registers the code entered, saying whether it was accepted.
		/// </summary>
		/// <returns>True when a code was entered and accepted.</returns>
		public static bool Register()
		{
			frmRegister frm = new frmRegister();
			bool accepted = false;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				accepted = new Registration().RegisterCode(frm.txtCode.Text.Trim());
				MessageBox.Show(accepted ? "The registration code was accepted." : "The registration code was not accepted.", App.Title);
			}
			frm.Dispose();
			return accepted;
		}
	}
}
