/*
 * Checks how the licence code maps server replies to an expiry and edition, and what key lookup,
 * activation and deactivation report when a key is refused or the server is gone. Because
 * License.LicenseServerUrl is static, the constructor sets it before any call, and Dispose stops
 * the server again. Calls that must not write the licence file are checked by comparing the file's
 * stamp before and after. Encryption of the licence file's values is tested in a scratch folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Anaqsim;
using LicenseServer;
using Newtonsoft.Json.Linq;
using Xunit;

// The licence code of 001 against the licence server stand-in (stubs/LicenseServer), which each
// test starts on a free port of this machine and which refuses every key.
// CheckLicenseThisComputer shows WPF message boxes, so it is not called here.
public class LicenseTests : IDisposable
{
    /// <summary>
    /// A fixed key passed to every licence call.
    /// </summary>
    const string Key = "0123456789abcdef0123456789abcdef";
    /// <summary>
    /// The shared application-data folder where the licence file lives.
    /// </summary>
    static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AnAqSim");
    readonly License license = new License();
    readonly RefusingLicenseServer server;

    public LicenseTests()
    {
        server = new RefusingLicenseServer("http://localhost:" + FreePort() + "/");
        server.Start();
        // The URL is static, so every License instance used in a test talks to this server.
        License.LicenseServerUrl = server.Url;
    }

    public void Dispose() => server.Stop();

    static int FreePort()
    {
        // Port 0 lets the system pick a free port. The listener is stopped at once so that the
        // server can bind it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // The licence file's state, to show that a call wrote nothing.
    static string LicenceFileStamp()
    {
        string path = folder + "/anaqsim.licn";
        // "none" when there is no file, so a call that neither creates nor touches the file leaves
        // the stamp equal.
        return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : "none";
    }

    [Theory]
    [InlineData("437", "Deep Designer")]
    [InlineData("489", "Deep Designer")]
    [InlineData("1651", "Deep Designer")]
    [InlineData("3203", "Deep Designer")]
    [InlineData("14593", "Deep Designer")]
    [InlineData("3209", "Quick Designer")]
    [InlineData("14803", "Full Commercial")]
    [InlineData("16273", "Full Commercial")]
    [InlineData("16276", "Student")]
    [InlineData("16303", "Free Trial")]
    [InlineData("999", "")]
    [InlineData("", "")]
    public void GetLicenseTypeMapsProductIdToEditionAndExpiry(string id, string edition)
    {
        const string expires = "2031-05-06 23:59:59";
        // For these three ids the expected expiry is one year from today, not the reply's expires
        // field.
        bool older = id == "437" || id == "489" || id == "1651";
        // An id with no known edition expects an empty expiry and an empty edition.
        string expected = edition == "" ? "" : older ? DateTime.Today.AddYears(1).ToString() : expires;
        JObject reply = JObject.Parse("{\"license\":\"valid\",\"item_id\":\"" + id + "\",\"expires\":\"" + expires + "\"}");
        // GetLicenseType returns an (expiry, edition) pair.
        Assert.Equal((expected, edition), license.GetLicenseType(reply));
    }

    [Fact]
    public void ServerRefusesEveryActionWithNoItemId()
    {
        // Each of the three actions gets the same bare refusal, with no item_id.
        foreach (string action in new[] { "check_license", "activate_license", "deactivate_license" })
        {
            string reply = license.get_EDDSL_request(action, Key);
            Assert.Equal("{\"license\":\"invalid\"}", reply);
            Assert.Equal(("", ""), license.GetLicenseType(JObject.Parse(reply)));
        }
    }

    [Fact]
    public void KeyInfoOfARefusedKeyIsEmptyAndOfAnUnreachableServerSaysSo()
    {
        // The refusal has no item_id, which EDDLicenseKeyInfo answers with "".
        Assert.Equal("", license.EDDLicenseKeyInfo(Key));
        // Stopping the server makes the next lookup fail to connect, which gives the not-found
        // message instead of an empty string.
        server.Stop();
        Assert.Equal("Could not find a valid license for license key " + Key + "\n", license.EDDLicenseKeyInfo(Key));
    }

    [Fact]
    public void DeActivateLicenseWithARefusedKeyFails()
    {
        // existed records whether the folder was there before, so only a folder this test caused
        // is removed, and only when it is empty.
        bool existed = Directory.Exists(folder);
        string before = LicenceFileStamp();
        try
        {
            Assert.Equal("Error deactivating license. De-activation failed because activation key is invalid or expired", license.DeActivateLicense(Key));
            // An unchanged stamp shows that deactivation wrote no licence file.
            Assert.Equal(before, LicenceFileStamp());
        }
        finally
        {
            // HasReadWriteAccessToFolder creates the folder when it is missing.
            if (!existed && Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
            {
                Directory.Delete(folder);
            }
        }
    }

    [Fact]
    public void ActivateLicenseWithARefusedKeyFailsAndWritesNoFile()
    {
        string before = LicenceFileStamp();
        string message = license.ActivateLicense(Key);
        // The message opens with the failure prefix and carries the server's reason.
        Assert.StartsWith("Activation failed. ", message);
        Assert.Contains("invalid or expired", message);
        Assert.Equal(before, LicenceFileStamp());
    }

    [Fact]
    public void LicenceFileValuesDecryptUnderTheirOwnKeyOnly()
    {
        // Written to a scratch folder, for another machine and with a past expiry, so that no
        // check would accept it.
        string scratch = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The machine-name value is prefixed so it never matches this machine. The four values are
        // machine, expiry, edition and key.
        string[] values = { "not-" + Environment.MachineName, "2001-02-03", "Student", Key };
        try
        {
            Assert.True(license.WriteLicenseFile(scratch, values[0], values[1], values[2], values[3]));
            string[] lines = File.ReadAllLines(scratch + "/anaqsim.licn");
            // Each value is written twice: under key1 on even lines and under key2 on odd lines,
            // so line i holds value i / 2.
            Assert.Equal(8, lines.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                string own = i % 2 == 0 ? license.key1 : license.key2;
                string other = i % 2 == 0 ? license.key2 : license.key1;
                Assert.Equal(values[i / 2], license.DecryptString(own, lines[i]));
                string wrong = null;
                // Decrypting under the wrong key may throw or return other text, and either way it
                // must not give the value.
                try { wrong = license.DecryptString(other, lines[i]); } catch (Exception) { }
                Assert.NotEqual(values[i / 2], wrong);
            }
            // A fresh encryption of the same value differs from the stored line.
            Assert.NotEqual(lines[0], license.EncryptString(license.key1, values[0]));
            Assert.Throws<ArgumentNullException>(() => license.DecryptString(license.key1, null));
            // A folder that cannot be made (its parent is a file) gives false.
            Assert.False(license.WriteLicenseFile(scratch + "/anaqsim.licn/sub", values[0], values[1], values[2], values[3]));
        }
        finally
        {
            // Removes the scratch folder and the licence file written into it.
            if (Directory.Exists(scratch)) Directory.Delete(scratch, true);
        }
    }
}
