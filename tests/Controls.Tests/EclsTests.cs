/*
 * Checks that the lesson header JSON model parses and writes back without losing fractional
 * numbers or field names. A fixed sample holding one image item is read through
 * HeaderJSON.FromJson and its values are checked. It is then written with ToJson and reparsed, to
 * confirm that the string page id and the page list survive.
 */
using System;
using Newtonsoft.Json.Linq;
using TELVAREN.WPF.Controls.EclsModels;
using Xunit;

namespace Controls.Tests
{
    public class EclsTests
    {
        /// <summary>
        /// Values such as 80.25 and 0.75 would show any rounding to whole numbers. selPageId is a
        /// string, while pageId is a number.
        /// </summary>
        private const string Json = "{\"name\":\"Lesson 1\",\"id\":\"l1\",\"selPageId\":\"2\",\"pageCollection\":[1,2]," +
            "\"items\":[{\"bounds\":{\"width\":120.5,\"height\":80.25,\"x\":10.5,\"y\":20},\"angle\":12.5," +
            "\"scale\":{\"x\":1.5,\"y\":0.75},\"id\":\"0f8fad5b-d9cb-469f-a165-70867728950e\",\"type\":\"image\",\"pageId\":2," +
            "\"elementSize\":3,\"url\":\"http://127.0.0.1/a.png\"}]}";

        [Fact]
        public void Header_RoundTrip_KeepsFractionsAndWireNames()
        {
            HeaderJSON header = HeaderJSON.FromJson(Json);
            Item item = header.Items[0];
            Assert.Equal(12.5, item.Angle);
            Assert.Equal(120.5, item.Bounds.Width);
            Assert.Equal(1.5, item.Scale.X);
            Assert.Equal(0.75, item.Scale.Y);
            Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), item.Id);

            JObject written = JObject.Parse(header.ToJson());
            Assert.Equal("2", (string)written["selPageId"]);
            Assert.Equal(2, ((JArray)written["pageCollection"]).Count);
            Assert.Equal(80.25, (double)written["items"][0]["bounds"]["height"]);
            // Reading the written JSON and writing it again must give an identical tree, so the
            // ToJson output is stable.
            Assert.True(JToken.DeepEquals(written, JObject.Parse(HeaderJSON.FromJson(written.ToString()).ToJson())));
        }
    }
}
