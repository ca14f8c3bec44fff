using System;

namespace LANVELIN.Licensing {
	public struct ProductRecord {
		public ProductRecord(string id, bool licensed = false) {
			IsLicensed = licensed;
			Id = id;
			Expiry = default;
			// Non-versioned records hold 0.0 rather than null; IsWithinVersion ignores it for them
			// unless the type is Version.
			Version = new Version(0, 0);
			// An unlicensed record is typed Subscription with Expiry at MinValue, so
			// IsWithinSubscription is false for every later date. A licensed one is Forever and
			// passes every date and version check.
			Type = licensed ? LicenseType.Forever : LicenseType.Subscription;
		}

		public ProductRecord(string id, DateTime expiry, bool trial = false) {
			IsLicensed = true;
			Id = id;
			Expiry = expiry;
			Version = new Version(0, 0);
			// A trial is typed Trial, so IsWithinSubscription rejects it and only IsWithinTrial
			// can accept it. That check also requires today to be on or before Expiry.
			Type = trial ? LicenseType.Trial : LicenseType.Subscription;
		}

		public ProductRecord(string id, Version version) {
			IsLicensed = true;
			Id = id;
			Expiry = default;
			// Only this constructor sets the Version type, so UsesVersion is true only here and
			// the limit is compared with <= against the caller's version.
			Version = version;
			Type = LicenseType.Version;
		}
		
		public bool IsLicensed { get; private set; }
		public string Id { get; private set; }

		/// <summary>
		/// The expiry date of the license if it's a subscription.
		/// </summary>
		public DateTime Expiry { get; private set; }

		/// <summary>
		/// The max version number of the license if it's a versioned license.
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// The product license type.
		/// </summary>
		public LicenseType Type { get; private set; }

		/// <summary>
		/// Determines if the license uses a subscription type model.
		/// </summary>
		public bool UsesExpiry => Type == LicenseType.Subscription || Type == LicenseType.Trial;

		/// <summary>
		/// Determines if the license uses a version limit type model.
		/// </summary>
		public bool UsesVersion => Type == LicenseType.Version;

		/// <summary>
		/// Determines if the license is still acceptable before the expiry date.
		/// </summary>
		public bool IsWithinSubscription (DateTime date) =>
			Type == LicenseType.Forever || Type == LicenseType.Subscription && date <= Expiry;

		/// <summary>
		/// Determines if the license is still acceptable before or at the trial expiry date.
		/// </summary>
		public bool IsWithinTrial (DateTime date) =>
			Type == LicenseType.Forever || (Type == LicenseType.Trial && date <= Expiry && DateTime.Today <= Expiry);

		/// <summary>
		/// Determines if the license is expired.
		/// </summary>
		public bool IsExpired (DateTime date) => !IsWithinSubscription(date);

		/// <summary>
		/// Determines if the trial license is expired.
		/// </summary>
		public bool IsTrialExpired (DateTime date) => !IsWithinTrial(date);

		/// <summary>
		/// Determines if the license is acceptable for this version
		/// number, passed as an argument. Assumes that the argument is
		/// the current product version. Forever-licenses are always accepted.
		/// </summary>
		public bool IsWithinVersion (Version version) =>
			Type == LicenseType.Forever || (UsesVersion && version <= Version);
	}
}
