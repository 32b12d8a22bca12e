/*
 * Tests LibX XLinq path queries and edits, and both XML preprocessors, on a small config written
 * to a fresh temp file per test. A path is the list of element names from the root down. Most
 * operations come in file and XDocument overloads, taking the path as an array or a list. A shared
 * helper checks that define substitution and saving back behave the same for each preprocessor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LibX.Xml;
using Xunit;

public class XmlTests
{
    /// <summary>
    /// Two server elements share one path, the second with an empty port. The three items give
    /// targets for index, value and attribute removals.
    /// </summary>
    const string Config = "<config><server name=\"a\" port=\"1\">one</server><server name=\"b\" port=\"\">two</server>" +
        "<empty /><list><item id=\"1\">x</item><item id=\"2\">y</item><item id=\"3\">z</item></list></config>";

    readonly string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");

    public XmlTests() => File.WriteAllText(file, Config);

    static readonly string[] Servers = { "config", "server" };
    static readonly string[] Items = { "config", "list", "item" };

    [Fact]
    public void ReadsElementsAndAttributesAlongAPath()
    {
        // Where several elements match, the expected values come from the last one, "two" and "b".
        // An empty element, an empty attribute or a missing path all give null.
        Assert.Equal("two", XLinq.SearchValueInNode(Servers, file));
        Assert.Null(XLinq.SearchValueInNode(new[] { "config", "empty" }, XDocument.Parse(Config)));
        Assert.Null(XLinq.SearchValueInNode(new List<string> { "config", "nothing" }, file));
        Assert.Equal("b", XLinq.SearchValueInAttribute(Servers, "name", file));
        Assert.Null(XLinq.SearchValueInAttribute(Servers, "port", XDocument.Parse(Config)));
        // Child element names in document order, duplicates kept.
        Assert.Equal(new[] { "server", "server", "empty", "list" }, XLinq.GetNodesName(new[] { "config" }, file));
        Assert.Equal(new[] { "x", "y", "z" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));

        File.WriteAllText(file, "<a><!--note--><b />text<c /></a>");
        // Comments and text nodes are skipped, and only elements are named.
        Assert.Equal(new[] { "b", "c" }, XLinq.GetNodesName(new[] { "a" }, file));
        Assert.Equal(new[] { "b", "c" }, XLinq.GetNodesName(new[] { "a" }, XDocument.Load(file)));
        Assert.Equal(new[] { "b", "c" }, XLinq.GetNodesName(new List<string> { "a" }, file));
        Assert.Equal(new[] { "b", "c" }, XLinq.GetNodesName(new List<string> { "a" }, XDocument.Load(file)));
    }

    [Fact]
    public void SetsTextAndAttributesInFileAndDocument()
    {
        // Both servers change, so setting applies to every element on the path, and the file is
        // saved.
        XLinq.SetValueInNode(Servers, "three", file);
        XLinq.SetValueInAttribute(Items, "id", "9", file);
        XDocument saved = XDocument.Load(file);
        Assert.Equal(new[] { "three", "three" }, saved.Root.Elements("server").Select(e => e.Value));
        Assert.All(XLinq.ReturnNodes(Items, saved), e => Assert.Equal("9", e.Attribute("id").Value));

        XDocument doc = XDocument.Parse(Config);
        // The XDocument overload edits in place and returns the same instance.
        Assert.Same(doc, XLinq.SetValueInNode(new List<string> { "config", "empty" }, "full", doc));
        XLinq.SetValueInAttribute(Servers, "port", "2", doc);
        Assert.Equal("full", doc.Root.Element("empty").Value);
        Assert.Equal("2", XLinq.SearchValueInAttribute(Servers, "port", doc));
    }

    [Fact]
    public void RemovesByFirstMatchIndexTextAndAttribute()
    {
        // Without an index the first match goes, leaving y and z. Index 1 then removes z, the
        // second of those.
        XLinq.RemoveNode(Items, file);
        Assert.Equal(new[] { "y", "z" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));
        XLinq.RemoveNode(Items, 1, file);
        Assert.Equal(new[] { "y" }, XLinq.ReturnNodes(Items, file).Select(e => e.Value));

        XDocument doc = XDocument.Parse(Config);
        // Index 5 is past the three items and must leave them all. The value and attribute
        // removals then drop y and the item with id 3.
        XLinq.RemoveNode(Items, 5, doc);
        XLinq.RemoveNodeWithValue(Items, "y", doc);
        XLinq.RemoveNodeWithAttribute(Items, "id", "3", doc);
        Assert.Equal(new[] { "x" }, XLinq.ReturnNodes(Items, doc).Select(e => e.Value));
    }

    // Two defines and another element on one line, a name used as text and as attributes, a value ("1") inside 2021.
    static void DefinesAreSubstitutedAndRestored(Func<string, XDocument> compile, Func<string, string> saveText, Func<XDocument, string> saveDocument)
    {
        string content = "<root><define varName=\"PORT\" value=\"8080\"/><define varName=\"ONE\" value=\"1\"/><empty />\n" +
            "<port>\"PORT\"</port>\n<server port=\"PORT\" count=\"ONE\" />\n<year>2021</year>\n</root>";
        // Quoted names in text and attribute values equal to a define's name take its value, and
        // define elements vanish.
        XDocument doc = compile(content);
        Assert.Equal("8080", doc.Root.Element("port").Value);
        Assert.Equal("8080", doc.Root.Element("server").Attribute("port").Value);
        Assert.NotNull(doc.Root.Element("empty"));
        Assert.Null(doc.Root.Element("define"));

        // Saving from text and from the document must agree and restore the names. 2021 stays as
        // is, although it contains the value of ONE.
        string saved = saveText(doc.ToString());
        Assert.Equal(saved, saveDocument(doc));
        Assert.Contains("<port>\"PORT\"</port>", saved);
        Assert.Contains("<server port=\"PORT\" count=\"ONE\" />", saved);
        Assert.Contains("<year>2021</year>", saved);
        // Compiling the saved text again must rebuild the same document, so the round trip is
        // stable.
        Assert.Equal(doc.ToString(), compile(saved).ToString());
    }

    [Fact]
    public void PreProcessorsDefineIncludeAndRestore()
    {
        var pre = new XmlPreProcessors();
        DefinesAreSubstitutedAndRestored(pre.CompileDefine, pre.SavePreProcessFile, pre.SavePreProcessFile);
        var older = new PreProcess();
        DefinesAreSubstitutedAndRestored(older.CompileDefine, older.SavePreProcessFile, older.SavePreProcessFile);

        string other = file + ".more";
        File.WriteAllText(file, "<part>in</part>");
        File.WriteAllText(other, "<more>on</more>");
        // Each include must be replaced by its file's root element, in the order the includes
        // appear.
        string includes = "<root><include file=\"" + file + "\"/><include file=\"" + other + "\"/></root>";
        foreach (XDocument included in new[] { pre.CompileInclude(includes), older.CompileInclude(includes) })
            Assert.Equal(new[] { "in", "on" }, included.Root.Elements().Select(e => e.Value));
    }
}
