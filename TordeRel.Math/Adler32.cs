namespace TordeRel.Math
{
	public static class Adler32
	{
		private const uint modulo = 65521;

		/// <summary>
		/// Adler-32 of the data, continuing from a previous checksum; 1 starts a new one.
		/// </summary>
		public static uint ComputeChecksum(byte[] data, uint adler = 1)
		{
			uint a = adler & 0xffff;
			uint b = adler >> 16;
			foreach (byte value in data)
			{
				a = (a + value) % modulo;
				b = (b + a) % modulo;
			}
			return (b << 16) | a;
		}
	}
}
