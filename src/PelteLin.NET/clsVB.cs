namespace PelteLin.NET
{
	/// <summary>
	/// VB functions used by the library.
	/// </summary>
	public class clsVB
	{
		/// <summary>the character of the code as string</summary>
		public static string Chr(int code)
		{
			return ((char)code).ToString();
		}
	}
}
