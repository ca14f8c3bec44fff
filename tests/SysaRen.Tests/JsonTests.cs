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
        }

        [Fact]
        public void OptionsSortDropAndEscape()
        {
            Node root = Parser.Parse("{\"z\":\"a/b\",\"m\":null,\"a\":[null,1,null,2]}");

            Assert.Equal("{\r\n  \"a\": [\r\n    1,\r\n    2\r\n  ],\r\n  \"z\": \"a\\/b\"\r\n}",
                root.ToJson(JsonOptions.Pretty | JsonOptions.SortMembers | JsonOptions.DropNulls | JsonOptions.EscapeSolidus, 2));
            Assert.Equal("{\"z\":\"a/b\",\"m\":null,\"a\":[null,1,null,2]}", root.ToJson());
            Assert.Equal("{\"z\":\"a/b\",\"a\":[1,2]}", root.ToJson(JsonOptions.DropNulls));
        }

        [Fact]
        public void FindFollowsPathsAndKeepsDoubledSeparatorsAsText()
        {
            Node root = Parser.Parse("{\"a\":{\"b\":[10,20]},\"x.y\":{\"c\":3}}");

            Assert.Equal(20M, root.Find("a.b[1]").NumberValue);
            Assert.Equal(3M, root.Find("x..y.c").NumberValue);
            Assert.True(root.Find("a.missing").IsNull);
        }

        [Fact]
        public void BuildingWithSetObjectAddArrayAndReturn()
        {
            Node root = Node.NewObject();
            root.SetObject("o").SetString("k", "v").SetArray("l").AddNumber(1).AddBool(true).AddNull().Return().Return().SetNumber("n", 2);

            Assert.Equal("{\"o\":{\"k\":\"v\",\"l\":[1,true,null]},\"n\":2}", root.ToJson());
            Assert.True(new Node().IsNull);
            Assert.True(Parser.Parse("").IsNull);
        }
    }
}
