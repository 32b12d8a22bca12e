/*
 * Tests Crypt.CryptAccess, which asks for its source and target paths through dialogs, and the
 * AesCrypto class it relies on. A bash script run through xdotool types an answer into each new
 * dialog window while CryptAccess blocks on it. The target is then decrypted with the test's own
 * key and IV to prove the round trip.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LibX.Security;
using Uni_Launcher_Server_Main;
using Xunit;

public class CryptTests
{
    /// <summary>
    /// The key is a SHA-256 hash, so exactly 32 bytes. Decryption succeeds only if key, IV and mode
    /// match those used to encrypt.
    /// </summary>
    static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("REPLACE_WITH_KEY_PASSPHRASE"));
    static readonly byte[] IV = Encoding.UTF8.GetBytes("REPLACE_WITH_IV!");

    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    // Answers each new dialog of Crypt in turn, found by its title, as a person would with the keyboard (needs Xvfb
    // and xdotool). A closed dialog's window may stay mapped until the next dialog runs: it is answered only once.
    static Task Answer(params string[] keys)
    {
        // seen accumulates answered window ids joined by '|', so grep -vxE skips them. Each answer
        // waits up to 300 × 0.2 s = 60 s for a fresh window, else the script exits 1.
        const string script = @"seen=0
for k in ""$@""; do
  for i in $(seq 300); do
    id=$(xdotool search --onlyvisible --name '^Uni-Launcher Server$' | grep -vxE ""$seen"" | head -n 1)
    [ -n ""$id"" ] && break || sleep 0.2
  done
  [ -n ""$id"" ] || exit 1
  seen=""$seen|$id""
  sleep 1
  xdotool windowfocus --sync $id
  if [ ""$k"" = Escape ]; then xdotool key Escape; else xdotool type --delay 20 ""$k""; sleep 1; xdotool key Return; fi
done";
        string file = Path.GetTempFileName();
        File.WriteAllText(file, script);
        // Each key is wrapped in double quotes so it reaches the script as one argument, even with
        // spaces.
        var start = new ProcessStartInfo("bash", file + " \"" + string.Join("\" \"", keys) + "\"") { UseShellExecute = false };
        return Task.Run(() => Process.Start(start).WaitForExit());
    }

    [Fact]
    public void CryptAccessEncryptsThePickedFileIntoTheTarget()
    {
        string source = Path.Combine(folder, "access.xml"), target = Path.Combine(folder, "crypted.xml");
        File.WriteAllText(source, "<access><user>ann</user></access>");

        // Source path, then target path, then Escape to cancel the second CryptAccess call, which
        // must therefore return false.
        Task dialogs = Answer(source, target, "Escape");
        Assert.True(Crypt.CryptAccess());
        Assert.Equal("<access><user>ann</user></access>", new AesCrypto(Key, IV, CipherMode.CBC).AesDecrypt(target));
        Assert.False(Crypt.CryptAccess());
        dialogs.Wait();
    }

    [Fact]
    public void AesCryptoRoundTripsAndRejectsWrongKeys()
    {
        var aes = new AesCrypto(Key, IV, CipherMode.CBC);
        Assert.Equal("héllo", aes.AesDecrypt(aes.AesCrypt(Encoding.UTF8.GetBytes("héllo"))));

        string file = Path.Combine(folder, "plain.txt"), crypted = Path.Combine(folder, "crypted.bin");
        File.WriteAllText(file, "line one\nline two");
        File.WriteAllBytes(crypted, aes.AesCrypt(file));
        Assert.Equal("line one\nline two", aes.AesDecrypt(crypted));

        // A key other than Key must make decryption throw. A 10-byte key is no valid AES length
        // and is refused at construction.
        var other = new AesCrypto(new byte[32], IV, CipherMode.CBC);
        Assert.ThrowsAny<CryptographicException>(() => other.AesDecrypt(File.ReadAllBytes(crypted)));
        Assert.ThrowsAny<CryptographicException>(() => new AesCrypto(new byte[10], IV, CipherMode.CBC));
    }
}
