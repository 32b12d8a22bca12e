/*
 * Expands self-closing define and include elements in XML-like text before parsing it, and can
 * turn expanded text back into its define form. CompileDefine fills three parallel lists (element
 * text, quoted varName, unquoted value) and substitutes each value for its name. CompileInclude
 * splices each named file's text in place of its element. SavePreProcessFile reads the define
 * lists left by CompileDefine. Percent reports loop progress.
 */
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using System;

namespace LibX.Xml
{
    public class PreProcess
    {
        List<string> Defines { get; set; }
        List<string> DefinesVarNames { get; set; }
        List<string> DefinesValues { get; set; }

        List<string> Includes { get; set; }
        List<string> IncludesContent { get; set; }
        public int Percent { get; set; }

        public XDocument CompileDefine(string content)
        {
            Regex regex;
            MatchCollection MC;
            Defines = new List<string>();
            DefinesValues = new List<string>();
            DefinesVarNames = new List<string>();
            regex = new Regex("\\<" + "define" + "([^)].*?)" + "\\/>");
            MC = regex.Matches(content);
            int count = MC.Count;
            for (int i = 0; i <= count - 1; i++)
            {
                // With 4 matches this gives 0, 25, 50 and 75. It never reaches 100 inside the
                // loop, and count is at least 1 here.
                Percent = (i * 100) / count;
                Defines.Add(MC[i].Value);
                Match VAR = Regex.Match(MC[i].Value, "varName=\"[^\"]*\"");
                // The second match keeps the quotes, so varName="x" yields "x" with its quotes,
                // and the stored names stay quoted.
                VAR = Regex.Match(VAR.Value, "\"[^\"]*\"");

                Match Value = Regex.Match(MC[i].Value, "value=\"[^\"]*\"");
                Value = Regex.Match(Value.Value, "\"[^\"]*\"");

                DefinesVarNames.Add(VAR.Value);
                DefinesValues.Add(Value.Value.Replace("\"", ""));

                content = content.Replace(MC[i].Value, "");
                // With varName="x" value="5", an attribute a="x" becomes a="5". The next line then
                // turns any other quoted "x" into a bare 5.
                content = content.Replace("=" + VAR.Value, "=" + Value.Value);
                content = content.Replace(VAR.Value, Value.Value.Replace("\"", ""));
            }
            return XDocument.Parse(content);
        }
        public XDocument CompileInclude(string content)
        {
            Regex regex;
            MatchCollection MC;
            Includes = new List<string>();
            IncludesContent = new List<string>();
            regex = new Regex("\\<" + "include" + "([^)].*?)" + "\\/>");
            MC = regex.Matches(content);
            int count = MC.Count;
            for (int i = 0; i <= count - 1; i++)
            {
                Percent = (i * 100) / count;
                Includes.Add(MC[i].Value);
                Match File = Regex.Match(MC[i].Value, "file=\"[^\"]*\"");
                File = Regex.Match(File.Value, "\"[^\"]*\"");

                IncludesContent.Add( System.IO.File.ReadAllText(File.Value.Replace("\"", "")));
                // Indexing by i works because each iteration adds exactly one entry.
                content = content.Replace(MC[i].Value, IncludesContent[i]);
            }
            return XDocument.Parse(content);
        }
        public string SavePreProcessFile(string file)
        {
            string content = file;
            string defines = "";
            foreach (string d in this.Defines) { 
                defines += d;
            }

            for (int i = 0; i <= DefinesValues.Count - 1; i++)
            {
                // Reverses the define substitution: a="5" becomes a="x" again. A standalone 5
                // bounded by non-word characters becomes the quoted name.
                content = content.Replace("=\"" + DefinesValues[i] + "\"", "=" + DefinesVarNames[i]);
                content = Regex.Replace(content, "(?<!\\w)" + Regex.Escape(DefinesValues[i]) + "(?!\\w)", match => DefinesVarNames[i]);
            }
            // The stored define elements are prepended so the output can be compiled again.
            return defines + content;
        }
        public string SavePreProcessFile(XDocument xmlFile)
        {
            return SavePreProcessFile(xmlFile.ToString());
        }
    }
}
