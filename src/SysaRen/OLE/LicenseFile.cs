using System;
using LANVELIN.Json;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace LANVELIN.Licensing {
	/// <summary>
	///    File-Based License
	///    ==================
	///    
	///    The file-based license looks for a license file (extension srplic) in the following path,
	///    and stops with the first one it finds:
	///    
	///      1. Assembly Parent Directory
	///      2. Current Directory
	///      3. System Directory (usually C:\Windows\System32)
	///      4. Windows Directory
	///      5. Each folder in the PATH environment variable
	///    
	///    The Srplic file is not the Json itself, it starts with a fixed marker string
	///    that identifies the file as a license, followed by the encrypted Json.
	/// </summary>
	public class LicenseFile : License {
		private bool _active;

		/// <summary>
		/// True only after a file has been found, decrypted and parsed.
		/// </summary>
		public override bool IsActive => _active;

		/// <summary>
		/// The Record containing all of the license data found in the license file.
		/// </summary>
		public LicenseRecord Record { get; private set; }

		/// <summary>
		/// Locates the current product license status by it's id. This function converts
		/// the various OLE LANVELIN items into LANVELIN Core, and returns the appropriate version.
		/// </summary>
		/// <param name="productId">Product name</param>
		/// <returns>The license version for this product</returns>
		public override ProductRecord this[string productId] {
			get {
				string id = productId.ToLower();
				// These OLE control ids are answered from the "LANVELIN Core" entry and matched
				// case-insensitively. Every other id is looked up exactly as given.
				if (id == "lanvelin ole button" || id == "lanvelin ole hyperlink" || id == "lanvelin ole picture" || id == "lanvelin ole statusbar" || id == "lanvelin ole tab")
					return Record["LANVELIN Core"];
				return Record[productId];
			}
		}

		/// <summary>
		/// Provides a company information display string.
		/// </summary>
		public override string CompanyInformationDisplay => Record.Company.ToString();

		/// <summary>
		/// Provides access to the license serial keys.
		/// </summary>
		public override string[] Serials => Record.Serials;

		// path of license file
		public override string FilePath => _path;
		private string _path = "";

		/// <summary>
		/// Attempts to load an AES-256 encrypted license file. The locations are
		/// ordered so that it checks the closest possibilities first before moving
		/// on to The Path. It stops as soon as a match is found.
		/// </summary>
		public LicenseFile () {
			// 1. check assembly directory

			_active = LoadFrom(AppDomain.CurrentDomain.BaseDirectory);

			// 2. check current directory

			if (!_active) _active = LoadFrom(Environment.CurrentDirectory);

			// 3. check system path (c:\windows\system32)

			if (!_active) _active = LoadFrom(Environment.SystemDirectory);

			// 4. check windows folder (c:\windows)

			if (!_active) _active = LoadFrom(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
			
			// 5. check each item in the %PATH% environment variable individually

			if (!_active)
				foreach (var dir in Environment.GetEnvironmentVariable("PATH").Split(';'))
					if (_active = LoadFrom(dir))
						break;
		}

		/// <summary>
		/// Looks for .srplic files in the given folder. A license file starts with a
		/// fixed marker string, which is checked for before the remaining JSON data
		/// is decrypted and parsed.
		/// </summary>
		private bool LoadFrom(string dir) {
			// Any exception here counts as no license in this folder, so the constructor moves on
			// to the next location. This covers a missing folder, a bad PATH entry, an unreadable
			// file or failed decryption.
			try {
				// checks for srplic files
				foreach (var file in Directory.GetFiles(dir, "*.srplic")) {
					using (Stream source = File.OpenRead(file))
					using (BinaryReader reader = new BinaryReader(source)) {

						// check encoded license KEY
						byte[] bytes = reader.ReadBytes(10);
						string info = Encoding.ASCII.GetString(bytes);

						// Only a file whose first 10 bytes read exactly "SRPLICENSE" in ASCII is
						// decrypted; a shorter file or a different marker skips to the next
						// .srplic in the same folder.
						if (info == "SRPLICENSE") {

							// store json data into a string
							using (MemoryStream json = new MemoryStream()) {
								// The reader has already consumed the 10-byte marker, so only the
								// encrypted payload that follows it is copied.
								source.CopyTo(json);

								// decrypt json data
								string data = DecryptStringAES(json.ToArray());

								// parse with json parser
								if (Parse(data)) {
									// The path is only recorded for a file that both decrypts and
									// parses, so FilePath stays empty when nothing loads.
									_path = file;
									return true;
								}
							}

						}

					}
				}
			} catch { }

			return false;
		}

		/// <summary>
		/// Converts raw json information into a group of license information
		/// classes that the rest of the program can use.
		/// </summary>
		private bool Parse(string json) {
			try {
				// parse json into json node tree
				Node root = Parser.Parse(json);

				// build license information
				if (root != null) {
					// Any exception while building the record makes Parse return false, so a
					// partly read file is never reported as loaded.
					Record = new LicenseRecord(
						ParseCompanyInfo(root["company-info"]),
						root["serials"].TranslateArray(n => n.StringValue).ToArray(),
						ParseProducts(root["licenses"])
					);

					return true;
				}
			} catch { }

			return false;
		}

		/// <summary>
		/// Parses the company information node of the default json file structure.
		/// </summary>
		private CompanyRecord ParseCompanyInfo(Node info) {
			// A missing company-info node gives the default CompanyRecord instead of failing the
			// parse.
			return info != null ? new CompanyRecord(
				(string)info["name"],
				info["address"].TranslateArray(n => n.StringValue),
				(string)info["city"],
				(string)info["state"],
				(string)info["zip"],
				info["phones"].TranslateArray(n => new PhoneRecord(
					(string)n["type"],
					(string)n["number"])
				)
			) : default;
		}

		/// <summary>
		/// Parses the licensing serials array of the root json structure, taking
		/// the string value of each item.
		/// </summary>
		private string[] ParseSerials(Node node) {
			List<string> serials = new List<string>();
			foreach (Node n in node) serials.Add(n.StringValue);
			return serials.ToArray();
		}

		/// <summary>
		/// The licenses information is given in a json format, where each item has
		/// a name, and then licensing information. This format is not
		/// ideal for all situations in which one would want to want to work with the content,
		/// therefore it is converted into a ProductRecord data type, which is very similar to how
		/// licenses are dealt with in the software - as the same data type.
		/// </summary>
		private Dictionary<string, ProductRecord> ParseProducts(Node node) {
			Dictionary<string, ProductRecord> info = new Dictionary<string, ProductRecord>();
			foreach (Node n in node) {
				if (n != null) {
					string name = (string)n["name"];
					string type = (string)n["type"];

					string expiryString = (string)n["expiry"];
					string versionString = (string)n["version"];

					// An absent or unparsable expiry leaves DateTime.MinValue, so such a
					// subscription or trial is outside its term for any later date.
					DateTime.TryParse(expiryString, out DateTime expiry);

					// Version stays null when the field is empty or malformed; a Version-type
					// entry then carries a null limit.
					Version version = null;
					if (!string.IsNullOrEmpty(versionString))
						try { version = new Version(versionString); }
						catch { }

					LicenseType typ = LicenseType.Subscription;
					Enum.TryParse(type, out typ);

					switch (typ) {
						case LicenseType.Forever:
							// Dictionary.Add throws on a duplicate or null product name; Parse
							// catches it and the whole file is rejected.
							info.Add(name, new ProductRecord(name, true));
							break;

						case LicenseType.Subscription:
							info.Add(name, new ProductRecord(name, expiry));
							break;

						case LicenseType.Trial:
							info.Add(name, new ProductRecord(name, expiry, true));
							break;

						case LicenseType.Version:
							info.Add(name, new ProductRecord(name, version));
							break;
					}
				}
			}

			return info;
		}

		/// <summary>
		/// Decryption of an AES-256 encrypted string down to its original form.
		/// </summary>
		static string DecryptStringAES(byte[] cipherText) {
			if (cipherText == null) throw new ArgumentNullException(nameof(cipherText));
			RijndaelManaged aes = null;
			string plaintext = null;

			// Clear runs in finally so the key material is released even when decryption throws. A
			// wrong key or bad padding surfaces from ReadToEnd and is caught by LoadFrom.
			try {
				using (MemoryStream memory = new MemoryStream(cipherText)) {
					aes = new RijndaelManaged();
					aes.Key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_LICENSE_KEY");
					aes.IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

					ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
					using (CryptoStream crypto = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
					using (StreamReader reader = new StreamReader(crypto)) 
						plaintext = reader.ReadToEnd();
				}
			} finally { aes?.Clear(); }

			return plaintext;
		}
	}
}
