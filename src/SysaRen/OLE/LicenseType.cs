namespace LANVELIN.Licensing {
	/// <summary>
	/// The kind of licence a product is granted. Subscription comes first, so that
	/// the default record grants nothing without an expiry date.
	/// </summary>
	public enum LicenseType {
		Subscription,
		Forever,
		Trial,
		Version
	}
}
