using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LibX.Xml;
using Xunit;

public class XmlTests
{
    const string Config = "<config><server name=\"a\" port=\"1\">one</server><server name=\"b\" port=\"\">two</server>" +
        "<empty /><list><item id=\"1\">x</item><item id=\"2\">y</item><item id=\"3\">z</item></list></config>";

    readonly string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");

    public XmlTests() => File.WriteAllText(file, Config);

    static readonly string[] Servers = { "config", "server" };
    static readonly string[] Items = { "config", "list", "item" };

    [Fact]
    public void ReadsElementsAndAttributesAlongAPath()
    {
        Assert.Equal("two", XLinq.SearchValueInNode(Servers, file));
        Assert.Null(XLinq.SearchValueInNode(new[] { "config", "empty" }, XDocument.Parse(Config)));
        Assert.Null(XLinq.SearchValueInNode(new List<string> { "config", "nothing" }, file));
        Assert.Equal("b", XLinq.SearchValueInAttribute(Servers, "name", file));
        Assert.Null(XLinq.SearchValueInAttribute(Servers, "port", XDocument.Parse(Config)));
        Assert.Equal(new[] { "server", "server", "empty", "list" }, XLinq.GetNodesName(new[] { "config" }, file));
        Assert.Equal(new[] { "x", "y", "z" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));
    }

    [Fact]
    public void SetsTextAndAttributesInFileAndDocument()
    {
        XLinq.SetValueInNode(Servers, "three", file);
        XLinq.SetValueInAttribute(Items, "id", "9", file);
        XDocument saved = XDocument.Load(file);
        Assert.Equal(new[] { "three", "three" }, saved.Root.Elements("server").Select(e => e.Value));
        Assert.All(XLinq.ReturnNodes(Items, saved), e => Assert.Equal("9", e.Attribute("id").Value));

        XDocument doc = XDocument.Parse(Config);
        Assert.Same(doc, XLinq.SetValueInNode(new List<string> { "config", "empty" }, "full", doc));
        XLinq.SetValueInAttribute(Servers, "port", "2", doc);
        Assert.Equal("full", doc.Root.Element("empty").Value);
        Assert.Equal("2", XLinq.SearchValueInAttribute(Servers, "port", doc));
    }

    [Fact]
    public void RemovesByFirstMatchIndexTextAndAttribute()
    {
        XLinq.RemoveNode(Items, file);
        Assert.Equal(new[] { "y", "z" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));
        XLinq.RemoveNode(Items, 1, file);
        Assert.Equal(new[] { "y" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));

        XDocument doc = XDocument.Parse(Config);
        XLinq.RemoveNode(Items, 5, doc);
        XLinq.RemoveNodeWithValue(Items, "y", doc);
        XLinq.RemoveNodeWithAttribute(Items, "id", "3", doc);
        Assert.Equal(new[] { "x" }, XLinq.ReturnNodes(Items, doc).Select(e => e.Value));
    }

    [Fact]
    public void PreProcessorsDefineIncludeAndRestore()
    {
        string content = "<root>\n<define varName=\"PORT\" value=\"8080\"/>\n<port>\"PORT\"</port>\n</root>";
        var pre = new XmlPreProcessors();
        XDocument doc = pre.CompileDefine(content);
        Assert.Equal("8080", doc.Root.Element("port").Value);
        Assert.Null(doc.Root.Element("define"));
        Assert.Contains("<port>\"PORT\"</port>", pre.SavePreProcessFile(doc));
        Assert.Equal("8080", new PreProcess().CompileDefine(content).Root.Element("port").Value);

        File.WriteAllText(file, "<part>in</part>");
        XDocument included = pre.CompileInclude("<root>\n<include file=\"" + file + "\"/>\n</root>");
        Assert.Equal("in", included.Root.Element("part").Value);
    }
}
