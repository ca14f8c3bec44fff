/*
 * Exercises the JSON tree in several ways: parsing text into Node values, and writing it back with
 * ToJson under the JsonOptions flags. It also builds trees with chained Set and Add calls, copies
 * them, and looks up paths with Find. Most asserts compare whole output strings, so they also fix
 * member order, escaping and spacing.
 */
using System.Globalization;
using System.Threading.Tasks;
using LANVELIN.Json;
using Xunit;

namespace SysaRen.Tests
{
    public class JsonTests
    {
        [Fact]
        public void ParseGivesTheTreeThatToJsonWritesBack()
        {
            Node root = Parser.Parse("{ \"a\": {\"b\": [1, -2.5, \"x\"]}, \"s\": \"q\\\"\\\\\\n\\u0041/\", \"t\": true, \"f\": false, \"n\": null }");

            Assert.True(root.IsObject);
            Assert.Equal(-2.5M, root["a"]["b"][1].NumberValue);
            Assert.Equal("q\"\\\nA/", root["s"].StringValue);
            Assert.True(root["t"].BoolValue);
            Assert.True(root["f"].IsBool);
            Assert.True(root["n"].IsNull);
            Assert.Equal("{\"a\":{\"b\":[1,-2.5,\"x\"]},\"s\":\"q\\\"\\\\\\nA/\",\"t\":true,\"f\":false,\"n\":null}", root.ToJson());
            // A member with nothing after its colon parses as null instead of failing.
            Assert.Equal("{\"e\":{},\"l\":[{}],\"m\":null}", Parser.Parse("{\"e\":{},\"l\":[{}],\"m\":}").ToJson());
        }

        [Fact]
        public void OptionsSortDropAndEscape()
        {
            Node root = Parser.Parse("{\"z\":\"a/b\",\"m\":null,\"a\":[null,1,null,2]}");

            // Pretty with indent 2 breaks lines with CRLF and nests two spaces per level.
            // SortMembers puts a before z, DropNulls removes null members and null array items
            // alike, and EscapeSolidus writes / as \/.
            Assert.Equal("{\r\n  \"a\": [\r\n    1,\r\n    2\r\n  ],\r\n  \"z\": \"a\\/b\"\r\n}",
                root.ToJson(JsonOptions.Pretty | JsonOptions.SortMembers | JsonOptions.DropNulls | JsonOptions.EscapeSolidus, 2));
            // Options change only the output: the tree keeps every null.
            Assert.Equal("{\"z\":\"a/b\",\"m\":null,\"a\":[null,1,null,2]}", root.ToJson());
            Assert.Equal("{\"z\":\"a/b\",\"a\":[1,2]}", root.ToJson(JsonOptions.DropNulls));
        }

        [Fact]
        public void KeysAreWrittenWithTheEscapesOfStrings()
        {
            Node root = Node.NewObject().SetString("a\"b\\", "v");

            Assert.Equal("{\"a\\\"b\\\\\":\"v\"}", root.ToJson());
            // Without an indent argument, Pretty nests four spaces per level.
            Assert.Equal("{\r\n    \"a\\\"b\\\\\": \"v\"\r\n}", root.ToJson(JsonOptions.Pretty));
            Assert.Equal("v", Parser.Parse(root.ToJson())["a\"b\\"].StringValue);
        }

        [Fact]
        public void NumbersAreReadAndWrittenAlikeUnderACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Under a comma decimal culture, numbers still parse and write with a point, and
                // exponents are written out: 1e3 becomes 1000 and 2.5E-1 becomes 0.25.
                Assert.Equal("[1000,0.25,-0.5]", Parser.Parse("[1e3,2.5E-1,-0.5]").ToJson());
                Assert.Equal(1.5M, Node.NewAutoValue("1.5").NumberValue);
                Assert.Equal(1.5M, Node.NewValue("N", "1.5").NumberValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("abc123", Node.NewAutoValue("abc123").StringValue);
        }

        [Fact]
        public void ParsesOnSeveralThreadsAtOnce()
        {
            Parallel.For(0, 4000, i =>
            {
                string json = $"{{\"k\":[{i},\"s{i}\",{{\"n\":{i}}}]}}";
                Assert.Equal(json, Parser.Parse(json).ToJson());
            });
        }

        [Fact]
        public void CopyOfMakesATreeOfItsOwn()
        {
            Node original = Parser.Parse("{\"l\":[1],\"o\":{\"a\":2}}");
            Node copy = new Node();
            copy.CopyOf(original);
            copy["l"].AddNumber(3);
            copy["o"].SetNumber("b", 4);

            Assert.Equal("{\"l\":[1],\"o\":{\"a\":2}}", original.ToJson());
            Assert.Equal("{\"l\":[1,3],\"o\":{\"a\":2,\"b\":4}}", copy.ToJson());
            // Return goes to the parent, and a copied child's parent is the copy, so CopyOf builds
            // new links instead of sharing children with the original.
            Assert.Same(copy, copy["l"].Return());
            Assert.Same(original, original["l"].Return());
        }

        [Fact]
        public void FindFollowsPathsAndKeepsDoubledSeparatorsAsText()
        {
            Node root = Parser.Parse("{\"a\":{\"b\":[10,20]},\"x.y\":{\"c\":3}}");

            Assert.Equal(20M, root.Find("a.b[1]").NumberValue);
            // A doubled dot stands for one literal dot in a key, so x..y.c reads key x.y and then
            // c. A missing step gives a null node rather than throwing.
            Assert.Equal(3M, root.Find("x..y.c").NumberValue);
            Assert.True(root.Find("a.missing").IsNull);
        }

        [Fact]
        public void BuildingWithSetObjectAddArrayAndReturn()
        {
            Node root = Node.NewObject();
            // SetObject and SetArray answer the new child, while SetString and the Add calls
            // answer the node they were called on. Each Return climbs one level, which is how the
            // chain gets back to root for SetNumber.
            root.SetObject("o").SetString("k", "v").SetArray("l").AddNumber(1).AddBool(true).AddNull().Return().Return().SetNumber("n", 2);

            Assert.Equal("{\"o\":{\"k\":\"v\",\"l\":[1,true,null]},\"n\":2}", root.ToJson());
            Assert.True(new Node().IsNull);
            Assert.True(Parser.Parse("").IsNull);
        }
    }
}
