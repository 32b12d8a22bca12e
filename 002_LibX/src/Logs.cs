#region Required usings

using System;
using System.IO;

#endregion

namespace LibX {
    public class Logs {
        private enum Mode {
            Success,
            Info,
            Warning,
            Error
        }

        public enum Method {
            Daily,
            AtMoment
        }

        public void GenerateLog(string content, string file) {
            if (Enum.IsDefined(typeof(Method), Method.Daily)) {
                string mode = "";
                if (Enum.IsDefined(typeof(Mode), Mode.Success)) {
                    mode = "[SUCCESS]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Info)) {
                    mode = "[INFO]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Warning)) {
                    mode = "[WARNING]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Error)) {
                    mode = "[ERROR]";
                }

                if (File.Exists(file)) {
                    File.AppendAllText(file, Environment.NewLine + mode + content);
                }
                else {
                    File.WriteAllText(file, mode + content);
                }
            }
            else if (Enum.IsDefined(typeof(Method), Method.AtMoment)) {
                string mode = "";
                if (Enum.IsDefined(typeof(Mode), Mode.Success)) {
                    mode = "[SUCCESS]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Info)) {
                    mode = "[INFO]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Warning)) {
                    mode = "[WARNING]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Error)) {
                    mode = "[ERROR]";
                }

                File.WriteAllText(file, mode + content);
            }
        }

        public void GenerateLog(Exception ex, string file) {
            if (Enum.IsDefined(typeof(Method), Method.Daily)) {
                string mode = "";
                if (Enum.IsDefined(typeof(Mode), Mode.Success)) {
                    mode = "[SUCCESS]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Info)) {
                    mode = "[INFO]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Warning)) {
                    mode = "[WARNING]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Error)) {
                    mode = "[ERROR]";
                }

                string text = Environment.NewLine + ex.TargetSite.ToString() + Environment.NewLine +
                              ex.Message.ToString() + Environment.NewLine + ex.Source.ToString();
                if (File.Exists(file)) {
                    File.AppendAllText(file, Environment.NewLine + mode + text);
                }
                else {
                    File.WriteAllText(file, mode + text);
                }
            }
            else if (Enum.IsDefined(typeof(Method), Method.AtMoment)) {
                string mode = "";
                if (Enum.IsDefined(typeof(Mode), Mode.Success)) {
                    mode = "[SUCCESS]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Info)) {
                    mode = "[INFO]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Warning)) {
                    mode = "[WARNING]";
                }

                if (Enum.IsDefined(typeof(Mode), Mode.Error)) {
                    mode = "[ERROR]";
                }

                string text = Environment.NewLine + ex.TargetSite.ToString() + Environment.NewLine +
                              ex.Message.ToString() + Environment.NewLine + ex.Source.ToString();
                File.WriteAllText(file, mode + text);
            }
        }
    }
}
