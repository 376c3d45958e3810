using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives MainForm through its own controls and events, and keeps overtime.dat out of the way.
public abstract class Ui : IDisposable
{
	protected static readonly string DataFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "overtime.dat");

	protected Ui()
	{
		// Each test starts without saved data, and File.Delete does nothing when the file is
		// absent.
		File.Delete(DataFile);
	}

	public void Dispose()
	{
		File.Delete(DataFile);
	}

	protected static MainForm Show()
	{
		var form = new MainForm();
		form.Show();
		return form;
	}

	protected static T Get<T>(Form form, string name) where T : Control
	{
		return (T)form.Controls[name];
	}

	protected static object Field(object target, string name)
	{
		// Throws NullReferenceException when no such private instance field exists.
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	// Raises a control's own event, such as "OnClick" or "OnMouseLeave".
	protected static void Raise(object control, string onEvent)
	{
		// The EventArgs parameter type selects the overload that takes only EventArgs.
		control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null).Invoke(control, new object[] { EventArgs.Empty });
	}

	protected static void Tick(MainForm form)
	{
		Raise(Field(form, "tmrTick"), "OnTick");
	}

	// Types a task name and a rate and clicks the big label, as a user makes a task.
	protected static void NewTask(MainForm form, string name, string rate)
	{
		Get<ComboBox>(form, "txtCategory").Text = name;
		Get<TextBox>(form, "txtName").Text = rate;
		Raise(Get<Label>(form, "lblTime"), "OnClick");
	}

	// Answers the next modal dialog, while the code under test waits in it.
	protected static void Answer(Action<Form> answer)
	{
		// Call this before the step that opens the dialog, because the timer then ticks inside the
		// dialog's own message loop.
		var timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) => {
			// The last modal form is the topmost one.
			var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
			if (dialog != null) {
				// Stop first so that answering, or a dialog opened by the answer, is not answered
				// again.
				timer.Stop();
				answer(dialog);
			}
		};
		timer.Start();
	}

	protected static XElement Record(string name, string rate, int seconds)
	{
		return new XElement("Timer", new XAttribute("Name", name), new XAttribute("Code", rate), new XAttribute("Seconds", seconds));
	}

	protected static void SaveSettings(string soundFolder, params XElement[] records)
	{
		new XElement("Settings", new XAttribute("Volume", false), new XAttribute("SoundFolder", soundFolder), new XAttribute("SoundIndex", 0), new XAttribute("Location", "10,20"), new XElement("History", records)).Save(DataFile);
	}

	protected static XElement Saved()
	{
		return XElement.Load(DataFile);
	}
}
