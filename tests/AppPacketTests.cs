/*
 * Tests the LibX AppPacket client against a local Python HTTP stub. The class fixture builds a
 * temporary product tree once: a version.xml, zipped packets per sub-product, and a changelog. It
 * then starts the stub on a free loopback port and kills it on dispose, and every test in the
 * class shares that server and tree. The tests cover listing, sizes, downloads, copying and
 * installing, plus the false, null or empty answers when nothing listens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LibX;
using Xunit;

// Starts stubs/packet_server.py on a free loopback port, over data made here, and stops it after.
public class PacketServerFixture : IDisposable
{
    /// <summary>
    /// Random temporary folder created when the fixture is built. It is the root the stub serves.
    /// </summary>
    public readonly string Data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    public readonly string BaseUrl;
    readonly Process server;

    // Each sub-product folder holds its packets VERSION.zip, whose top folder is VERSION, and changelogs VERSION.txt.
    public string Packet(string sub, string version, params (string Name, string Text)[] files)
    {
        // Files are written under src/VERSION and zipped with the base folder included, so every
        // entry starts with VERSION/. For example, server 2.0 gives product/server/2.0.zip holding
        // 2.0/app.dll.
        string source = Path.Combine(Data, "src", version), zip = Path.Combine(Data, "product", sub, version + ".zip");
        foreach (var (name, text) in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(source, name)));
            File.WriteAllText(Path.Combine(source, name), text);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(zip));
        ZipFile.CreateFromDirectory(source, zip, CompressionLevel.Optimal, true);
        return zip;
    }

    public PacketServerFixture()
    {
        Directory.CreateDirectory(Path.Combine(Data, "product"));
        // Lists server before client with their last versions, the order and values
        // ReadsVersionsSubProductsAndChangelog expects back.
        File.WriteAllText(Path.Combine(Data, "product/version.xml"), "<AppPacket><server>2.0</server><client>1.1</client></AppPacket>");
        Packet("client", "1.1", ("client.exe", "c"));
        Packet("server", "1.0", ("app.dll", "old"));
        // fileExceptions.txt names config.ini, the file CopiesAndInstallsAPacket expects the
        // install to leave untouched.
        Packet("server", "2.0", ("app.dll", "new"), ("sub/deep/lib.dll", "lib"), ("fileExceptions.txt", "config.ini"));
        File.WriteAllText(Path.Combine(Data, "product/server/2.0.txt"), "2.0: faster");

        // Binding port 0 lets the system pick a free port. The listener is stopped at once so the
        // stub can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string stub = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries folder until a parent holds stubs/packet_server.py.
        // TrimEnd is needed because BaseDirectory ends with a separator, and GetDirectoryName
        // would otherwise only drop that separator.
        while (!File.Exists(Path.Combine(stub, "stubs/packet_server.py")))
            stub = Path.GetDirectoryName(stub.TrimEnd('/'));
        server = Process.Start(new ProcessStartInfo("python3", $"{stub}/stubs/packet_server.py {Data} {port}") { UseShellExecute = false });
        BaseUrl = $"http://127.0.0.1:{port}/";
        // Polls up to 100 times, 100 ms apart (about 10 s), until a TCP connect succeeds, so no
        // test runs before the stub listens.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Close(); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }

    public void Dispose() => server.Kill();
}

public class AppPacketTests : IClassFixture<PacketServerFixture>
{
    readonly PacketServerFixture fixture;
    readonly AppPacket packet;

    public AppPacketTests(PacketServerFixture fixture)
    {
        this.fixture = fixture;
        packet = new AppPacket { BaseUrl = fixture.BaseUrl, ProductName = "Product" };
    }

    [Fact]
    public void ReadsVersionsSubProductsAndChangelog()
    {
        Assert.Equal(new[] { "server", "client" }, packet.GetSubProducts());
        Assert.Equal(new[] { "2.0", "1.1" }, packet.GetVersions());
        Assert.Equal("1.1", packet.GetLastVersion("client"));
        Assert.Null(packet.GetLastVersion("nothing"));

        Assert.Equal("2.0: faster", packet.GetChangelog("server", "2.0"));
        string file = Path.Combine(fixture.Data, "changelog.txt");
        Assert.True(packet.DownloadChangelog("server", "2.0", file));
        Assert.Equal("2.0: faster", File.ReadAllText(file));
    }

    [Fact]
    public void ListsPacketsWithTheirSizes()
    {
        Assert.Equal(new[] { "1.0", "2.0" }, packet.GetPackets("server"));
        Assert.Equal(new FileInfo(Path.Combine(fixture.Data, "product/server/2.0.zip")).Length, packet.GetPacketSize("server", "2.0"));
        Assert.Equal(new FileInfo(Path.Combine(fixture.Data, "product/client/1.1.zip")).Length, packet.GetPacketSize("client", "1.1"));
    }

    [Fact]
    public void DownloadsPackets()
    {
        string path = packet.DownloadPacket("server", "1.0");
        // The percentage is expected to reach 100 once the whole file has arrived.
        Assert.Equal(100, packet.DownloadPacketPercentage);
        Assert.Equal(File.ReadAllBytes(Path.Combine(fixture.Data, "product/server/1.0.zip")), File.ReadAllBytes(path));

        path = packet.DownloadLastPacket("client");
        Assert.Equal(File.ReadAllBytes(Path.Combine(fixture.Data, "product/client/1.1.zip")), File.ReadAllBytes(path));
    }

    [Fact]
    public void DownloadsEndWhenTheServedSizeDiffersFromTheListing()
    {
        // Listing first records the original zip's size. The file is then replaced by 1 << 20 =
        // 1,048,576 zero bytes, so the served size no longer matches the listing.
        packet.GetPackets("client");
        string zip = Path.Combine(fixture.Data, "product/client/1.1.zip");
        byte[] listed = File.ReadAllBytes(zip);
        File.WriteAllBytes(zip, new byte[1 << 20]);
        try
        {
            var downloads = Task.Run(() => new[] { packet.DownloadPacket("client", "1.1"), packet.DownloadLastPacket("client") });
            // The 30 s bound keeps a download that never ends from hanging the run. Both files
            // must hold the full served 1 MiB, not the listed size.
            Assert.True(downloads.Wait(30000));
            Assert.All(downloads.Result, path => Assert.Equal(1 << 20, new FileInfo(path).Length));
        }
        finally { File.WriteAllBytes(zip, listed); }
    }

    [Fact]
    public void CopiesAndInstallsAPacket()
    {
        string copy = Path.Combine(fixture.Data, "copy");
        Assert.True(packet.CopyPacket(packet.DownloadPacket("server", "2.0"), copy, "2.0"));
        Assert.Equal("lib", File.ReadAllText(Path.Combine(copy, "2.0/sub/deep/lib.dll")));

        string install = Path.Combine(fixture.Data, "install");
        // The install folder is pre-filled. The stale app.dll and lib.dll must be overwritten,
        // config.ini kept because fileExceptions.txt lists it, and old.dll, absent from the
        // packet, removed.
        Directory.CreateDirectory(Path.Combine(install, "sub/deep"));
        File.WriteAllText(Path.Combine(install, "app.dll"), "old");
        File.WriteAllText(Path.Combine(install, "old.dll"), "old");
        File.WriteAllText(Path.Combine(install, "config.ini"), "mine");
        File.WriteAllText(Path.Combine(install, "sub/deep/lib.dll"), "old");

        Assert.True(packet.InstallPacket(packet.DownloadLastPacket("server"), install, "2.0"));
        Assert.Equal("new", File.ReadAllText(Path.Combine(install, "app.dll")));
        Assert.Equal("lib", File.ReadAllText(Path.Combine(install, "sub/deep/lib.dll")));
        Assert.Equal("mine", File.ReadAllText(Path.Combine(install, "config.ini")));
        Assert.False(File.Exists(Path.Combine(install, "old.dll")));
    }

    [Fact]
    public void NothingAnsweringGivesFalseNullOrEmpty()
    {
        // Port 9 on loopback is assumed to have no listener, so every call fails to connect.
        var nowhere = new AppPacket { BaseUrl = "http://127.0.0.1:9", ProductName = "product" };
        Assert.False(nowhere.GetAppPacketVersion());
        Assert.False(nowhere.GetAppPacketWebPage());
        Assert.Empty(nowhere.GetSubProducts());
        Assert.Empty(nowhere.GetPackets("server"));
        Assert.Null(nowhere.GetChangelog("server", "2.0"));
        string changelog = Path.Combine(fixture.Data, "nowhere.txt");
        // A failed changelog download must return false and leave no file behind.
        Assert.False(nowhere.DownloadChangelog("server", "2.0", changelog));
        Assert.False(File.Exists(changelog));
        Assert.Null(nowhere.DownloadPacket("server", "2.0"));
    }
}
