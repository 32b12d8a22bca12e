/*
 * Runs Program.Main with console input and output swapped for strings, and checks that the roads
 * come first, then one answer per input line. Main returns once the input string is used up, since
 * ReadLine then gives null.
 */
using System;
using System.IO;
using Uni_Launcher_Server_Main;
using Xunit;

// Console, the dialogs and the servers are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    public static string Run(string input)
    {
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        var output = new StringWriter();
        try
        {
            // The original streams are restored in finally, so a failing Main cannot leave later
            // tests with a redirected console.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            Program.Main();
        }
        finally
        {
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
        }
        return output.ToString();
    }

    [Fact]
    public void PrintsTheRoadsAndAnswersEachLine()
    {
        // An unknown word, a road whose method is missing, too few arguments, and "maybe" that is
        // no bool. The last two reprint the road, and the final empty string follows the trailing
        // newline.
        string[] lines = Run("nonsense\ncheckingModules a b false\nconnectToUniLauncher\nconnectToUniLauncher a b maybe\n")
            .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

        string road = "connectToUniLauncher => Connecting(string email, string password, bool saveProfile);";
        Assert.Equal(new[]
        {
            "crypt => CryptAccess();",
            road,
            "checkingModules => CheckModules(string email, string password, bool saveProfile) marked;",
            "Commande inconnue : nonsense",
            "Commande non disponible : checkingModules",
            road,
            road,
            ""
        }, lines);
    }
}
