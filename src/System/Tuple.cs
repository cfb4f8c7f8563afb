namespace System
{
	/// <summary>
	/// The hash combining helpers that the Tuple back-port (System.Tuple.cs) calls.
	/// </summary>
	internal static class Tuple
	{
		internal static int CombineHashCodes (int h1, int h2)
		{
			return (((h1 << 5) + h1) ^ h2);
		}

		internal static int CombineHashCodes (int h1, int h2, int h3)
		{
			return CombineHashCodes (CombineHashCodes (h1, h2), h3);
		}
	}
}
