/// <summary>
/// XORs data in place and returns it, mixing in key[1], the previous input byte plus 3 (seeded from
/// length and key), and a linear congruential stream that yields two bytes per step.
/// </summary>
static class KeystreamCipher
{
	public static byte[] ApplyKeystream(byte[] key, byte[] data)
	{
		unchecked {
			byte k1 = key[1];
			int length = data.Length;
			byte s0 = (byte)((length + 11) ^ (k1 + 7));
			uint l0 = ((uint)key[0] | ((uint)key[2] << 8)) + ((uint)s0 << 3);
			ushort cword = 0;
			for (int i = 0; i < length; i++) {
				if ((i & 1) == 0) {
					l0 = l0 * 214013u + 2531011u;
					cword = (ushort)(l0 >> 16);
				}
				var k0 = (byte)cword;
				cword >>= 8;
				var d0 = data[i];
				data[i] = (byte)(d0 ^ k1 ^ (s0 + 3) ^ k0);
				s0 = d0;
			}
			return data;
		}
	}
}
