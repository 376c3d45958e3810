/*
 * Runs the application end to end through MainForm's own controls: each test builds the form with
 * the Ui helpers, fires control events and timer ticks directly by reflection, and checks labels,
 * colours, opacity, icons and the saved data file. A modal dialog blocks the call that opens it,
 * so its answer is queued on a timer before that call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class JobTests : Ui
{
	[Fact]
	public void StartShowsAboutThenTheBlinkingMainWindow()
	{
		string about = null, title = null, time = null;
		var images = 0;
		var colors = new Color[2];
		// Main blocks in its message loop, so this timer on the same thread plays the user: it
		// accepts the About dialog first, then inspects the main window and closes it.
		var timer = new System.Windows.Forms.Timer { Interval = 100 };
		timer.Tick += (s, e) => {
			var open = Application.OpenForms.Cast<Form>().ToList();
			var dialog = open.OfType<AboutForm>().FirstOrDefault();
			var main = open.OfType<MainForm>().FirstOrDefault();
			if (dialog != null) {
				about = dialog.Text + "|" + dialog.Controls["lblProduct"].Text + "|" + dialog.Controls["lblLicense"].Text;
				((Button)dialog.AcceptButton).PerformClick();
			}
			else if (main != null) {
				// Stopping first keeps later ticks from repeating this branch while it runs or
				// after the window closes.
				timer.Stop();
				title = main.Text;
				images = main.Controls.OfType<PictureBox>().Count(p => p.Image != null);
				Tick(main);
				time = Get<Label>(main, "lblTime").Text;
				// Colours after two consecutive ticks are kept because the asserts only require
				// Gold and Red each to appear once, in either order.
				colors[0] = main.BackColor;
				Tick(main);
				colors[1] = main.BackColor;
				main.Close();
			}
		};
		timer.Start();
		// Main is a non-public static method found by name on the Program type; the null argument
		// list matches a parameterless Main.
		typeof(MainForm).Assembly.GetType("Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

		Assert.Equal("About Overtime|Overtime 1.0|This copy is not licensed.", about);
		Assert.Equal("Overtime 1.0", title);
		Assert.Equal(4, images);
		Assert.Equal("00:00", time);
		Assert.Contains(Color.Gold, colors);
		Assert.Contains(Color.Red, colors);
	}

	[Fact]
	public void ClickingWithANameMakesARunningSavedTask()
	{
		using (var form = Show()) {
			// Clicking lblTotal with no name typed must create no task and write no data file.
			Raise(Get<Label>(form, "lblTotal"), "OnClick");
			Assert.Empty(Get<ComboBox>(form, "txtCategory").Items);
			Assert.False(File.Exists(DataFile));

			NewTask(form, "Alpha", "30 €");
			var combo = Get<ComboBox>(form, "txtCategory");
			var task = (TrialState)combo.Items.Cast<object>().Single();
			Assert.Equal("Alpha", combo.Text);
			Assert.True(task.IsActive());
			var record = Saved().Element("History").Element("Timer");
			// A new task is saved at once with zero seconds, its name and rate written as Name and
			// Code.
			Assert.Equal(new[] { "Alpha", "30 €", "0" }, new[] { "Name", "Code", "Seconds" }.Select(a => (string)record.Attribute(a)));
		}
	}

	[Fact]
	public void ClickingStopsAndRunsTheTask()
	{
		using (var form = Show()) {
			NewTask(form, "Alpha", "");
			var task = (TrialState)Get<ComboBox>(form, "txtCategory").Items[0];
			Tick(form);
			// White after a tick means the task runs; after the form click stops it the next tick
			// shows Gold or Red, and clicking lblElapsed resumes it.
			Assert.Equal(Color.White, form.BackColor);

			Raise(form, "OnClick");
			Tick(form);
			Assert.False(task.IsActive());
			Assert.Contains(form.BackColor, new[] { Color.Gold, Color.Red });

			Raise(Get<Label>(form, "lblElapsed"), "OnClick");
			Tick(form);
			Assert.True(task.IsActive());
			Assert.Equal(Color.White, form.BackColor);
		}
	}

	[Fact]
	public void ChoosingAnotherTaskSwitchesToIt()
	{
		using (var form = Show()) {
			NewTask(form, "Alpha", "30");
			NewTask(form, "Beta", "");
			var combo = Get<ComboBox>(form, "txtCategory");
			var alpha = (TrialState)combo.Items[0];
			var beta = (TrialState)combo.Items[1];

			// Selecting an item starts that task and stops the other, loads its rate into txtName
			// and shows the icon at the item's index in the form's icons array.
			combo.SelectedIndex = 0;
			Assert.True(alpha.IsActive());
			Assert.False(beta.IsActive());
			Assert.Equal("30", Get<TextBox>(form, "txtName").Text);
			Assert.Same(((Icon[])Field(form, "icons"))[0], form.Icon);

			combo.SelectedIndex = 1;
			Assert.False(alpha.IsActive());
			Assert.True(beta.IsActive());
			Assert.Equal("", Get<TextBox>(form, "txtName").Text);
			Assert.Same(((Icon[])Field(form, "icons"))[1], form.Icon);
		}
	}

	[Fact]
	public void TheLabelsShowEarningsOrElapsedTime()
	{
		// Seeded before Show, so the form loads three stopped tasks of 1800, 3723 and 65 seconds,
		// only the first with a rate.
		SaveSettings("", Record("Paid", "30 €", 1800), Record("Long", "", 3723), Record("Short", "", 65));
		using (var form = Show()) {
			var combo = Get<ComboBox>(form, "txtCategory");
			// Select is lazy, so the selections and ticks run inside ToArray below, in the order
			// 0, 1, 2.
			var shown = new[] { 0, 1, 2 }.Select(i => {
				combo.SelectedIndex = i;
				Tick(form);
				return Get<Label>(form, "lblTime").Text + "|" + Get<Label>(form, "lblElapsed").Text;
			});
			// Paid: 1800 × 30 / 3600 = 15.00 € with elapsed 00:30:00; tasks without a rate show
			// time in the big label and nothing in lblElapsed, 3723 s as 01:02:03 and 65 s as
			// minutes and seconds, 01:05.
			Assert.Equal(new[] { "15.00 €|00:30:00", "01:02:03|", "01:05|" }, shown.ToArray());
			// The total sums every task: 1800 + 3723 + 65 = 5588 s, which is 01:33:08.
			Assert.Equal("01:33:08", Get<Label>(form, "lblTotal").Text);
		}
	}

	[Fact]
	public void TheWindowFadesWhileATaskRunsAndTheMouseIsOutside()
	{
		using (var form = Show()) {
			NewTask(form, "Alpha", "");
			// Leaving with a task running lets each tick lower Opacity; after 20 ticks it must sit
			// between 0.2 and 0.25, and one tick after re-entering it must be back above 0.99.
			Raise(Get<Label>(form, "lblTime"), "OnMouseLeave");
			for (var i = 0; i < 20; i++)
				Tick(form);
			Assert.InRange(form.Opacity, 0.2, 0.25);

			Raise(Get<Label>(form, "lblTime"), "OnMouseEnter");
			Tick(form);
			Assert.True(form.Opacity > 0.99);
		}
	}

	[Fact]
	public void TheFolderIconChoosesAFolderWithSounds()
	{
		// Only the sounds folder gets a .wav file; the empty folder must be rejected.
		var empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "overtime-empty"));
		var sounds = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "overtime-sounds"));
		File.WriteAllBytes(Path.Combine(sounds.FullName, "a.wav"), new byte[0]);
		string openedAt = null, error = null;
		using (var form = Show()) {
			// Three rounds: choose sounds, then the empty folder, which must raise an error box,
			// then sounds again, recording where the browser opens each time.
			foreach (var folder in new[] { sounds.FullName, empty.FullName, sounds.FullName }) {
				Answer(dialog => {
					// The modal form holds the FolderBrowserDialog in a private owner field, read
					// by reflection to get and set SelectedPath.
					var folders = (FolderBrowserDialog)Field(dialog, "owner");
					openedAt = folders.SelectedPath;
					folders.SelectedPath = folder;
					// The error box opens only after the browser returns, so its answer is queued
					// from inside this one.
					if (folder == empty.FullName)
						Answer(box => {
							error = box.Text;
							box.DialogResult = DialogResult.OK;
						});
					dialog.DialogResult = DialogResult.OK;
				});
				Raise(Get<PictureBox>(form, "btnSoundFolder"), "OnClick");
			}
			Assert.Equal("Error", error);
			// The last round still opens at sounds, so the rejected empty folder was never kept.
			Assert.Equal(sounds.FullName, openedAt);
			form.Close();
		}
		// Closing the form writes the chosen folder to the SoundFolder attribute.
		Assert.Equal(sounds.FullName, (string)Saved().Attribute("SoundFolder"));
	}

	[Fact]
	public void TheAlarmLoopsTheFirstSoundWhileNoTaskRuns()
	{
		var sounds = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "overtime-alarm"));
		foreach (var name in new[] { "a.wav", "b.wav" })
			File.WriteAllBytes(Path.Combine(sounds.FullName, name), new byte[0]);
		// The settings name a folder with two .wav files; the player must hold the first one both
		// on an idle tick and after a task is made and stopped.
		SaveSettings(sounds.FullName);
		using (var form = Show()) {
			var player = (System.Media.SoundPlayer)Field(form, "player");
			// The expected file comes from the same GetFiles call rather than a fixed name, so it
			// follows the order the player sees.
			var first = Directory.GetFiles(sounds.FullName, "*.wav")[0];
			Tick(form);
			Assert.Equal(first, player.SoundLocation);

			NewTask(form, "Alpha", "");
			Raise(form, "OnClick");
			Assert.Equal(first, player.SoundLocation);
		}
	}

	[Fact]
	public void TheEraseIconRemovesTheNamedTaskOnlyWhenConfirmed()
	{
		using (var form = Show()) {
			NewTask(form, "Alpha", "");
			NewTask(form, "Beta", "");
			var combo = Get<ComboBox>(form, "txtCategory");
			combo.SelectedIndex = 0;

			// A No answer must leave both tasks; the Yes below removes the selected Alpha, leaving
			// only Beta.
			Answer(box => box.DialogResult = DialogResult.No);
			Raise(Get<PictureBox>(form, "imgErase"), "OnClick");
			Assert.Equal(2, combo.Items.Count);

			Answer(box => box.DialogResult = DialogResult.Yes);
			Raise(Get<PictureBox>(form, "imgErase"), "OnClick");
			Assert.Equal("Beta", combo.Items.Cast<TrialState>().Single().GetName());
		}
	}

	[Fact]
	public void TheGitHubIconHandsTheReleasesPageToTheOpener()
	{
		var bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "overtime-opener"));
		var opened = Path.Combine(bin.FullName, "opened");
		File.Delete(opened);
		// A script named xdg-open is put first on PATH and writes its arguments to a file, so the
		// link click can be seen without a browser; chmod and the script need a Unix-like host.
		File.WriteAllText(Path.Combine(bin.FullName, "xdg-open"), "#!/bin/sh\necho \"$@\" > " + opened + "\n");
		System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin.FullName, "xdg-open")).WaitForExit();
		Environment.SetEnvironmentVariable("PATH", bin.FullName + ":" + Environment.GetEnvironmentVariable("PATH"));
		using (var form = Show()) {
			Raise(Get<PictureBox>(form, "imgGitHub"), "OnClick");
		}
		// The script's output can appear after the click returns, so the test polls up to 50 × 100
		// ms = 5 s for it.
		for (var i = 0; i < 50 && !File.Exists(opened); i++)
			Thread.Sleep(100);
		Assert.Equal("https://downloads.example/overtime/releases", File.ReadAllText(opened).Trim());
	}

	[Fact]
	public void TheBellShowsAboutAndStaysOffWhileUnlicensed()
	{
		Form shown = null;
		using (var form = Show()) {
			// Clicking the bell while unlicensed must open AboutForm modally and leave the saved
			// Volume false.
			Answer(dialog => {
				shown = dialog;
				dialog.Close();
			});
			Raise(Get<PictureBox>(form, "imgBlink"), "OnClick");
			form.Close();
		}
		Assert.IsType<AboutForm>(shown);
		Assert.Equal("false", (string)Saved().Attribute("Volume"));
	}

	[Fact]
	public void ClosingSavesEverythingAndTheNextStartRestoresIt()
	{
		using (var form = Show()) {
			NewTask(form, "Alpha", "30 €");
			NewTask(form, "Beta", "");
			Get<ComboBox>(form, "txtCategory").SelectedIndex = 0;
			form.Location = new Point(40, 50);
			// Sleeping over a second with Alpha running makes its saved Seconds, truncated to
			// whole seconds, at least 1.
			Thread.Sleep(1100);
			form.Close();
		}
		var seconds = (int)Saved().Element("History").Elements().First().Attribute("Seconds");
		Assert.True(seconds >= 1);
		// With no folder chosen, the saved SoundFolder is the executable's directory.
		Assert.Equal(Path.GetDirectoryName(Application.ExecutablePath), (string)Saved().Attribute("SoundFolder"));

		using (var form = Show()) {
			var tasks = Get<ComboBox>(form, "txtCategory").Items.Cast<TrialState>().ToList();
			Assert.Equal(new[] { "Alpha", "Beta" }, tasks.Select(t => t.GetName()));
			Assert.Equal(new[] { "30 €", "" }, tasks.Select(t => t.GetRate()));
			// Reloaded tasks keep their order, rates and seconds but all start stopped, and the
			// saved window location is restored.
			Assert.Equal(new[] { seconds, 0 }, tasks.Select(t => t.GetElapsedSeconds()));
			Assert.True(tasks.All(t => !t.IsActive()));
			Assert.Equal(new Point(40, 50), form.Location);
		}
	}
}
