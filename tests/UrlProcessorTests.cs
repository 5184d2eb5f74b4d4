/*
 * Checks that UrlProcessor.AddParam adds a parameter without changing existing escaped values, and
 * returns an address it cannot parse as it was given.
 */
using Xunit;

public class UrlProcessorTests
{
    [Fact]
    public void AddParamKeepsTheEscapedValuesOfTheQuery()
    {
        string url = UrlProcessor.AddParam("http://127.0.0.1:20080/img.png?name=two%20words&a=1", "hash", "x y");
        System.Uri uri = new System.Uri(url);
        // ParseQueryString unescapes the values, so "two%20words" reads back as "two words".
        var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
        Assert.Equal("two words", values["name"]);
        Assert.Equal("1", values["a"]);
        Assert.Equal("x y", values["hash"]);
    }

    [Fact]
    public void AddParamReturnsABadAddressUnchanged()
    {
        Assert.Equal("http://[bad", UrlProcessor.AddParam("http://[bad", "hash", "1"));
    }
}
