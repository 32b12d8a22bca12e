#region Required usings

using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;

#endregion

namespace LibX.Xml {
    public class XmlPreProcessors {
        private List<string> Defines {
            get;
            set;
        }

        private List<string> DefinesVarNames {
            get;
            set;
        }

        private List<string> DefinesValues {
            get;
            set;
        }

        private List<string> Includes {
            get;
            set;
        }

        private List<string> IncludesContent {
            get;
            set;
        }

        /// <summary>
        ///     The percentage of compilation.
        /// </summary>
        public int Percent {
            get;
            set;
        }

        /// <summary>
        ///     Compile XML preprocess define.
        /// </summary>
        /// <param name="content">XML content</param>
        /// <returns>XDocument</returns>
        public XDocument CompileDefine(string content) {
            Defines = new List<string>();
            DefinesValues = new List<string>();
            DefinesVarNames = new List<string>();
            Regex regex = new Regex("\\<define([^)].*?)\\/>");
            var matches = regex.Matches(content);
            int matchesCount = matches.Count;
            for (int i = 0; i <= matchesCount - 1; i++) {
                // With 3 defines Percent reads 0, 33 and 66; it never reaches 100 here. With no
                // defines the loop and its division are skipped.
                Percent = i * 100 / matchesCount;
                Defines.Add(matches[i].Value);
                var varName = Regex.Match(matches[i].Value, "varName=\"[^\"]*\"");
                varName = Regex.Match(varName.Value, "\"[^\"]*\"");
                var value = Regex.Match(matches[i].Value, "value=\"[^\"]*\"");
                value = Regex.Match(value.Value, "\"[^\"]*\"");
                DefinesVarNames.Add(varName.Value);
                // Names are kept with their quotes and values without them; SavePreProcessFile
                // relies on this, writing the names back quoted.
                DefinesValues.Add(value.Value.Replace("\"", ""));
                content = content.Replace(matches[i].Value, "");
                // A name standing as an attribute value keeps the quotes of the attribute.
                content = content.Replace("=" + varName.Value, "=" + value.Value);
                // Must run after the attribute replacement, or attribute values would lose their
                // quotes. A remaining quoted name such as "W" in text becomes the bare value 80.
                content = content.Replace(varName.Value, value.Value.Replace("\"", ""));
            }

            // Throws XmlException if the substituted text is not well-formed.
            return XDocument.Parse(content);
        }

        /// <summary>
        ///     Compile XML preprocess include.
        /// </summary>
        /// <param name="content">XML content</param>
        /// <returns>XDocument</returns>
        public XDocument CompileInclude(string content) {
            Includes = new List<string>();
            IncludesContent = new List<string>();
            // Matches are collected before substitution, so included text is inserted verbatim and
            // not scanned for further includes. File paths are resolved from the current working
            // directory.
            Regex regex = new Regex("\\<include([^)].*?)\\/>");
            var matches = regex.Matches(content);
            int matchesCount = matches.Count;
            for (int i = 0; i <= matchesCount - 1; i++) {
                Percent = i * 100 / matchesCount;
                Includes.Add(matches[i].Value);
                var filePath = Regex.Match(matches[i].Value, "file=\"[^\"]*\"");
                filePath = Regex.Match(filePath.Value, "\"[^\"]*\"");
                var filePathSingle = filePath.Value.Split(new[] {"\""}, System.StringSplitOptions.RemoveEmptyEntries);
                // A missing include file throws out of this method.
                var includeFileContent = File.ReadAllText(filePathSingle[0]);
                content = content.Replace(matches[i].Value, includeFileContent);
            }

            return XDocument.Parse(content);
        }

        /// <summary>
        ///     Restore the define variable names in the XML content, with the defines put back in front.
        /// </summary>
        /// <param name="file">XML content</param>
        /// <returns>content string</returns>
        public string SavePreProcessFile(string file) {
            // CompileDefine must have run first, or Defines is null and the loop throws.
            string content = file;
            string definesToAdd = "";
            foreach (var define in Defines) {
                definesToAdd += define;
            }

            int length = DefinesValues.Count - 1;
            for (int i = 0; i <= length; i++) {
                // A value is restored as a whole attribute value or as a whole word, never inside a
                // longer number or name.
                content = content.Replace("=\"" + DefinesValues[i] + "\"", "=" + DefinesVarNames[i]);
                // The evaluator keeps a '$' in a name from being read as a substitution pattern.
                // It runs inside this call, so it sees the current i. Any occurrence of the value
                // is turned back, including ones that did not come from a define.
                content = Regex.Replace(content, "(?<!\\w)" + Regex.Escape(DefinesValues[i]) + "(?!\\w)", match => DefinesVarNames[i]);
            }

            return definesToAdd + content;
        }

        /// <summary>
        ///     Restore the define variable names in the XML document, with the defines put back in front.
        /// </summary>
        /// <param name="xmlFile">XML file</param>
        /// <returns>content string</returns>
        public string SavePreProcessFile(XDocument xmlFile) {
            return SavePreProcessFile(xmlFile.ToString());
        }
    }
}
