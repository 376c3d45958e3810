/*
 * Fixed-size About dialog showing the product name, version and licence text, closed by OK.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

public sealed class AboutForm : Form
{
	private Label lblProduct;
	private Label lblLicense;
	private Button btnOK;

	public AboutForm()
	{
		InitializeComponent();
		this.lblProduct.Text = ResourceStrings.LookupString(34877811) + ResourceStrings.LookupString(34877794) + Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
	}
	private void InitializeComponent()
	{
		this.lblProduct = new Label();
		this.lblLicense = new Label();
		this.btnOK = new Button();
		this.SuspendLayout();
		// 
		// lblProduct
		// 
		this.lblProduct.Font = new Font(ResourceStrings.LookupString(34878272), 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
		this.lblProduct.Location = new Point(12, 12);
		this.lblProduct.Name = "lblProduct";
		this.lblProduct.Size = new Size(260, 24);
		this.lblProduct.TabIndex = 0;
		// 
		// lblLicense
		// 
		this.lblLicense.Location = new Point(12, 44);
		this.lblLicense.Name = "lblLicense";
		this.lblLicense.Size = new Size(260, 16);
		this.lblLicense.TabIndex = 1;
		this.lblLicense.Text = "This copy is not licensed.";
		// 
		// btnOK
		// 
		this.btnOK.DialogResult = DialogResult.OK;
		this.btnOK.Location = new Point(197, 70);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new Size(75, 23);
		this.btnOK.TabIndex = 2;
		this.btnOK.Text = "OK";
		// 
		// AboutForm
		// 
		this.AcceptButton = this.btnOK;
		this.ClientSize = new Size(284, 105);
		this.Controls.Add(this.lblProduct);
		this.Controls.Add(this.lblLicense);
		this.Controls.Add(this.btnOK);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "AboutForm";
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = "About Overtime";
		this.ResumeLayout(false);
	}
}
