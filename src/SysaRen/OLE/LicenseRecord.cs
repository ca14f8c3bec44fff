/*
 * Holds parsed license data: the company details, serial keys, and product records keyed by
 * product id.
 */
using System.Collections.Generic;

namespace LANVELIN.Licensing {
	public struct LicenseRecord {
		private CompanyRecord company;
		public CompanyRecord Company { get => company; private set => company = value; }

		private string[] serials;
		public string[] Serials { get => serials; private set => serials = value; }

		public LicenseRecord (CompanyRecord company, string[] serials, Dictionary<string, ProductRecord> products) {
			Company = company;
			Serials = serials;
			this.products = products;
		}

		private Dictionary<string, ProductRecord> products;
		
		public ProductRecord this[string productId] {
			// An id missing from products yields a new unlicensed record instead of throwing, so
			// callers can check IsLicensed directly.
			get => products.ContainsKey(productId) ?
				products[productId] : new ProductRecord(productId, licensed: false);
		}
	}
}
