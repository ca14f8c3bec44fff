/*
 * Holds read-only contact details for a company and renders them as multi-line text. CompanyRecord
 * copies the address lines and phones it is given into new lists. Its ToString joins the name,
 * each address line, an optional city line and each phone with CRLF, formatting every phone
 * through PhoneRecord.ToString.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LANVELIN.Licensing
{
    public struct PhoneRecord
    {
        public string Type { get; private set; }
        public string Number { get; private set; }

        public PhoneRecord(string type, string number)
        {
            Type = type;
            Number = number;
        }

        /// <summary>
        /// A phone with no number renders as empty text, but CompanyRecord still writes a CRLF
        /// before it. A missing type falls back to the label Phone.
        /// </summary>
        public override string ToString() => Number != null ? (Type ?? "Phone") + ": " + Number : "";
    }

    public struct CompanyRecord
    {
        public string Name { get; private set; }
        public IReadOnlyList<string> Address { get; private set; }
        public string City { get; private set; }
        public string State { get; private set; }
        public string Zip { get; private set; }
        public IReadOnlyList<PhoneRecord> Phones { get; private set; }

        public CompanyRecord(string name, IEnumerable<string> address, string city, string state, string zip, IEnumerable<PhoneRecord> phones)
        {
            Name = name;
            // Both sequences are copied into new lists, so later changes to the caller's
            // collections do not reach the record.
            Address = new List<string>(address);
            City = city;
            State = state;
            Zip = zip;
            Phones = new List<PhoneRecord>(phones);
        }

        public override string ToString()
        {
            var text = new StringBuilder();

            text.Append(Name);
            foreach (var addr in Address)
                text.Append("\r\n" + addr);
            // The city line is written only when City is non-empty. State and Zip appear only
            // inside that line, so they are dropped whenever City is empty.
            if (!string.IsNullOrEmpty(City))
                text.Append("\r\n" + City + ", " + State + " " + Zip);
            foreach (var phone in Phones)
                text.Append($"\r\n{phone}");

            return text.ToString();                 
        }
    }
}
