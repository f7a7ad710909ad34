using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using AxLSSSmzAtstExLib;
using Microsoft.Win32;
using WingSALD_II.AppSecDB;
using WingSALD_II.ClassAgentLowUtility;
using Xunit;

// Forms, the registry and the singletons are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    public const string ServerKey = @"Software\CALVETIX\AttestServer";

    public static string ServerFile;
    public static string OfflineFile;

    public static string Hash(string password)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLowerInvariant();
        }
    }

    public static XElement User(string id, string password, string fullName, bool isDelete = false)
    {
        return new XElement("User", new XElement("UserID", id), new XElement("FullName", fullName),
            new XElement("Pwd", Hash(password)), new XElement("ChgPwdDate", DateTime.Today.ToString("yyyy-MM-dd")),
            new XElement("IsDelete", isDelete ? "true" : "false"));
    }

    public static void WriteUsers(string file, params XElement[] users)
    {
        new XDocument(new XElement("Users", users)).Save(file);
    }

    /// <summary>
    /// A new server folder holding the catalog file with these users, an empty offline folder, the
    /// registry pointed at both, no attest tool named, nobody logged in and an empty local security
    /// database.
    /// </summary>
    public static void Server(params XElement[] users)
    {
        string root = Path.Combine(Path.GetTempPath(), "attest-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "server"));
        Directory.CreateDirectory(Path.Combine(root, "agent"));
        ServerFile = Path.Combine(root, "server", "CalvetixAttestServer.xml");
        OfflineFile = Path.Combine(root, "agent", "CalvetixAttestServer.mdb");
        WriteUsers(ServerFile, users);
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServerKey))
        {
            key.SetValue("Server", Path.Combine(root, "server"));
            key.SetValue("DBKind", "1");
        }
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\CALVETIX\Agent2\Common"))
        {
            key.SetValue("InstallPath", Path.Combine(root, "agent"));
        }
        Part11DataManager.CurrentAttestTool = Part11DataManager.AttestTool.None;
        new AxLSSSmzAtstEx().UserLogout();
        File.Delete(SecurityDBMgr.FilePath);
        SecurityDBMgr.Instance.Open();
    }

    /// <summary>   A user of the local security database. </summary>
    public static void LocalUser(string id, string password, string fullName, bool enable = true)
    {
        SecurityDBMgr.Instance.Open();
        Assert.True(SecurityDBMgr.Instance.UpdateUserInfoFromSolleniaAtst(id, fullName, Hash(password), !enable));
    }
}
