/*
 * Maps fixed integer ids to the literal strings other classes use for control names, resource
 * keys, formats and display text, so callers pass an id instead of the text itself.
 */
using System.Collections.Generic;

static class ResourceStrings
{
	private static readonly Dictionary<int, string> strings = new Dictionary<int, string> {
		{ 34877443, "0.00" },
		{ 34877501, "00:00" },
		{ 34877703, "imgGitHub" },
		{ 34877729, "imgBlink" },
		{ 34877767, "MainForm" },
		{ 34877780, "$this.Icon" },
		{ 34877794, " " },
		{ 34877811, "Overtime" },
		{ 34877955, "txtName" },
		{ 34877969, "" },
		{ 34878005, "lblUnit" },
		{ 34878020, "lblTotal" },
		{ 34878037, "lblTime" },
		{ 34878042, "/h" },
		{ 34878059, "00:00:00" },
		{ 34878081, "btnSoundFolder.Image" },
		{ 34878104, "lblElapsed" },
		{ 34878125, "btnSoundFolder" },
		{ 34878163, "imgErase.Image" },
		{ 34878183, "imgGitHub.Image" },
		{ 34878206, "imgErase" },
		{ 34878272, "Microsoft Sans Serif" },
		{ 34878407, "" },
		{ 34878443, "txtCategory" },
	};

	/// <summary>
	/// Dictionary indexing throws KeyNotFoundException for an id not in the table; there is no
	/// fallback value.
	/// </summary>
	public static string LookupString(int id)
	{
		return strings[id];
	}
}
