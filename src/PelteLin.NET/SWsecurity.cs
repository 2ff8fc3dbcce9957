namespace PelteLin.NET
{
	/// <summary>
	/// Scrambling of coded fields, done by SWUtil.
	/// </summary>
	public class SWsecurity
	{
		public static string scramble(string s)
		{
			return SWUtil.scrambleText(s);
		}

		public static string unscramble(string s)
		{
			return SWUtil.unscrambleText(s);
		}
	}
}
