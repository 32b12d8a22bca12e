/*
 * Downloads update packets for a product from a web server laid out as BaseUrl/ProductName/...,
 * and installs them into a local directory. Two server documents are cached in fields. One is
 * version.xml, parsed into an XDocument that GetSubProducts and GetVersions read in matching index
 * order. The other is the appPacket.php text, which GetPackets and GetPacketSize scan with regular
 * expressions. DownloadPacket fetches a zip into the temp directory while updating a progress
 * percentage, and CopyPacket or InstallPacket then extract it and copy the result into a target
 * directory. The methods catch their failures and report them as false, null, 0 or an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using LibX.FileOperation;

namespace LibX {
    public class AppPacket {
        #region Properties

        /// <summary>
        /// Starts empty rather than null, so the ProductName check in the download methods passes
        /// even before a name is set.
        /// </summary>
        private string _productName = "";
        /// <summary>
        /// Reset to 0 when each DownloadPacket call starts and set to 100 when it finishes; values
        /// in between come from the bytes already on disk.
        /// </summary>
        private int _downloadPacketPercentage;
        /// <summary>
        /// The empty string means "not fetched yet" to GetPackets and GetPacketSize, and it stays
        /// empty when a fetch fails.
        /// </summary>
        private string _webPage = "";
        /// <summary>
        /// Stays null until GetAppPacketVersion succeeds, and GetVersions and GetSubProducts take
        /// null as the signal to fetch it.
        /// </summary>
        private XDocument _appPacketVersion;

        public string BaseUrl { get; set; }

        public string ProductName {
            get => _productName;
            set {
                // Values are stored lowercased, so "Server" and "server" give the same URL path
                // segment.
                if (value.ToLower() != _productName) {
                    _productName = value.ToLower();
                }
            }
        }

        public string WebPage => _webPage;

        /// <summary>
        /// Reading this before GetAppPacketVersion has succeeded dereferences a null document and
        /// throws NullReferenceException.
        /// </summary>
        public string AppPacketVersion => _appPacketVersion.ToString();

        public int DownloadPacketPercentage => _downloadPacketPercentage;

        #endregion

        #region Functions

        public bool GetAppPacketWebPage() {
            // The request goes ahead when either BaseUrl or ProductName is non-null; a null
            // BaseUrl then throws at EndsWith and the catch returns false.
            if (BaseUrl != null || ProductName != null) {
                try {
                    WebClient webClient = new WebClient();
                    // The slash check keeps exactly one separator: base "a/b/" or "a/b" with
                    // ProductName "server" both give "a/b/server/appPacket.php".
                    if (BaseUrl.EndsWith("/")) {
                        _webPage = webClient.DownloadString(BaseUrl + ProductName + "/appPacket.php");
                    }
                    else {
                        _webPage = webClient.DownloadString(BaseUrl + "/" + ProductName + "/appPacket.php");
                    }

                    return true;
                }
                catch {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads BaseUrl/ProductName/subProductName/version.txt as text; for example, sub-product
        /// "client" and version "1.2" read "client/1.2.txt" under the product folder. Any download
        /// error gives null.
        /// </summary>
        public string GetChangelog(string subProductName, string version) {
            if (BaseUrl != null || ProductName != null) {
                try {
                    WebClient webClient = new WebClient();
                    if (BaseUrl.EndsWith("/")) {
                        return webClient.DownloadString(
                            BaseUrl + ProductName + "/" + subProductName + "/" + version + ".txt");
                    }

                    return webClient.DownloadString(
                        BaseUrl + "/" + ProductName + "/" + subProductName + "/" + version + ".txt");
                }
                catch {
                    return null;
                }
            }

            return null;
        }

        public bool DownloadChangelog(string subProductName, string version, string destFilePath) {
            if (BaseUrl != null || ProductName != null) {
                try {
                    // A failed download arrives here as null, so false is returned before any file
                    // is written.
                    var webPage = GetChangelog(subProductName, version);
                    if (webPage == null) {
                        return false;
                    }

                    // Creates or overwrites destFilePath; a missing directory throws, and the
                    // catch reports it as false.
                    File.WriteAllText(destFilePath, webPage);

                    return true;
                }
                catch {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The cache is assigned only after Parse succeeds, so a download error or malformed XML
        /// returns false and keeps the previous document.
        /// </summary>
        public bool GetAppPacketVersion() {
            if (BaseUrl != null || ProductName != null) {
                try {
                    WebClient webClient = new WebClient();
                    if (BaseUrl.EndsWith("/")) {
                        _appPacketVersion =
                            XDocument.Parse(webClient.DownloadString(BaseUrl + ProductName + "/version.xml"));
                    }
                    else {
                        _appPacketVersion = XDocument.Parse(webClient.DownloadString(BaseUrl + "/" + ProductName +
                                                                                     "/version.xml"));
                    }

                    return true;
                }
                catch {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the value of each node listed under AppPacket, in the order GetSubProducts
        /// returns the names, so the two lists line up by index.
        /// </summary>
        public List<string> GetVersions(bool earseCache = false) {
            try {
                // The non-short-circuit | evaluates both sides. The fetch result is not checked,
                // and any exception from reading the document below becomes an empty list.
                if (_appPacketVersion == null | earseCache) {
                    GetAppPacketVersion();
                }

                List<string> nodesName = Xml.XLinq.GetNodesName(new[] {"AppPacket"}, _appPacketVersion);
                List<string> subProducts = new List<string>();
                foreach (var node in nodesName) {
                    subProducts.Add(Xml.XLinq.SearchValueInNode(new[] {"AppPacket", node}, _appPacketVersion));
                }

                return subProducts;
            }
            catch {
                return new List<string>();
            }
        }

        public string GetLastVersion(string subProductName, bool earseCache = false) {
            try {
                // Locates subProductName in GetSubProducts and reads the same position in
                // GetVersions; sub-products [client, server] with versions [1.0, 2.3] give "2.3"
                // for "server". An absent name runs the index past the list, which throws and
                // returns null.
                int index = 0;
                var subProducts = GetSubProducts();
                while (subProducts[index] != subProductName) {
                    index++;
                }

                // earseCache applies only here, after the index has already been taken from the
                // cached name list.
                return GetVersions(earseCache)[index];
            }
            catch {
                return null;
            }
        }

        public List<string> GetSubProducts(bool earseCache = false) {
            try {
                if (_appPacketVersion == null | earseCache) {
                    GetAppPacketVersion();
                }

                return Xml.XLinq.GetNodesName(new[] {"AppPacket"}, _appPacketVersion);
            }
            catch {
                return new List<string>();
            }
        }

        /// <summary>
        /// Lists the .zip packet names listed in the cached web page for one sub-product, without
        /// their extension.
        /// </summary>
        public List<string> GetPackets(string subProductName, bool earseCache = false) {
            try {
                if (_webPage == "" | earseCache) {
                    GetAppPacketWebPage();
                }

                var packetsName = new List<string>();

                // Each match is an element "<sub name>...</sub name>" whose text runs up to the
                // next "<".
                Regex r = new Regex("(\\<" + subProductName + " name[^\\<]+\\</" + subProductName + " name>)");
                var matches = r.Matches(_webPage);
                if (matches.Count != 0) {
                    var pNames = matches.Cast<Match>().Select(match => match.Value).ToArray();
                    foreach (var pName in pNames) {
                        // Splitting on both tags leaves just the inner text; "<server
                        // name>1.2.0.zip</server name>" gives ["1.2.0.zip"].
                        var p = pName.Split(new[] {"<" + subProductName + " name>", "</" + subProductName + " name>"},
                            System.StringSplitOptions.RemoveEmptyEntries);
                        if (p.Length != 0) //if is not empty add to the list
                        {
                            // Only .zip entries are kept. Replace removes every ".zip" in the
                            // string, turning "1.2.0.zip" into "1.2.0".
                            if (new FileInfo(p[0]).Extension == ".zip") {
                                packetsName.Add(p[0].Replace(new FileInfo(p[0]).Extension, ""));
                            }
                        }
                    }
                }

                return packetsName;
            }
            catch {
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the size listed for one packet, relying on the size elements appearing in the
        /// same order as the name elements.
        /// </summary>
        public long GetPacketSize(string subProductName, string packetName, bool earseCache = false) {
            try {
                if (_webPage == "" | earseCache) {
                    GetAppPacketWebPage();
                }

                long size = 0;

                Regex r = new Regex("(\\<" + subProductName + " name[^\\<]+\\</" + subProductName + " name>)");
                var matches = r.Matches(_webPage);
                Regex sizeRegex = new Regex("(\\<" + subProductName + " size[^\\<]+\\</" + subProductName + " size>)");
                var sizeMatches = sizeRegex.Matches(_webPage);
                if (matches.Count != 0) {
                    int i = 0;
                    bool found = false;
                    var pNames = matches.Cast<Match>().Select(match => match.Value).ToArray();
                    foreach (var pName in pNames) {
                        var p = pName.Split(new[] {"<" + subProductName + " name>", "</" + subProductName + " name>"},
                            System.StringSplitOptions.RemoveEmptyEntries);
                        if (p.Length != 0)
                        {
                            // i counts the non-empty names up to and including the match, so i - 1
                            // is its position: with names a.zip and b.zip and sizes 100 and 200,
                            // packet "b" gives i = 2 and size 200.
                            i++;
                            if (p[0].Replace(new FileInfo(p[0]).Extension, "") == packetName
                                && new FileInfo(p[0]).Extension == ".zip") //if package name match
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    var pSizes = sizeMatches.Cast<Match>().Select(match => match.Value).ToArray();
                    // With no match, i holds the count of names and a size is still read, but
                    // found stays false and 0 is returned. With i = 0, or fewer size entries than
                    // i, the index throws and the catch returns 0.
                    var pSize = pSizes[i - 1].Split(new[] {"<" + subProductName + " size>", "</" + subProductName +
                                                                                            " size>"},
                        System.StringSplitOptions.RemoveEmptyEntries);

                    if (found && pSize.Length != 0) {
                        // Text that is not a whole number makes long.Parse throw, and the catch
                        // returns 0.
                        size = long.Parse(pSize[0]);
                    }
                }

                return size;
            }
            catch {
                return 0;
            }
        }

        /// <summary>
        /// Returns the path of the downloaded zip, or null on any failure.
        /// </summary>
        public string DownloadPacket(string subProductName, string packetName) {
            if (BaseUrl != null || ProductName != null) {
                try {
                    WebClient webClient = new WebClient();
                    // GetTempFileName creates an empty .tmp file; ChangeExtension only names a
                    // sibling .zip path, which the download writes. Placing the zip in the temp
                    // directory is what CopyPacket and InstallPacket rely on when they extract
                    // next to the packet.
                    var tempPath = Path.GetTempFileName();
                    tempPath = Path.ChangeExtension(tempPath, "zip");
                    // Taken before the download starts, because it is the divisor for the progress
                    // percentage.
                    long size = GetPacketSize(subProductName, packetName);
                    Task download;
                    if (BaseUrl.EndsWith("/")) {
                        download = webClient.DownloadFileTaskAsync(
                            BaseUrl + ProductName + "/" + subProductName + "/" + packetName + ".zip", tempPath);
                    }
                    else {
                        download = webClient.DownloadFileTaskAsync(
                            BaseUrl + "/" + ProductName + "/" + subProductName + "/" + packetName + ".zip", tempPath);
                    }

                    _downloadPacketPercentage = 0;
                    // Polls every 10 ms: with size 2000 and 500 bytes written, the percentage is
                    // 25. A size of 0 makes the long division throw, and the catch returns null.
                    while (!download.IsCompleted) {
                        var fileInfo = new FileInfo(tempPath);
                        _downloadPacketPercentage = (int) ((fileInfo.Length * 100) / size);
                        Thread.Sleep(10);
                    }

                    download.Wait(); //a failed download throws here
                    _downloadPacketPercentage = 100;

                    return tempPath;
                }
                catch {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the sub-product's version value as the packet name, so version "2.3" downloads
        /// "sub/2.3.zip".
        /// </summary>
        public string DownloadLastPacket(string subProductName, bool earseCache = false) {
            if (BaseUrl != null || ProductName != null) {
                try {
                    int index = 0;
                    var subProducts = GetSubProducts();
                    while (subProducts[index] != subProductName) {
                        index++;
                    }

                    string packetName = GetVersions(earseCache)[index];

                    return DownloadPacket(subProductName, packetName);
                }
                catch {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Extracts the packet and copies the folder named after version into destDir. It depends
        /// on the packet lying in the temp directory and holding a top-level folder with that name,
        /// because outputServer is the temp path plus version.
        /// </summary>
        public bool CopyPacket(string packetPath, string destDir, string version) {
            try {
                // GetTempPath ends with a separator, so this appends version directly as a folder
                // name.
                var outputServer = Path.GetTempPath() + version;
                // Clears a previous extraction so ExtractToDirectory does not fail on files that
                // already exist.
                if (Directory.Exists(outputServer)) {
                    foreach (var file in Directory.GetFiles(outputServer, "*.*", SearchOption.AllDirectories)) {
                        File.Delete(file);
                    }

                    var leftoverDirs = Directory.GetDirectories(outputServer, "*.*", SearchOption.AllDirectories)
                            .ToList();
                    // Directory.Delete without recursion fails on a non-empty directory. The
                    // reversal removes nested directories first, relying on subdirectories being
                    // listed after their parents.
                    leftoverDirs.Reverse();
                    foreach (var leftoverDir in leftoverDirs) {
                        Directory.Delete(leftoverDir);
                    }

                    Directory.Delete(outputServer);
                }

                // Extracts beside the packet rather than into outputServer, so the archive's own
                // top folder has to become outputServer.
                ZipFile.ExtractToDirectory(packetPath, new FileInfo(packetPath).DirectoryName);

                DirectoryCopy dirCopy = new DirectoryCopy();
                dirCopy.CopyDirectory(outputServer, destDir, true, true);

                return true;
            }
            catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Replaces the contents of destDir with the extracted version folder, sparing old files
        /// whose names match a line of the packet's fileExceptions.txt.
        /// </summary>
        public bool InstallPacket(string packetPath, string destDir, string version) {
            try {
                // The old layout is captured before extraction so that only what existed before is
                // removed.
                var currentServerFiles = Directory.GetFiles(destDir, "*.*", SearchOption.AllDirectories);

                var currentServerDirs = Directory.GetDirectories(destDir, "*.*", SearchOption.AllDirectories)
                        .ToList();
                currentServerDirs.Reverse();

                var outputServer = Path.GetTempPath() + version;
                if (Directory.Exists(outputServer)) {
                    foreach (var file in Directory.GetFiles(outputServer, "*.*", SearchOption.AllDirectories)) {
                        File.Delete(file);
                    }

                    var leftoverDirs = Directory.GetDirectories(outputServer, "*.*", SearchOption.AllDirectories)
                            .ToList();
                    leftoverDirs.Reverse();
                    foreach (var leftoverDir in leftoverDirs) {
                        Directory.Delete(leftoverDir);
                    }

                    Directory.Delete(outputServer);
                }

                ZipFile.ExtractToDirectory(packetPath, new FileInfo(packetPath).DirectoryName);

                string[] fileExceptions = new string[0];
                // The path uses a backslash separator. Each line is a substring tested against old
                // file names.
                if (File.Exists(outputServer + "\\fileExceptions.txt")) {
                    fileExceptions = File.ReadAllLines(outputServer + "\\fileExceptions.txt");
                }

                //Delete the old files, except the ones in fileExceptions.txt
                var outputServerFiles = Directory.GetFiles(outputServer, "*.*", SearchOption.AllDirectories);
                // The second check deletes unmatched names too, so every old file whose name
                // contains none of the lines is deleted. A line "config" keeps both "config.json"
                // and "appconfig.ini", and an empty line matches every name and keeps all files.
                foreach (var file in currentServerFiles) {
                    foreach (var outputFile in outputServerFiles) {
                        if (new FileInfo(outputFile).Name == new FileInfo(file).Name
                            && !fileExceptions.Any(new FileInfo(file).Name
                                .Contains))
                        {
                            File.Delete(file);
                            break;
                        }
                    }

                    if (File.Exists(file)
                        && !fileExceptions.Any(new FileInfo(file).Name
                            .Contains)) //some files donwt match name, but those files also need to be deleted
                    {
                        File.Delete(file);
                    }
                }

                //Delete all the old folders
                var outputServerDirs = Directory.GetDirectories(outputServer, "*.*", SearchOption.AllDirectories)
                        .ToList();
                outputServerDirs.Reverse();
                // Removes only directories with no files directly inside, children first. A
                // directory holding a kept file remains, and one that still holds a subdirectory
                // makes the non-recursive Delete throw, so the method returns false.
                foreach (var currentDir in currentServerDirs) {
                    foreach (var dir in outputServerDirs) {
                        if (new DirectoryInfo(dir).Name == new DirectoryInfo(currentDir).Name
                            && Directory.GetFiles(currentDir).Length == 0) //only if the dir dont have files
                        {
                            Directory.Delete(currentDir);
                            break;
                        }
                    }

                    if (Directory.Exists(currentDir)
                        && Directory.GetFiles(currentDir).Length == 0) //some dirs dont match, but need to be deleted
                    {
                        Directory.Delete(currentDir);
                    }
                }

                DirectoryCopy dirCopy = new DirectoryCopy();
                // Copies only after the old content is gone. The last argument differs from
                // CopyPacket's call.
                dirCopy.CopyDirectory(outputServer, destDir, true, false);

                // Empties the extraction folder but leaves outputServer itself; the cleanup at the
                // start of the next call removes it.
                foreach (var file in Directory.GetFiles(outputServer, "*.*", SearchOption.AllDirectories)) {
                    File.Delete(file);
                }

                var extractedDirs = Directory.GetDirectories(outputServer, "*.*", SearchOption.AllDirectories)
                        .ToList();
                extractedDirs.Reverse();
                foreach (var dir in extractedDirs) {
                    Directory.Delete(dir);
                }

                return true;
            }
            catch (System.Exception) {
                return false;
            }
        }

        #endregion
    }
}
