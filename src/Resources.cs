/*
 * Loads icons and bitmaps by name from the assembly's Overtime.Resources set through one shared
 * ResourceManager, casting each stored object to the type the caller expects.
 */
using System.Drawing;
using System.Resources;

static class Resources
{
	private static readonly ResourceManager resources = new ResourceManager("Overtime.Resources", typeof(Resources).Assembly);

	/// <summary>
	/// A name missing from the set gives null, which the cast passes through; an object of another
	/// type makes the cast throw InvalidCastException.
	/// </summary>
	public static Icon GetIconPrimary()
	{
		return (Icon)resources.GetObject("IconPrimary");
	}
	public static Icon GetIconSecondary()
	{
		return (Icon)resources.GetObject("IconSecondary");
	}
	public static Icon GetIconThird()
	{
		return (Icon)resources.GetObject("IconThird");
	}
	public static Icon GetIconFourth()
	{
		return (Icon)resources.GetObject("IconFourth");
	}
	public static Icon GetIconFifth()
	{
		return (Icon)resources.GetObject("IconFifth");
	}
	public static Icon GetIconSixth()
	{
		return (Icon)resources.GetObject("IconSixth");
	}
	public static Bitmap GetVolumeOnBitmap()
	{
		return (Bitmap)resources.GetObject("VolumeOn");
	}
	public static Bitmap GetVolumeOffBitmap()
	{
		return (Bitmap)resources.GetObject("VolumeOff");
	}
}
