/*
 * Borderless, half-transparent red window kept on top over its whole screen, closed by a click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class ScreenOverlayForm : Form
{
	public ScreenOverlayForm()
	{
		InitializeComponent();
	}
	private void InitializeComponent()
	{
		this.SuspendLayout();
		// 
		// ScreenOverlayForm
		// 
		this.BackColor = Color.Red;
		this.FormBorderStyle = FormBorderStyle.None;
		this.Name = "ScreenOverlayForm";
		this.Opacity = 0.5;
		this.ShowInTaskbar = false;
		this.TopMost = true;
		this.WindowState = FormWindowState.Maximized;
		this.Click += new EventHandler(this.ScreenOverlayForm_Click);
		this.ResumeLayout(false);
	}
	private void ScreenOverlayForm_Click(object sender, EventArgs e)
	{
		Close();
	}
}
