/*
 * Tracks one task's name, free-text rate and elapsed time, summing every start/stop run and
 * pricing it per hour. Time is elapsed plus the open run since runningSince in UTC; FromRecord and
 * ToRecord map it to a Timer element, and a loaded task starts stopped.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

public sealed class TrialState
{
	private string name = string.Empty;
	private string rate = string.Empty;
	private TimeSpan elapsed;
	private DateTime? runningSince;

	public static TrialState FromRecord(XElement record)
	{
		var t = new TrialState();
		t.SetName((string)record.Attribute("Name"));
		t.SetRate((string)record.Attribute("Code"));
		t.elapsed = TimeSpan.FromSeconds((int)record.Attribute("Seconds"));
		return t;
	}

	public XElement ToRecord()
	{
		return new XElement("Timer", new XObject[] {
			new XAttribute("Name", name),
			new XAttribute("Code", rate),
			new XAttribute("Seconds", GetElapsedSeconds())
		});
	}

	public void SetName(string name)
	{
		this.name = name;
	}
	public string GetName()
	{
		return name;
	}
	public override string ToString()
	{
		return name;
	}
	public void SetRate(string rate)
	{
		this.rate = rate;
	}
	public string GetRate()
	{
		return rate;
	}

	private Match amountMatch()
	{
		return Regex.Match(rate, @"^\s*\d+(" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + @"\d+)?");
	}
	public decimal GetAmount()
	{
		var amount = amountMatch();
		return amount.Success ? decimal.Parse(amount.Value, NumberStyles.Number, CultureInfo.CurrentCulture) : 0m;
	}
	public string GetRateUnit()
	{
		// "30 €" matches "30" and leaves unit "€"; "€ 30" has no match, whose Length is 0, so the
		// whole text is the unit and the amount is 0.
		return rate.Substring(amountMatch().Length).Trim();
	}

	public void SetActive(bool active)
	{
		if (active == IsActive())
			return;
		if (active) {
			runningSince = DateTime.UtcNow;
		}
		else {
			// The early return above guarantees runningSince has a value here.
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
	public decimal GetEarnings()
	{
		// Example: 1800 s at 30 gives 1800 × 30 / 3600 = 15.
		return GetElapsedSeconds() * GetAmount() / 3600m;
	}
}
