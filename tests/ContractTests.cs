using System.Drawing;
using TrayBox.Model;
using TrayBox.Utils;
using Xunit;

namespace TrayBox.Tests
{
    /// <summary>
    /// The icons that InitUI loads and the ASE JSON that the start and WM_COPYDATA hand to DataOp.
    /// </summary>
    public class ContractTests
    {
        [Fact]
        public void InitUI_Icons_LoadFromResources()
        {
            foreach (Icon icon in new[] { Properties.Resources.app_tx, Properties.Resources.app_b_new, Properties.Resources.app_t })
            {
                Assert.NotNull(icon);
                // This checks the loaded width of 16 pixels, not only that the resources exist.
                Assert.Equal(16, icon.Width);
            }
        }

        [Fact]
        public void AseJson_ParsesIntoRoot_MissingIdKeepsMinusOne_MalformedGivesNull()
        {
            string json = "{\"ASEType\":\"Message\",\"ASEData\":{\"code\":\"0\",\"data\":["
                + "{\"id\":12,\"advert\":1,\"adUrl\":\"https://example.com/a\",\"title\":\"标题\",\"description\":\"描述\","
                + "\"nurl\":\"http://127.0.0.1/n\",\"messagename\":\"消息\"},"
                + "{\"title\":\"无id\"}]}}";

            // The JSON is parsed straight into JsonToObjectRoot, the same type DataOp.ParseData
            // reads.
            JsonToObjectRoot root = Json.ConvertFromJson<JsonToObjectRoot>(json);

            Assert.Equal("Message", root.ASEType);
            Assert.Equal("0", root.ASEData.code);
            Assert.Equal(2, root.ASEData.data.Count);
            JsonToObjectData first = root.ASEData.data[0];
            Assert.Equal(12, first.id);
            Assert.Equal(1, first.advert);
            Assert.Equal("https://example.com/a", first.adUrl);
            Assert.Equal("标题", first.title);
            Assert.Equal("描述", first.description);
            Assert.Equal("http://127.0.0.1/n", first.nurl);
            Assert.Equal("消息", first.messagename);
            // The second item has no id, so this pins the -1 default that a missing id keeps.
            Assert.Equal(-1, root.ASEData.data[1].id);

            // Malformed JSON must give null rather than throw, because ParseData treats a null
            // root as failure.
            Assert.Null(Json.ConvertFromJson<JsonToObjectRoot>("{\"ASEData\":{]"));
        }
    }
}
