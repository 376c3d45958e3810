/*
 * Runs a small topmost window that keeps a list of named timers, one of which is current. The
 * combo box text selects a timer, and clicking the form creates a timer for an unknown name and
 * toggles the current one on or off. A one-second tick redraws the labels and fades the window
 * while a timer runs and the mouse is outside. While none runs, the tick blinks the background and
 * loops a wav file. Timers and settings are read from an XML file beside the executable on load,
 * and written back when a timer is created and on close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Media;
using System.Windows.Forms;
using System.Xml.Linq;

public sealed partial class MainForm : Form
{
	private System.ComponentModel.IContainer components;
	private ComboBox txtCategory;
	private TextBox txtName;
	private Label lblUnit;
	private Label lblTime;
	private Timer tmrTick;
	private Label lblTotal;
	private Label lblElapsed;
	private PictureBox btnSoundFolder;
	private PictureBox imgErase;
	private PictureBox imgGitHub;
	private PictureBox imgBlink;

	/// <summary>
	/// Timers in creation order; a timer's index picks its icon, and this order is saved, loaded
	/// and shown in the combo box.
	/// </summary>
	private readonly List<TrialState> timers = new List<TrialState>();
	private TrialState currentTimer = null;
	/// <summary>
	/// Cycled by timer index: the timer at index 7 gets icons[7 % 6], the second icon.
	/// </summary>
	private Icon[] icons = new Icon[] { Resources.GetIconPrimary(), Resources.GetIconSecondary(), Resources.GetIconThird(), Resources.GetIconFourth(), Resources.GetIconFifth(), Resources.GetIconSixth() };
	private bool mouseInside;
	private DateTime mouseLeaveTime = DateTime.Now;
	private readonly SoundPlayer player = new SoundPlayer();
	/// <summary>
	/// Set once the looping sound starts so later ticks don't restart it; cleared when a timer runs
	/// again.
	/// </summary>
	private bool isSoundPlaying = false;
	/// <summary>
	/// Armed while a timer runs and consumed on the first stopped tick that opens the overlay, so
	/// it opens at most once per stop.
	/// </summary>
	private bool showOverlay;
	private bool blink = true;
	private DateTime lastAutoload = DateTime.Now;
	private bool playEnabled;
	private string lastSoundFolder;
	private int currentSoundIndex;

	public MainForm()
	{
		InitializeComponent();
		this.Text += ResourceStrings.LookupString(34877794) + Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
		this.txtCategory = new ComboBox();
		this.txtName = new TextBox();
		this.lblUnit = new Label();
		this.lblTime = new Label();
		this.tmrTick = new Timer(this.components);
		this.lblTotal = new Label();
		this.lblElapsed = new Label();
		this.btnSoundFolder = new PictureBox();
		this.imgErase = new PictureBox();
		this.imgGitHub = new PictureBox();
		this.imgBlink = new PictureBox();
		((System.ComponentModel.ISupportInitialize)(this.btnSoundFolder)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.imgErase)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.imgGitHub)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.imgBlink)).BeginInit();
		this.SuspendLayout();
		// 
		// txtCategory
		// 
		this.txtCategory.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.txtCategory.DisplayMember = ResourceStrings.LookupString(34878407);
		this.txtCategory.FormattingEnabled = true;
		this.txtCategory.Location = new Point(4, 50);
		this.txtCategory.Name = ResourceStrings.LookupString(34878443);
		this.txtCategory.Size = new Size(187, 21);
		this.txtCategory.TabIndex = 0;
		this.txtCategory.ValueMember = ResourceStrings.LookupString(34877969);
		this.txtCategory.SelectedIndexChanged += new EventHandler(this.txtCategory_SelectedIndexChanged);
		this.txtCategory.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		this.txtCategory.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.txtCategory.TextChanged += new EventHandler(this.txtCategory_TextChanged);
		// 
		// txtName
		// 
		this.txtName.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.txtName.Location = new Point(224, 50);
		this.txtName.Name = ResourceStrings.LookupString(34877955);
		this.txtName.Size = new Size(39, 20);
		this.txtName.TabIndex = 1;
		this.txtName.TextChanged += new EventHandler(this.txtName_TextChanged);
		this.txtName.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.txtName.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		// 
		// lblUnit
		// 
		this.lblUnit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.lblUnit.Location = new Point(260, 53);
		this.lblUnit.Name = ResourceStrings.LookupString(34878005);
		this.lblUnit.Size = new Size(21, 17);
		this.lblUnit.TabIndex = 2;
		this.lblUnit.Text = ResourceStrings.LookupString(34878042);
		this.lblUnit.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.lblUnit.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		// 
		// lblTime
		// 
		this.lblTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.lblTime.Font = new Font(ResourceStrings.LookupString(34878272), 26.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
		this.lblTime.Location = new Point(66, 4);
		this.lblTime.Name = ResourceStrings.LookupString(34878037);
		this.lblTime.Size = new Size(230, 39);
		this.lblTime.TabIndex = 3;
		this.lblTime.TextAlign = ContentAlignment.TopCenter;
		this.lblTime.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.lblTime.Click += new EventHandler(this.frmMain_Click);
		this.lblTime.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		// 
		// tmrTick
		// 
		this.tmrTick.Enabled = true;
		this.tmrTick.Interval = 1000;
		this.tmrTick.Tick += new EventHandler(this.tmrTick_Tick);
		// 
		// lblTotal
		// 
		this.lblTotal.Font = new Font(ResourceStrings.LookupString(34878272), 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
		this.lblTotal.Location = new Point(4, 10);
		this.lblTotal.Name = ResourceStrings.LookupString(34878020);
		this.lblTotal.Size = new Size(64, 12);
		this.lblTotal.TabIndex = 5;
		this.lblTotal.Text = ResourceStrings.LookupString(34878059);
		this.lblTotal.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.lblTotal.Click += new EventHandler(this.frmMain_Click);
		this.lblTotal.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		// 
		// lblElapsed
		// 
		this.lblElapsed.Location = new Point(4, 25);
		this.lblElapsed.Name = ResourceStrings.LookupString(34878104);
		this.lblElapsed.Size = new Size(56, 16);
		this.lblElapsed.TabIndex = 6;
		this.lblElapsed.Text = ResourceStrings.LookupString(34878059);
		this.lblElapsed.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.lblElapsed.Click += new EventHandler(this.frmMain_Click);
		this.lblElapsed.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		// 
		// btnSoundFolder
		// 
		this.btnSoundFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btnSoundFolder.Image = (Image)resources.GetObject(ResourceStrings.LookupString(34878081));
		this.btnSoundFolder.Location = new Point(304, 50);
		this.btnSoundFolder.Name = ResourceStrings.LookupString(34878125);
		this.btnSoundFolder.Size = new Size(20, 20);
		this.btnSoundFolder.TabIndex = 7;
		this.btnSoundFolder.TabStop = false;
		this.btnSoundFolder.Click += new EventHandler(this.btnSoundFolder_Click);
		// 
		// imgErase
		// 
		this.imgErase.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.imgErase.Image = (Image)resources.GetObject(ResourceStrings.LookupString(34878163));
		this.imgErase.Location = new Point(197, 50);
		this.imgErase.Name = ResourceStrings.LookupString(34878206);
		this.imgErase.Size = new Size(20, 20);
		this.imgErase.TabIndex = 8;
		this.imgErase.TabStop = false;
		this.imgErase.Click += new EventHandler(this.imgErase_Click);
		// 
		// imgGitHub
		// 
		this.imgGitHub.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.imgGitHub.Image = (Image)resources.GetObject(ResourceStrings.LookupString(34878183));
		this.imgGitHub.Location = new Point(302, 14);
		this.imgGitHub.Name = ResourceStrings.LookupString(34877703);
		this.imgGitHub.Size = new Size(20, 20);
		this.imgGitHub.TabIndex = 9;
		this.imgGitHub.TabStop = false;
		this.imgGitHub.Click += new EventHandler(this.imgGitHub_Click);
		// 
		// imgBlink
		// 
		this.imgBlink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.imgBlink.Image = Resources.GetVolumeOffBitmap();
		this.imgBlink.Location = new Point(284, 50);
		this.imgBlink.Name = ResourceStrings.LookupString(34877729);
		this.imgBlink.Size = new Size(20, 20);
		this.imgBlink.TabIndex = 10;
		this.imgBlink.TabStop = false;
		this.imgBlink.Click += new EventHandler(this.imgBlink_Click);
		// 
		// MainForm
		// 
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = Color.White;
		this.ClientSize = new Size(327, 72);
		this.Controls.Add(this.imgBlink);
		this.Controls.Add(this.imgGitHub);
		this.Controls.Add(this.imgErase);
		this.Controls.Add(this.btnSoundFolder);
		this.Controls.Add(this.lblElapsed);
		this.Controls.Add(this.lblTotal);
		this.Controls.Add(this.lblTime);
		this.Controls.Add(this.txtName);
		this.Controls.Add(this.txtCategory);
		this.Controls.Add(this.lblUnit);
		this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
		this.Icon = (Icon)resources.GetObject(ResourceStrings.LookupString(34877780));
		this.MaximumSize = new Size(1000, 96);
		this.MinimumSize = new Size(273, 96);
		this.Name = ResourceStrings.LookupString(34877767);
		this.Opacity = 0.25;
		this.Text = ResourceStrings.LookupString(34877811);
		this.TopMost = true;
		this.Load += new EventHandler(this.frmMain_Load);
		this.MouseEnter += new EventHandler(this.frmMain_MouseEnter);
		this.Click += new EventHandler(this.frmMain_Click);
		this.MouseLeave += new EventHandler(this.frmMain_MouseLeave);
		this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
		this.MouseMove += new MouseEventHandler(this.frmMain_MouseMove);
		((System.ComponentModel.ISupportInitialize)(this.btnSoundFolder)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.imgErase)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.imgGitHub)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.imgBlink)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#region MetaData
	private string getSettingsFilePath()
	{
		return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "overtime.dat");
	}
	private string getListOfTimersFilePath()
	{
		return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ListOfTimers.dat");
	}
	private string getHistoryFilePath()
	{
		return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "history.dat");
	}
	private string currentAssemblyPath()
	{
		return Application.ExecutablePath;
	}
	#endregion
	#region Data 
	private bool play
	{
		get { return playEnabled; }
		set { playEnabled = value; }
	}
	private string soundFolder
	{
		get { return lastSoundFolder; }
		set { lastSoundFolder = value; }
	}
	private int soundIndex
	{
		get { return currentSoundIndex; }
		set { currentSoundIndex = value; }
	}
	#endregion
	#region UI
	private TrialState findTimer(string name)
	{
		foreach (var t in timers) {
			if (t.GetName().Trim() == name.Trim())
				return t;
		}
		return null;
	}

	/// <summary>
	/// Writes a Settings root with the options as attributes and a History child holding one record
	/// per timer; loadSettingsAndHistory reads the same names, so both must change together.
	/// </summary>
	private void saveSettingsAndHistory()
	{
		var listOfTimersData = new XElement("History");
		foreach (var t in timers) {
			listOfTimersData.Add(t.ToRecord());
		}

		var data = new XElement("Settings", new XObject[] {
					new XAttribute("Volume", play),
					new XAttribute("SoundFolder", soundFolder ?? string.Empty),
					new XAttribute("SoundIndex", soundIndex),
					new XAttribute("Date", DateTime.Now.ToShortDateString()),
					new XAttribute("Location", Location.X.ToString() + "," + Location.Y.ToString()),
					listOfTimersData
				});
		data.Save(getSettingsFilePath());
	}

	private void loadSettingsAndHistory()
	{
		// With no file yet, the defaults set in frmMain_Load stay.
		if (!File.Exists(getSettingsFilePath()))
			return;
		var data = XElement.Load(getSettingsFilePath());
		play = (bool)data.Attribute("Volume");
		var folder = (string)data.Attribute("SoundFolder");
		// A null folder is saved as empty; skipping it keeps the executable's folder set in
		// frmMain_Load.
		if (folder.Length > 0)
			soundFolder = folder;
		soundIndex = (int)data.Attribute("SoundIndex");
		// Location is stored as "x,y", for example "120,340".
		var location = ((string)data.Attribute("Location")).Split(',');
		Location = new Point(int.Parse(location[0]), int.Parse(location[1]));
		lock (timers) {
			foreach (var record in data.Element("History").Elements()) {
				// Loaded timers are appended after any already in the list.
				timers.Add(TrialState.FromRecord(record));
			}
		}
		loadCategories();
		SetBlinkerIcon();
	}

	private void cleanupOnClose()
	{
		player.Stop();
		player.Dispose();
	}

	private void pauseCurrentTimer()
	{
		if (currentTimer != null) {
			currentTimer.SetActive(false);
		}
	}

	private void txtCategory_TextChanged(object sender, EventArgs e)
	{
		selectTimer();
	}

	private void txtCategory_SelectedIndexChanged(object sender, EventArgs e)
	{
		selectTimer();
		if (currentTimer != null)
			currentTimer.SetActive(true);
		mouseInside = false;
	}

	private void txtName_TextChanged(object sender, EventArgs e)
	{
		if (currentTimer != null)
			currentTimer.SetRate(txtName.Text);
	}

	/// <summary>
	/// Pauses the timer being left before switching. Text with no matching name leaves currentTimer
	/// null and the rate box unchanged.
	/// </summary>
	private void selectTimer()
	{
		pauseCurrentTimer();
		currentTimer = findTimer(txtCategory.Text);
		if (currentTimer != null) {
			txtName.Text = currentTimer.GetRate();
			Icon = icons[(timers.IndexOf(currentTimer)) % icons.Length];
		}
	}

	/// <summary>
	/// For a typed name with no timer, creates one using the rate box's text, saves at once,
	/// refreshes the list and selects it. It then toggles the current timer and repaints without
	/// waiting for the tick.
	/// </summary>
	private void frmMain_Click(object sender, EventArgs e)
	{
		if (currentTimer == null && txtCategory.Text.Trim().Length > 0) {

			var t = new TrialState();
			t.SetRate(txtName.Text);
			t.SetName(txtCategory.Text);

			lock (timers) {
				timers.Add(t);
				saveSettingsAndHistory();
			}

			loadCategories();
			selectTimer();
		}
		if (currentTimer != null)
			currentTimer.SetActive(!currentTimer.IsActive());
		animateBlinkingBackground();
	}
	private void loadCategories()
	{
		txtCategory.Items.Clear();
		lock (timers) {
			foreach (var t in timers) {
				txtCategory.Items.Add(t);
			}
		}
	}
	private bool isTimerRunning()
	{
		if (currentTimer == null) {
			return false;
		}
		return currentTimer.IsActive();
	}
	private void animateBlinkingBackground()
	{
		// Running shows white; stopped alternates gold and red, because blink flips on every call.
		this.BackColor = ((isTimerRunning()) ? Color.White : (blink ? Color.Gold : Color.Red));
		blink = !blink;
		// When stopped, the first call starts the sound; if setting the location or playing
		// throws, the error is dropped and isSoundPlaying stays false, so the next tick tries
		// again.
		if (!isTimerRunning()) {
			if (!isSoundPlaying) {
				if (LicenseManager.IsLicensed() && showOverlay && play) {
					new ScreenOverlayForm().Show();
					showOverlay = false;
				}
				try {
					player.SoundLocation = FindNextSound(soundFolder);
					player.PlayLooping();
					isSoundPlaying = true;
				}
				catch {
				}
			}
		}
		else {
			player.Stop();
			isSoundPlaying = false;
			showOverlay = true;
		}
	}
	private void tmrTick_Tick(object sender, EventArgs e)
	{
		lock (timers) {
			string text;
			if (currentTimer != null) {
				// With a nonzero amount the big label shows earnings and the small one shows
				// elapsed time; otherwise the big label shows elapsed time alone.
				if (currentTimer.GetAmount() != 0m) {
					text = currentTimer.GetEarnings().ToString(ResourceStrings.LookupString(34877443)) + ResourceStrings.LookupString(34877794) + currentTimer.GetRateUnit();
					lblElapsed.Text = TimeSpan.FromSeconds(currentTimer.GetElapsedSeconds()).ToString();
				}
				else {
					var span = TimeSpan.FromSeconds(currentTimer.GetElapsedSeconds());
					var hours = (int)span.TotalHours;
					// Drops the hour part under one hour: 754 seconds is "00:12:34", shown as
					// "12:34", while 3725 seconds stays "01:02:05".
					text = span.ToString().Substring(hours > 0 ? 0 : 3);
					lblElapsed.Text = string.Empty;
				}
				// Sums every timer's seconds, not only the current one's.
				var total = 0;
				foreach (var t in timers) {
					total += t.GetElapsedSeconds();
				}
				lblTotal.Text = TimeSpan.FromSeconds(total).ToString();
			}
			else {
				text = ResourceStrings.LookupString(34877501);
			}
			lblTime.Text = text;
		}
		// While a timer runs and the mouse is outside, each tick lowers opacity by 0.05 until it
		// is no longer above 0.25. From 0.999 that takes 15 ticks and ends near 0.249.
		if (!mouseInside && isTimerRunning()) {
			if (Opacity > 0.25)
				Opacity -= 0.05;
		}
		else {
			Opacity = 0.999;
		}
		animateBlinkingBackground();
	}
	private void frmMain_Load(object sender, EventArgs e)
	{
		// The executable's folder is the default sound folder until saved settings replace it.
		soundFolder = Path.GetDirectoryName(currentAssemblyPath());
		loadSettingsAndHistory();
		pauseCurrentTimer();
	}
	private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Stops the running timer before saving, so the records are taken after it stops.
		if (isTimerRunning()) {
			currentTimer.SetActive(false);
		}
		saveSettingsAndHistory();
		cleanupOnClose();
	}
	private string rightPad(string str, int size)
	{
		var result = str;
		// Appends the padding string until the length reaches size; a string that is already long
		// enough is returned unchanged.
		while (result.Length < size) {
			result = result + ResourceStrings.LookupString(34877794);
		}
		return result;
	}
	private void SetBlinkerIcon()
	{
		imgBlink.Image = play ? Resources.GetVolumeOnBitmap() : Resources.GetVolumeOffBitmap();
	}
	#endregion
	#region UI Callbacks
	private void frmMain_MouseMove(object sender, MouseEventArgs e)
	{
		// mouseInside drives the fading in tmrTick_Tick.
		mouseInside = true;
	}
	private void frmMain_MouseEnter(object sender, EventArgs e)
	{
		Opacity = 0.999;
		mouseInside = true;
	}
	private void frmMain_MouseLeave(object sender, EventArgs e)
	{
		mouseInside = false;
		mouseLeaveTime = DateTime.Now;
	}
	private void imgErase_Click(object sender, EventArgs e)
	{
		if (System.Windows.Forms.MessageBox.Show("Is there anything else you could have done than go and erase something that must have taken you hours to get done? I don't understand your thinking :-( Are you really going to erase this?", "You Know It.... ", MessageBoxButtons.YesNo) == DialogResult.Yes) {
			// Removes the timer only after confirmation and only in memory; the file is rewritten
			// when a timer is created or on close.
			var t = findTimer(txtCategory.Text.Trim());
			if (t != null) {
				pauseCurrentTimer();
				lock (timers) {
					timers.Remove(t);
					loadCategories();
				}
			}
		}
	}
	private void btnSoundFolder_Click(object sender, EventArgs e)
	{
		var dlg = new FolderBrowserDialog();
		dlg.SelectedPath = soundFolder;
		dlg.ShowNewFolderButton = false;
		if (dlg.ShowDialog() == DialogResult.OK) {
			// FindNextSound also advances soundIndex, so choosing a folder moves the rotation one
			// file forward.
			if (FindNextSound(dlg.SelectedPath) != null) {
				soundFolder = dlg.SelectedPath;
			}
			else {
				System.Windows.Forms.MessageBox.Show("Cannot find sound files in the specified folder", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
	/// <summary>
	/// Advances soundIndex and wraps it: with 3 files, index 2 becomes 3 and wraps to 0. Unlicensed
	/// runs get the first file. Any error, such as a missing folder, and a folder without wav files
	/// both return null.
	/// </summary>
	private string FindNextSound(string folderPath)
	{
		try {
			var sounds = Directory.GetFiles(folderPath, "*.wav");

			if (sounds.Length > 0) {

				soundIndex = soundIndex + 1;
				if (soundIndex >= sounds.Length) {
					soundIndex = 0;
				}
				return sounds[LicenseManager.IsLicensed() ? soundIndex : 0];

			}
		}
		catch {
		}
		return null;
	}
	private void imgGitHub_Click(object sender, EventArgs e)
	{
		try {
			Process.Start("https://downloads.example/overtime/releases");
		}
		catch (System.ComponentModel.Win32Exception) {
			// When the shell cannot open the address, hands it to xdg-open instead.
			Process.Start("xdg-open", "https://downloads.example/overtime/releases");
		}
	}

	private void imgBlink_Click(object sender, EventArgs e)
	{
		// Unlicensed users see the About dialog and play is forced off, while licensed users
		// toggle it; the icon then shows the new state.
		if (!LicenseManager.IsLicensed())
			new AboutForm().ShowDialog();
		play = LicenseManager.IsLicensed() ? !play : false;
		SetBlinkerIcon();
	}

	#endregion
}
