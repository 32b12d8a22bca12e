/*
 * Reads, edits and removes elements and attributes in XML documents with LINQ to XML, finding them
 * by a path of element names that starts at the root. Each operation comes in overloads that take
 * the path as a string array or a List<string>. They take the document either as a file path or as
 * an XDocument. A file path is loaded and, for edits, saved back to the same path; an XDocument is
 * changed in place and returned. Every path overload walks the path the same way: the first name
 * selects the root element, and each later name selects the children with that name under all
 * current matches. The resulting sequence is then read, updated, filtered or returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
namespace LibX.Xml
{
    /// <summary>
    /// Holds only static methods and no state, so calls share nothing except the XDocument a caller
    /// passes to several of them.
    /// </summary>
    public class XLinq
    {

        

        /// <summary>
        /// Value joins the text of every descendant text node, so for
        /// &lt;a&gt;x&lt;b&gt;y&lt;/b&gt;&lt;/a&gt; it returns "xy". It returns "" rather than null
        /// when the element has no text.
        /// </summary>
        public static string SearchValueInNode(XElement node)
        {
            return node.Value;
        }

        /// <summary>
        /// Loads the file, walks the path and returns the text of the last matching element. It
        /// returns null when nothing matches or when that last match's text is empty. Example: for
        /// &lt;r&gt;&lt;i&gt;1&lt;/i&gt;&lt;i&gt;2&lt;/i&gt;&lt;/r&gt; and path {"r","i"} the
        /// result is "2".
        /// </summary>
        public static string SearchValueInNode(string[] nodes, string file)
        {
            // "" doubles as the "not found" marker that the check below turns into null.
            string value = "";
            IEnumerable<XElement> search = null;
            // The document is parsed on every call. Callers that read several values from one file
            // can load it once and use the XDocument overload instead.
            XDocument myFile = XDocument.Load(file);
            // The path must hold at least one name. With an empty path, search stays null and the
            // foreach over it throws NullReferenceException.
            foreach (string item in nodes)
            {
                // search is null only before the first name. XDocument.Elements yields at most the
                // root element, so the first name must be the root's own name or nothing matches.
                if(search == null)
                {
                    search = myFile.Elements(item);
                }
                else
                {
                    // Elements(name) on a sequence returns the named children of every element in
                    // it, in document order. A path can therefore fan out: with two <i> under <r>,
                    // {"r","i","v"} collects the <v> children of both.
                    search = search.Elements(item);
                }
            }
            // Each match overwrites value, so only the last element in document order survives.
            // Earlier matches are read but discarded.
            foreach (XElement item in search)
            {
                value = item.Value;
            }
            // An element with empty text and a path with no match both end up here as null, so
            // callers can't tell them apart.
            if(value!="")
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Same last-match lookup as the file overload, but it reads an already loaded document and
        /// never touches disk.
        /// </summary>
        public static string SearchValueInNode(string[] nodes, XDocument file)
        {
            string value = "";
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = file.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// List&lt;string&gt; form of the file lookup. The steps and results are the same as for
        /// the array form.
        /// </summary>
        public static string SearchValueInNode(List<string> nodes, string file)
        {
            string value = "";
            IEnumerable<XElement> search = null;
            XDocument myFile = XDocument.Load(file);
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = myFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory lookup. It leaves the document unchanged.
        /// </summary>
        public static string SearchValueInNode(List<string> nodes, XDocument file)
        {
            string value = "";
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = file.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Returns the attribute's value or null when the element lacks it. Unlike the path
        /// overloads, a present but empty attribute comes back as "" rather than null.
        /// </summary>
        public static string SearchValueInAttribute(XElement node, string attribute)
        {
            // The null check guards the second Attribute call, whose Value would throw on a
            // missing attribute.
            if(node.Attribute(attribute) != null)
            {
                return node.Attribute(attribute).Value;
            }
            return null;
        }

        /// <summary>
        /// Loads the file, walks the path and returns the named attribute of the last matching
        /// element. It returns null when nothing matches or that value is "".
        /// </summary>
        public static string SearchValueInAttribute(string[] nodes,string attribute, string file)
        {
            string value = "";
            XDocument myFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = myFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                // Each matched element must carry the attribute. Attribute returns null for a
                // missing one, so the Value read throws NullReferenceException. As with text, the
                // last match in document order wins.
                value = item.Attribute(attribute).Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;

        }

        /// <summary>
        /// In-memory form of the path attribute lookup. It has the same last-match and
        /// empty-to-null rules and the same need for the attribute on every match.
        /// </summary>
        public static string SearchValueInAttribute(string[] nodes, string attribute, XDocument file)
        {
            string value = "";
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = file.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Attribute(attribute).Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;

        }

        /// <summary>
        /// List&lt;string&gt; form of the file attribute lookup.
        /// </summary>
        public static string SearchValueInAttribute(List<string> nodes, string attribute, string file)
        {
            string value = "";
            XDocument myFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = myFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Attribute(attribute).Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;

        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory attribute lookup.
        /// </summary>
        public static string SearchValueInAttribute(List<string> nodes, string attribute, XDocument file)
        {
            string value = "";
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = file.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                value = item.Attribute(attribute).Value;
            }
            if (value != "")
            {
                return value;
            }
            return null;

        }

        /// <summary>
        /// Lists the names of the child elements of every element at the path, in document order.
        /// Children of different matches are appended into one list, so names can repeat.
        /// Name.ToString() gives "{namespace}local" for namespaced elements.
        /// </summary>
        public static List<string> GetNodesName(string[] nodes, string file)
        {
            // A path with no match still yields an empty list, since Elements on an empty sequence
            // is empty.
            List<string> nNodes = new List<string>();
            XDocument myfile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if(search==null)
                {
                    search = myfile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            // Elements() skips the text and comments beside the child elements.
            foreach (XElement item in search.Elements())
            {
                // Example: matches <p><a/><b/></p> and <p><a/></p> give ["a","b","a"].
                nNodes.Add(item.Name.ToString());
            }
            if(nNodes!=null)
            {
                return nNodes;
            }
            return null;
        }

        /// <summary>
        /// Same child-name listing as the file overload, read from a loaded document.
        /// </summary>
        public static List<string> GetNodesName(string[] nodes, XDocument xmlFile)
        {
            List<string> nNodes = new List<string>();
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search.Elements())
            {
                nNodes.Add(item.Name.ToString());
            }
            if (nNodes != null)
            {
                return nNodes;
            }
            return null;
        }
        
        /// <summary>
        /// List&lt;string&gt; form of the file child-name listing.
        /// </summary>
        public static List<string> GetNodesName(List<string> nodes, string file)
        {
            List<string> nNodes = new List<string>();
            XDocument myfile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = myfile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search.Elements())
            {
                nNodes.Add(item.Name.ToString());
            }
            if (nNodes != null)
            {
                return nNodes;
            }
            return null;
        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory child-name listing.
        /// </summary>
        public static List<string> GetNodesName(List<string> nodes, XDocument xmlFile)
        {
            List<string> nNodes = new List<string>();
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search.Elements())
            {
                nNodes.Add(item.Name.ToString());
            }
            if (nNodes != null)
            {
                return nNodes;
            }
            return null;
        }

        /// <summary>
        /// Sets the text of every element at the path to value and saves the file.
        /// XElement.SetValue replaces all of an element's content, so any child elements and text
        /// under a match are lost.
        /// </summary>
        public static void SetValueInNode(string[] nodes,string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                    
                }
            }
            foreach (XElement item in search)
            {
                // Changing a match's content leaves its parent's child list alone, so the lazy
                // query keeps walking the other matches safely.
                item.SetValue(value);
            }
            // Save runs even when nothing matched, so the file is always rewritten in the format
            // XDocument.Save writes, not byte for byte as read.
            xmlFile.Save(file);
        }
        
        /// <summary>
        /// Updates every match in the given document and returns that same instance. Nothing is
        /// written to disk; the caller decides when to save.
        /// </summary>
        public static XDocument SetValueInNode(string[] nodes, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.SetValue(value);
            }
            // Returned for chaining; it is the argument itself, not a copy.
            return xmlFile;
            
        }
        
        /// <summary>
        /// List&lt;string&gt; form of the file text update; it rewrites every match and then saves.
        /// </summary>
        public static void SetValueInNode(List<string> nodes, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                    
                }
            }
            foreach (XElement item in search)
            {
                item.SetValue(value);
            }
            xmlFile.Save(file);
        }
        
        /// <summary>
        /// List&lt;string&gt; form of the in-memory text update.
        /// </summary>
        public static XDocument SetValueInNode(List<string> nodes, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.SetValue(value);
            }
            return xmlFile;
            
        }

        /// <summary>
        /// Sets the named attribute on every matched element and saves the file. The attribute must
        /// already exist on each match.
        /// </summary>
        public static void SetValueInAttribute(string[] nodes,string attribute, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                // Attribute returns null for a missing attribute, so the SetValue call throws on
                // any match without it. In that case the exception leaves the loop before Save and
                // the file is not written.
                item.Attribute(attribute).SetValue(value);
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// In-memory attribute update. Matches already changed before a missing attribute throws
        /// stay changed in the caller's document.
        /// </summary>
        public static XDocument SetValueInAttribute(string[] nodes, string attribute, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Attribute(attribute).SetValue(value);
            }
            return xmlFile;
           
        }

        /// <summary>
        /// List&lt;string&gt; form of the file attribute update.
        /// </summary>
        public static void SetValueInAttribute(List<string> nodes, string attribute, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Attribute(attribute).SetValue(value);
            }
            xmlFile.Save(file);

        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory attribute update.
        /// </summary>
        public static XDocument SetValueInAttribute(List<string> nodes, string attribute, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Attribute(attribute).SetValue(value);
            }
            return xmlFile;

        }

        /// <summary>
        /// Removes only the first element at the path, in document order, then saves. Example: with
        /// three &lt;i&gt; under &lt;r&gt;, {"r","i"} removes the first and keeps two.
        /// </summary>
        public static void RemoveNode(string[] nodes, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                // Remove detaches the element from its parent, and its descendants go with it.
                item.Remove();
                // Leaving at once keeps the lazy query from going on over a tree it has just
                // changed, and limits the removal to one element.
                break;
            }
            // Written back even when no element matched.
            xmlFile.Save(file);
        }

        /// <summary>
        /// Removes the first match from the given document and returns the same instance without
        /// saving.
        /// </summary>
        public static XDocument RemoveNode(string[] nodes,XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Remove();
                break;
            }
            return xmlFile;
        }

        /// <summary>
        /// List&lt;string&gt; form of the file first-match removal.
        /// </summary>
        public static void RemoveNode(List<string> nodes, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Remove();
                break;
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory first-match removal.
        /// </summary>
        public static XDocument RemoveNode(List<string> nodes, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                item.Remove();
                break;
            }
            return xmlFile;
        }

        /// <summary>
        /// Removes the match at a zero-based position in document order, counted across all parents
        /// of the final step. Example: matches A, B, C with index 1 remove B. An index below 0 or
        /// past the last match removes nothing, yet the file is still saved.
        /// </summary>
        public static void RemoveNode(string[] nodes,int index, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            // x counts matches seen so far and advances only for those not removed.
            int x = 0;
            foreach (XElement item in search)
            {
                // The break after the removal means at most one element goes, and the enumeration
                // stops as soon as the tree changes.
                if(x==index)
                {
                    item.Remove();
                    break;
                }
                x++;
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// In-memory form of removal by position. The document is changed in place and returned.
        /// </summary>
        public static XDocument RemoveNode(string[] nodes, int index, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            int x = 0;
            foreach (XElement item in search)
            {
                if(x==index)
                {
                    item.Remove();
                    break;
                }
                x++;
            }
            return xmlFile;
        }

        /// <summary>
        /// List&lt;string&gt; form of the file removal by position.
        /// </summary>
        public static void RemoveNode(List<string> nodes, int index, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            int x = 0;
            foreach (XElement item in search)
            {
                if(x==index)
                {
                    item.Remove();
                    break;
                }
                x++;
            }
            xmlFile.Save(file);
        }
     
        /// <summary>
        /// List&lt;string&gt; form of the in-memory removal by position.
        /// </summary>
        public static XDocument RemoveNode(List<string> nodes, int index, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            int x = 0;
            foreach (XElement item in search)
            {
                if(x==index)
                {
                    item.Remove();
                    break;
                }
                x++;
            }
            return xmlFile;
        }

        /// <summary>
        /// Removes the first element at the path whose full text equals value and saves the file.
        /// The comparison is ordinal and case-sensitive. If no match has that text, nothing is
        /// removed but the file is still rewritten.
        /// </summary>
        public static void RemoveNodeWithValue(string[] nodes, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                // Value includes descendants' text, so <i><b>x</b></i> matches value "x".
                if (item.Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// In-memory removal by text. It removes at most one element and returns the same document.
        /// </summary>
        public static XDocument RemoveNodeWithValue(string[] nodes, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            return xmlFile;
        }

        /// <summary>
        /// List&lt;string&gt; form of the file removal by text.
        /// </summary>
        public static void RemoveNodeWithValue(List<string> nodes, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// List&lt;string&gt; form of the in-memory removal by text.
        /// </summary>
        public static XDocument RemoveNodeWithValue(List<string> nodes, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            return xmlFile;
        }

        /// <summary>
        /// Removes the first element at the path whose named attribute equals value and saves the
        /// file. Every match visited before a hit must carry the attribute.
        /// </summary>
        public static void RemoveNodeWithAttribute(string[] nodes, string attribute, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                // A match without the attribute makes the Value read throw NullReferenceException,
                // so the file is not saved. Matches after the first hit are never read.
                if (item.Attribute(attribute).Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            xmlFile.Save(file);
        }

        /// <summary>
        /// In-memory removal by attribute value. It has the same first-hit and attribute rules and
        /// returns the same document.
        /// </summary>
        public static XDocument RemoveNodeWithAttribute(string[] nodes, string attribute, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Attribute(attribute).Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            return xmlFile;
        }

        /// <summary>
        /// List&lt;string&gt; form of the file removal by attribute value.
        /// </summary>
        public static void RemoveNodeWithAttribute(List<string> nodes, string attribute, string value, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Attribute(attribute).Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            xmlFile.Save(file);
        }
        
        /// <summary>
        /// List&lt;string&gt; form of the in-memory removal by attribute value.
        /// </summary>
        public static XDocument RemoveNodeWithAttribute(List<string> nodes, string attribute, string value, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            foreach (XElement item in search)
            {
                if (item.Attribute(attribute).Value == value)
                {
                    item.Remove();
                    break;
                }
            }
            return xmlFile;
        }

        /// <summary>
        /// Loads the file and returns the matches as a list. The elements stay attached to the
        /// loaded document, so changing them does not touch the file until something saves that
        /// document.
        /// </summary>
        public static List<XElement> ReturnNodes(string[] nodes, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            // ToList runs the query now, so the list is fixed even if the tree changes later. It
            // is empty when nothing matches.
            return search.ToList();
        }

        /// <summary>
        /// Returns the matches in a loaded document as a list. The elements are live nodes of the
        /// caller's document, not copies, so edits to them change that document.
        /// </summary>
        public static List<XElement> ReturnNodes(string[] nodes, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            return search.ToList();
        }

        /// <summary>
        /// Returns the lazy query itself. It is evaluated each time the caller enumerates it,
        /// against the loaded document as it is then.
        /// </summary>
        public static IEnumerable<XElement> ReturnNodesEnum(string[] nodes, string file)
        {
            XDocument xmlFile = XDocument.Load(file);
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            // Each enumeration walks the path again. Removing elements while enumerating this
            // result can end the walk early.
            return search;
        }

        /// <summary>
        /// In-memory lazy form. Results follow any later changes to the caller's document.
        /// </summary>
        public static IEnumerable<XElement> ReturnNodesEnum(string[] nodes, XDocument xmlFile)
        {
            IEnumerable<XElement> search = null;
            foreach (string item in nodes)
            {
                if (search == null)
                {
                    search = xmlFile.Elements(item);
                }
                else
                {
                    search = search.Elements(item);
                }
            }
            // Only the empty path fails here: it returns null instead of a sequence.
            return search;
        }

    } 
}
