using System;
using System.Windows.Forms;

static class Program
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
			// Unlicensed users see the about dialog modally before the main form opens.
			if (!LicenseManager.IsLicensed())
			{
				var frm = new AboutForm();
				frm.ShowDialog();
			}
		Application.Run(new MainForm());
	}
}
