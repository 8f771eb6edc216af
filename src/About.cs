/*
 * A fixed dialog that shows the product name and the version of the assembly that defines About,
 * and closes with DialogResult.OK from its OK button or the Enter key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RackUtils
{
	/// <summary>
	/// Help > About: the product's name and version.
	/// </summary>
	public class About : Form
	{
		private Label _productLabel;
		private Label _versionLabel;
		private Button _okButton;

		private System.ComponentModel.Container components = null;

		public About()
		{
			InitializeComponent();
			// This has to follow InitializeComponent, which is what creates the label; the
			// designer leaves the label's text empty.
			this._versionLabel.Text = "Version " + typeof(About).Assembly.GetName().Version;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._productLabel = new Label();
			this._versionLabel = new Label();
			this._okButton = new Button();
			this.SuspendLayout();
			// 
			// _productLabel
			// 
			this._productLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
			this._productLabel.Location = new System.Drawing.Point(12, 12);
			this._productLabel.Name = "_productLabel";
			this._productLabel.Size = new Size(216, 24);
			this._productLabel.TabIndex = 0;
			this._productLabel.Text = "Rack Utils";
			// 
			// _versionLabel
			// 
			this._versionLabel.Location = new System.Drawing.Point(12, 40);
			this._versionLabel.Name = "_versionLabel";
			this._versionLabel.Size = new Size(216, 16);
			this._versionLabel.TabIndex = 1;
			// 
			// _okButton
			// 
			this._okButton.DialogResult = DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(153, 66);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new Size(75, 23);
			this._okButton.TabIndex = 2;
			this._okButton.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(240, 101);
			this.Controls.Add(this._productLabel);
			this.Controls.Add(this._versionLabel);
			this.Controls.Add(this._okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About Rack Utils";
			this.ResumeLayout(false);
		}

		#endregion // Windows Forms Designer generated code
	}
}
