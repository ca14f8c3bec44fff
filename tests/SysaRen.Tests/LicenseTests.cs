/*
 * Checks licence rules in three parts. It tests how a ProductRecord answers its checks for each
 * type it can be built as, and how LicenseFile reads product records, serials and company details
 * from JSON. It also tests how CompanyRecord formats itself as text.
 */
using System;
using System.Reflection;
using LANVELIN.Licensing;
using Xunit;

namespace SysaRen.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void ProductRecordRulesForEachType()
        {
            DateTime build = new DateTime(2023, 9, 29);

            ProductRecord forever = new ProductRecord("P", true);
            // A record built with a name and true is Forever, and it passes the subscription,
            // trial and version checks, even for version 99.0.
            Assert.True(forever.IsWithinSubscription(build) && forever.IsWithinTrial(build) && forever.IsWithinVersion(new Version(99, 0)));

            ProductRecord subscription = new ProductRecord("P", build);
            Assert.True(subscription.IsWithinSubscription(build));
            // A subscription counts through its expiry day and expires on the day after.
            Assert.True(subscription.IsExpired(build.AddDays(1)));
            Assert.False(subscription.IsWithinTrial(build));

            Assert.True(new ProductRecord("P", DateTime.Today.AddDays(1), true).IsWithinTrial(DateTime.Today));
            Assert.True(new ProductRecord("P", DateTime.Today.AddDays(-1), true).IsTrialExpired(DateTime.Today.AddDays(-2)));

            ProductRecord version = new ProductRecord("P", new Version(1, 2));
            Assert.True(version.IsWithinVersion(new Version(1, 2)));
            Assert.False(version.IsWithinVersion(new Version(1, 3)));
            // A version record covers its own version but not 1.3, and it fails the subscription
            // check even at DateTime.MinValue.
            Assert.False(version.IsWithinSubscription(DateTime.MinValue));

            ProductRecord none = new ProductRecord();
            // A default record is typed Subscription but is not licensed.
            Assert.Equal(LicenseType.Subscription, none.Type);
            Assert.False(none.IsWithinSubscription(build));
            Assert.False(none.IsLicensed);
        }

        [Fact]
        public void LicenseFileParsesJsonIntoItsRecord()
        {
            LicenseFile file = new LicenseFile();
            string json = "{\"company-info\":{\"name\":\"Acme\",\"address\":[\"1 Main St\"],\"city\":\"Town\",\"state\":\"ST\",\"zip\":\"12345\"," +
                "\"phones\":[{\"type\":\"Office\",\"number\":\"555\"}]},\"serials\":[\"A1\",\"B*\"],\"licenses\":[" +
                "{\"name\":\"LANVELIN Core\",\"type\":\"Forever\"},{\"name\":\"Sub\",\"type\":\"Subscription\",\"expiry\":\"2030-01-02\"}," +
                "{\"name\":\"Try\",\"type\":\"Trial\",\"expiry\":\"2020-01-01\"},{\"name\":\"Ver\",\"type\":\"Version\",\"version\":\"2.1\"},{\"name\":\"Odd\",\"type\":\"Bogus\"}]}";

            // Parse is not public, so the test reaches it by reflection.
            bool parsed = (bool)typeof(LicenseFile).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(file, new object[] { json });

            Assert.True(parsed);
            Assert.Equal(new[] { "A1", "B*" }, file.Serials);
            // The display gives the name, each address line, city, state and zip, and then type:
            // number for each phone. These are joined by CRLF with no trailing break.
            Assert.Equal("Acme\r\n1 Main St\r\nTown, ST 12345\r\nOffice: 555", file.CompanyInformationDisplay);
            Assert.Equal(LicenseType.Forever, file["LANVELIN OLE Button"].Type);
            Assert.Equal(new DateTime(2030, 1, 2), file["Sub"].Expiry);
            Assert.Equal(LicenseType.Trial, file["Try"].Type);
            Assert.Equal(new Version(2, 1), file["Ver"].Version);
            // A licence type the reader does not recognise falls back to Subscription.
            Assert.Equal(LicenseType.Subscription, file["Odd"].Type);
            Assert.False(file["Unknown product"].IsLicensed);
        }

        [Fact]
        public void CompanyRecordText()
        {
            CompanyRecord company = new CompanyRecord("Acme", new string[0], "", "", "", new[] { new PhoneRecord(null, "1"), new PhoneRecord("Fax", null) });
            // A phone with no type is labelled Phone, and one with no number is left out. The
            // empty address, city, state and zip add no lines, and ToString ends with CRLF.
            Assert.Equal("Acme\r\nPhone: 1\r\n", company.ToString());
        }
    }
}
