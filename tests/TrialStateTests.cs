/*
 * Checks TrialState's rate parsing and its time accounting, where repeated SetActive calls with
 * the same value change nothing.
 */
using System.Globalization;
using System.Threading;
using Xunit;

public class TrialStateTests
{
	[Fact]
	public void TheRateIsTheLeadingNumberAndTheRestIsItsUnit()
	{
		var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		// The fraction case uses the current culture's separator, so the pattern matches under
		// whatever locale runs the test.
		var cases = new[] { "30 €", "30", "12" + separator + "5$", "€ 30", "" };
		var read = new string[cases.Length];
		for (var i = 0; i < cases.Length; i++) {
			var t = new TrialState();
			t.SetRate(cases[i]);
			read[i] = t.GetAmount().ToString(CultureInfo.InvariantCulture) + "|" + t.GetRateUnit();
		}
		Assert.Equal(new[] { "30|€", "30|", "12.5|$", "0|€ 30", "0|" }, read);
	}

	[Fact]
	public void ElapsedTimeAddsUpOverAllRunsAndEarnsAtTheRate()
	{
		var t = new TrialState();
		t.SetRate("3600");
		t.SetActive(true);
		Thread.Sleep(600);
		t.SetActive(false);
		t.SetActive(false);
		Thread.Sleep(600);
		t.SetActive(true);
		Thread.Sleep(300);
		t.SetActive(true);
		Thread.Sleep(300);
		// Active for about 0.6 + 0.6 s, so truncation gives 1, and 1 s at 3600 per hour earns
		// exactly 1.
		Assert.Equal(1, t.GetElapsedSeconds());
		t.SetActive(false);
		Assert.Equal(1, t.GetElapsedSeconds());
		Assert.Equal(1m, t.GetEarnings());
	}
}
