/*
 * Lists the generator's return codes as integer fields, 0 for no error and 1 to 13 for distinct
 * failures in loading configuration, modules and orders, in writing and in licence checks.
 */
using System;

namespace DraleLia
{
	public class lpConnConst
	{
		//Returnwerte des Generators
		public static int lpcNoError = 0;
		/// <summary>
		/// These are static fields, not const, so they cannot serve as switch case labels.
		/// </summary>
		public static int lpcNoProducts = 1;
		public static int lpcLoadConfigFailed = 2;
		public static int lpcNoModules = 3;
		public static int lpcLoadModFailed = 4;
		public static int lpcProductData = 5;
		public static int lpcModuleData = 6;
		public static int lpcLoadOrderFailed = 7;
		public static int lpcOrderData = 8;
		public static int lpcProcessOrderFailed = 9;
		public static int lpcWriteFailed = 10;
    public static int lpcLicenceTrouble = 11;
    public static int lpcWrongArguments = 12;
    public static int lpcWrongLicenceRelease = 13;

    public static string GetErrorStr(int iCode)
    {
      String s = "";
      
      return s;
    } //GetErrorStr

	}
}
