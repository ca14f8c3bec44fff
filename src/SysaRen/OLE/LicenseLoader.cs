/*
 * Returns the file license if active, else the DLL license, else an empty one.
 */
namespace LANVELIN.Licensing {
	public static class LicenseLoader {
		public static License Load () {
			License license = new LicenseFile();
			if (!license.IsActive)
				license = new LicenseDLL();
			if (!license.IsActive)
				return new LicenseEmpty();
			return license;
		}
	}
}
