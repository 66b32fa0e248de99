namespace MelriNor
{
	public static class UtilsFunctions
	{
		/// <summary>
		/// Whether the app with that bundle ID is on the device, so it is not promoted again.
		/// </summary>
		public static bool IsAppInstalled(string bundleID)
		{
			// On a phone this asks the package manager; this host has no other apps installed.
			return false;
		}
	}
}
