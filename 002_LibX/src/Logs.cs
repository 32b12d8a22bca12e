/*
 * Writes a log entry to a file with a tag chosen by LogMode. Daily mode adds to the existing file,
 * and AtMoment replaces the file's content. The exception overload formats the exception and
 * passes it to the string overload.
 */
#region Required usings

using System;
using System.IO;

#endregion

namespace LibX {
    public class Logs {
        public enum Mode {
            Success,
            Info,
            Warning,
            Error
        }

        public enum Method {
            Daily,
            AtMoment
        }

        public Method LogMethod { get; set; } = Method.Daily;

        public Mode LogMode { get; set; } = Mode.Error;

        /// <summary>
        /// With the defaults Error and Daily, content "disk full" is written as "[ERROR]disk full";
        /// no space separates the tag from the content.
        /// </summary>
        public void GenerateLog(string content, string file) {
            string mode = "";
            if (LogMode == Mode.Success) {
                mode = "[SUCCESS]";
            }

            if (LogMode == Mode.Info) {
                mode = "[INFO]";
            }

            if (LogMode == Mode.Warning) {
                mode = "[WARNING]";
            }

            if (LogMode == Mode.Error) {
                mode = "[ERROR]";
            }

            if (LogMethod == Method.Daily) {
                if (File.Exists(file)) {
                    // The newline goes before the entry, so the first entry in a new file has no
                    // leading blank line.
                    File.AppendAllText(file, Environment.NewLine + mode + content);
                }
                else {
                    File.WriteAllText(file, mode + content);
                }
            }
            else if (LogMethod == Method.AtMoment) {
                // Each call replaces the whole file, so only the latest entry is kept.
                File.WriteAllText(file, mode + content);
            }
        }

        public void GenerateLog(Exception ex, string file) {
            // The leading newline leaves the tag alone on its own line. A null TargetSite
            // concatenates as an empty string, which leaves an empty line.
            GenerateLog(Environment.NewLine + ex.TargetSite?.ToString() + Environment.NewLine +
                        ex.Message + Environment.NewLine + ex.Source, file);
        }
    }
}
