/*
 * Builds a console command table from the road strings that Crypt and SqlQuery return, printing
 * each road, then reads standard input line by line until it ends. A line's first word selects a
 * road. The road's public static method is found by reflection, the remaining words are converted
 * to its parameter types, and the method's return value, or the message of the exception it threw,
 * is printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Uni_Launcher_Server_SQL;

namespace Uni_Launcher_Server_Main
{
    /// <summary>
    /// Point d'entrée : affiche les routes des commandes puis exécute chaque ligne tapée.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Une route s'écrit "nom => Methode(type parametre, ...);", parfois suivie d'une marque.
        /// </summary>
        private static readonly Regex RoadRegex = new Regex(@"^(\w+) => (\w+)\(");

        [STAThread]
        public static void Main()
        {
            List<(Type Class, string Name, string Method, string Line)> roads = new List<(Type, string, string, string)>();

            foreach ((Type type, string commands) in new[] { (typeof(Crypt), Crypt.ReturnRoadsCommands()), (typeof(SqlQuery), SqlQuery.ReturnRoadsCommands()) })
            {
                // Roads are split on ';', which drops the terminator, so it is added back and the
                // stored and printed line matches the road as written.
                foreach (string road in commands.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string entry = road.Trim() + ";";
                    Match match = RoadRegex.Match(entry);
                    roads.Add((type, match.Groups[1].Value, match.Groups[2].Value, entry));
                    Console.WriteLine(entry);
                }
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                // When no road has that name, FirstOrDefault yields the default tuple, whose Line
                // is null.
                var found = roads.FirstOrDefault(r => r.Name == words[0]);
                if (found.Line == null)
                {
                    Console.WriteLine("Commande inconnue : " + words[0]);
                    continue;
                }

                // A road can name a method its class does not expose as public static, so that
                // case is reported apart from an unknown word.
                MethodInfo method = found.Class.GetMethod(found.Method, BindingFlags.Public | BindingFlags.Static);
                if (method == null)
                {
                    Console.WriteLine("Commande non disponible : " + words[0]);
                    continue;
                }

                // Les mots suivants sont les arguments ; un paramètre avec valeur par défaut peut manquer.
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                try
                {
                    // Too many words, or fewer than the parameters without defaults, reuse the
                    // FormatException path to reprint the road. For example,
                    // "connectToUniLauncher" alone gives 0 arguments against 3 required ones.
                    if (words.Length - 1 > parameters.Length || words.Length - 1 < parameters.Count(p => !p.HasDefaultValue))
                        throw new FormatException();

                    // Words map to parameters by position, and missing trailing ones take their
                    // declared default. A word such as "maybe" for a bool parameter makes
                    // ChangeType throw FormatException, which also reprints the road.
                    for (int i = 0; i < parameters.Length; i++)
                        args[i] = i < words.Length - 1 ? Convert.ChangeType(words[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture) : parameters[i].DefaultValue;
                }
                catch (FormatException)
                {
                    Console.WriteLine(found.Line);
                    continue;
                }

                try
                {
                    Console.WriteLine(method.Invoke(null, args));
                }
                catch (TargetInvocationException ex)
                {
                    // Exceptions thrown by the command arrive wrapped, so only the inner message
                    // is shown and the loop goes on.
                    Console.WriteLine(ex.InnerException.Message);
                }
            }
        }
    }
}
