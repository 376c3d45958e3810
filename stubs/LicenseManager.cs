// Stand-in for the product's licence check. The licensing itself, its keys and their issuer,
// is not part of this source, so this always refuses: the program runs unlicensed.
static class LicenseManager
{
	public static bool IsLicensed()
	{
		return false;
	}
}
