using System;
using System.Globalization;
using LANVELIN.Licensing;
using SysaRen.Properties;

namespace LANVELIN.Unicode.EVVONEX
{
	/// <summary>
	/// The licence check that Init makes: the LANVELIN licence must grant this product.
	/// </summary>
	public class License
	{
		public const string ProductId = "LANVELIN Unicode EVVONEX";

		/// <summary>
		/// True only when the loaded licence grants the product and it is still valid for its type;
		/// a licence that cannot be loaded counts as none.
		/// </summary>
		public bool CheckLicense()
		{
			try
			{
				using (LANVELIN.Licensing.License license = LicenseLoader.Load())
				{
					ProductRecord product = license[ProductId];
					if (!product.IsLicensed)
					{
						return false;
					}

					DateTime buildDate = DateTime.Parse(Resources.BuildDate, CultureInfo.GetCultureInfo("en-US"));
					switch (product.Type)
					{
						case LicenseType.Forever:
							return true;
						case LicenseType.Subscription:
							return product.IsWithinSubscription(buildDate);
						case LicenseType.Trial:
							return product.IsWithinTrial(buildDate);
						case LicenseType.Version:
							return product.IsWithinVersion(typeof(License).Assembly.GetName().Version);
					}
				}
			}
			catch
			{
			}

			return false;
		}
	}
}
