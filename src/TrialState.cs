using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

public sealed class TrialState
{
	private string owner = string.Empty;
	private string code = string.Empty;
	private TimeSpan elapsed;
	private DateTime? runningSince;

	public static TrialState FromRecord(XElement record)
	{
		var t = new TrialState();
		t.SetOwner((string)record.Attribute("Name"));
		t.SetCode((string)record.Attribute("Code"));
		t.elapsed = TimeSpan.FromSeconds((int)record.Attribute("Seconds"));
		return t;
	}

	public XElement ToRecord()
	{
		return new XElement("Timer", new XObject[] {
			new XAttribute("Name", owner),
			new XAttribute("Code", code),
			new XAttribute("Seconds", GetElapsedSeconds())
		});
	}

	public void SetOwner(string name)
	{
		owner = name;
	}
	public string GetOwner()
	{
		return owner;
	}
	public override string ToString()
	{
		return owner;
	}
	public void SetCode(string rate)
	{
		code = rate;
	}
	public string GetCode()
	{
		return code;
	}

	private Match amountMatch()
	{
		return Regex.Match(code, @"^\s*\d+(" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + @"\d+)?");
	}
	public decimal GetAmount()
	{
		var amount = amountMatch();
		return amount.Success ? decimal.Parse(amount.Value, NumberStyles.Number, CultureInfo.CurrentCulture) : 0m;
	}
	public string ReadCodeText()
	{
		return code.Substring(amountMatch().Length).Trim();
	}

	public void SetActive(bool active)
	{
		if (active == IsActive())
			return;
		if (active) {
			runningSince = DateTime.UtcNow;
		}
		else {
			elapsed += DateTime.UtcNow - runningSince.Value;
			runningSince = null;
		}
	}
	public bool IsActive()
	{
		return runningSince.HasValue;
	}
	public int GetElapsedSeconds()
	{
		var total = IsActive() ? elapsed + (DateTime.UtcNow - runningSince.Value) : elapsed;
		return (int)total.TotalSeconds;
	}
	public decimal GetHoursUsed()
	{
		return GetElapsedSeconds() * GetAmount() / 3600m;
	}
}
