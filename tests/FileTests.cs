/*
 * Tests the LibX file helpers Logs, Checks, FileOperation, FileCopy and DirectoryCopy inside a
 * fresh random temp folder per test instance. Write creates a file with its parent folders. Tree
 * builds a fixed layout of .txt files holding 1, 2 and 3 bytes, one .log file and an empty folder,
 * which the listing and copy tests then walk.
 */
using System;
using System.IO;
using System.Linq;
using LibX;
using LibX.FileOperation;
using Xunit;

public class FileTests
{
    readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    string Write(string relative, string text = "x")
    {
        string path = Path.Combine(root, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    // tree/a.txt, tree/skip.log, tree/sub/b.txt, tree/sub/deep/c.txt, tree/empty/
    string Tree()
    {
        Write("tree/a.txt", "a");
        Write("tree/skip.log");
        Write("tree/sub/b.txt", "bb");
        Write("tree/sub/deep/c.txt", "ccc");
        // Returns the tree folder itself, taken as the parent of tree/empty.
        return Directory.CreateDirectory(Path.Combine(root, "tree/empty")).Parent.FullName;
    }

    [Fact]
    public void LogsAppendMessagesAndExceptions()
    {
        string log = Path.Combine(root, "log.txt");
        new Logs().GenerateLog("first", log);
        new Logs().GenerateLog("second", log);
        // By default each call appends one line with an [ERROR] prefix, lines joined by the
        // platform newline.
        Assert.Equal("[ERROR]first" + Environment.NewLine + "[ERROR]second", File.ReadAllText(log));

        string exLog = Path.Combine(root, "ex.txt");
        try { File.ReadAllText(Path.Combine(root, "missing")); }
        catch (Exception ex) { new Logs().GenerateLog(ex, exLog); }
        string text = File.ReadAllText(exLog);
        // An exception is logged as the prefix on its own line followed by its text, which names
        // the missing file.
        Assert.StartsWith("[ERROR]" + Environment.NewLine, text);
        Assert.Contains("missing", text);

        // AtMoment replaces the file's content instead of appending, and Info mode switches the
        // prefix.
        new Logs { LogMethod = Logs.Method.AtMoment, LogMode = Logs.Mode.Info }.GenerateLog("third", log);
        Assert.Equal("[INFO]third", File.ReadAllText(log));
    }

    [Fact]
    public void ChecksTellsFolderFromFile()
    {
        Assert.True(Checks.FileOrFolder(root));
        Assert.False(Checks.FileOrFolder(Write("f.txt")));
    }

    [Fact]
    public void FileOperationListsWithPatternAndRecursion()
    {
        string tree = Tree();
        // Without recursion only top-level matches come back. A null pattern lists every file, the
        // .log included.
        Assert.Equal(new[] { "a.txt" }, FileOperation.ListFilesNames(tree, "*.txt").Select(Path.GetFileName));
        Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "skip.log" },
            FileOperation.ListFilesNames(tree, null, true).Select(Path.GetFileName).OrderBy(n => n));
        // Sizes 1, 2 and 3 are the byte counts of a.txt, b.txt and c.txt, sorted because listing
        // order is not asserted.
        Assert.Equal(new long[] { 1, 2, 3 }, FileOperation.ListFilesSizes(tree, "*.txt", true).OrderBy(s => s));

        // Each row's first cell holds a (path, size) tuple. sub has two files, b.txt and
        // deep/c.txt.
        object[,] namesAndSizes = FileOperation.ListFilesNamesAndSizes(Path.Combine(tree, "sub"), null, true);
        Assert.Equal(2, namesAndSizes.GetLength(0));
        var first = ((string, long))namesAndSizes[0, 0];
        Assert.Equal(new FileInfo(first.Item1).Length, first.Item2);

        // The five-dimension result's first cell holds full path, size, name, extension and
        // folder, in that order.
        var info = ((string, long, string, string, string))FileOperation.ListFilesInfo(Path.Combine(tree, "sub/deep"))[0, 0, 0, 0, 0];
        Assert.Equal((Path.Combine(tree, "sub/deep/c.txt"), 3L, "c.txt", ".txt", Path.Combine(tree, "sub/deep")), info);
    }

    [Fact]
    public void FileCopyCopiesFolderAndListWithReplaceAndExceptions()
    {
        string tree = Tree();
        string dest = Path.Combine(root, "dest");
        var copy = new FileCopy();
        // Copies only the top-level files flat, skipping the .log extension, and ends with
        // progress at 100.
        copy.FileDirectoryCopy(tree, dest, false, new[] { ".log" });
        Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(dest).Select(Path.GetFileName));
        Assert.Equal(100, copy.FileCopyProgress);

        // A second copy without replacing throws IOException because the files already exist.
        Assert.Throws<IOException>(() => copy.FileDirectoryCopy(tree, dest));

        File.WriteAllText(Path.Combine(tree, "a.txt"), "new");
        // Each listed file lands flat in dest, whatever its source subfolder, overwriting the
        // existing a.txt.
        copy.FileListCopy(new[] { Path.Combine(tree, "a.txt"), Path.Combine(tree, "sub/b.txt") }, dest, true);
        Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "a.txt")));
        Assert.Equal("bb", File.ReadAllText(Path.Combine(dest, "b.txt")));
        Assert.Equal(100, copy.FileCopyProgress);
    }

    [Fact]
    public void DirectoryCopyKeepsTheTreeWithAndWithoutRoot()
    {
        string tree = Tree();
        string withRoot = Path.Combine(root, "with");
        var copy = new DirectoryCopy();
        // The default copy puts the source folder's own name at the top of the target, keeps empty
        // folders, and reports two progress values, both 100.
        copy.CopyDirectory(tree, withRoot);
        Assert.Equal("ccc", File.ReadAllText(Path.Combine(withRoot, "tree/sub/deep/c.txt")));
        Assert.Equal("a", File.ReadAllText(Path.Combine(withRoot, "tree/a.txt")));
        Assert.True(Directory.Exists(Path.Combine(withRoot, "tree/empty")));
        Assert.Equal(new[] { 100, 100 }, copy.DirectoryCopyProgress);

        string without = Path.Combine(root, "without");
        // Without the root, the tree's contents go straight into the target.
        copy.CopyDirectory(tree, without, false, false, new[] { ".log" });
        Assert.Equal("bb", File.ReadAllText(Path.Combine(without, "sub/b.txt")));
        Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(without).Select(Path.GetFileName));

        File.WriteAllText(Path.Combine(tree, "sub/deep/c.txt"), "new");
        Assert.Throws<IOException>(() => copy.CopyDirectory(tree, without, false, false));
        copy.CopyDirectory(tree, without, true, false);
        Assert.Equal("new", File.ReadAllText(Path.Combine(without, "sub/deep/c.txt")));

        // The source's own name also names one of its parents: tree/sub/tree.
        Write("tree/sub/tree/in/d.txt", "d");
        // Copying tree/sub/tree must give exactly same/tree/in, so the relative path is cut at the
        // source folder itself, not at the first "tree" in its full path.
        string same = Path.Combine(root, "same");
        copy.CopyDirectory(Path.Combine(tree, "sub/tree"), same);
        Assert.Equal("d", File.ReadAllText(Path.Combine(same, "tree/in/d.txt")));
        Assert.Equal(new[] { "tree" }, Directory.GetDirectories(same).Select(Path.GetFileName));
        Assert.Equal(new[] { "in" }, Directory.GetDirectories(Path.Combine(same, "tree")).Select(Path.GetFileName));
    }
}
