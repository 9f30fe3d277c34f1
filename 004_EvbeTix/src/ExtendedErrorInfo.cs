using System;

namespace EvbeTix
{
	internal class ExtendedErrorInfo
	{
		// Array size assumes that there will only be 10 ExtendedError codes
		// returned for each method.
		public string[] StrErr;

		internal ExtendedErrorInfo()
		{
			// Holds up to ten error strings per method.
			StrErr = new string[10];
		}
	}
}
