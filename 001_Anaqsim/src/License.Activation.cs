using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Anaqsim
{
    public partial class License
    {
        // Keys of the local licence file only (not licence keys): every value in anaqsim.licn is
        // written once encrypted with key1 and once with key2.
        internal readonly string key1 = "AnAqSim licence file, first copy";
        internal readonly string key2 = "AnAqSim licence file, second copy";

        /// <summary>
        /// Address of the licence server, from the appSettings entry "LicenseServerUrl" of the
        /// program's config file; tests point it at the server they start.
        /// </summary>
        internal static string LicenseServerUrl = ConfigurationManager.AppSettings["LicenseServerUrl"];

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Activates EDDSLkey on this computer: asks the licence server ("activate_license") and,
        /// only when it answers that the licence is valid, writes anaqsim.licn with the edition
        /// and expiry of the key. Returns a message for the run log and never throws.
        /// </summary>
        public string ActivateLicense(string EDDSLkey)
        {
            string err_msg = "";
            string licence_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AnAqSim");
            try
            {
                err_msg = "Error getting activation key data from internet. Key may not have been valid.";
                dynamic json = JObject.Parse(get_EDDSL_request("activate_license", EDDSLkey));
                if (json.license != "valid")
                {
                    err_msg = "Activation key is invalid or expired, or has no activations left.";
                    throw new Exception();
                }

                (string, string) licenseType = GetLicenseType(json);
                if (licenseType.Item2 == "")
                {
                    err_msg = "Activation key returned an unknown product code.";
                    throw new Exception();
                }

                if (!WriteLicenseFile(licence_folder, Environment.MachineName, licenseType.Item1, licenseType.Item2, EDDSLkey))
                {
                    err_msg = "You do not have read/write permission to " + licence_folder + "\nPlease try running Anaqsim as Administrator (by right clicking on the executable) and activating license again";
                    throw new Exception();
                }
                return "Activation successful \n" + EDDLicenseKeyInfo(EDDSLkey);
            }
            catch
            {
                return "Activation failed. " + err_msg;
            }
        }

        /// <summary>
        /// Posts the action and the key (form fields "action" and "license") to the licence server
        /// and returns the reply text. Throws when the server cannot be reached or answers with
        /// an error status.
        /// </summary>
        internal string get_EDDSL_request(string action, string key)
        {
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "action", action }, { "license", key } });
            HttpResponseMessage reply = client.PostAsync(LicenseServerUrl, form).Result;
            reply.EnsureSuccessStatusCode();
            return reply.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Writes licensePath/anaqsim.licn (creating the folder if needed): machine, expiry,
        /// licence type and key, each as a line encrypted with key1 followed by one encrypted
        /// with key2, the order CheckLicenseThisComputer reads them. False if it cannot.
        /// </summary>
        internal bool WriteLicenseFile(string licensePath, string machine, string expires, string type, string key)
        {
            try
            {
                List<string> lines = new List<string>();
                foreach (string value in new string[] { machine, expires, type, key })
                {
                    lines.Add(EncryptString(key1, value));
                    lines.Add(EncryptString(key2, value));
                }
                Directory.CreateDirectory(licensePath);
                File.WriteAllLines(licensePath + "/anaqsim.licn", lines);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True if the current user can create, read and delete a file in folder (created if
        /// missing) and can open an existing anaqsim.licn there for reading and writing.
        /// </summary>
        internal bool HasReadWriteAccessToFolder(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.ReadAllText(probe);
                File.Delete(probe);
                if (File.Exists(folder + "/anaqsim.licn"))
                {
                    using (File.Open(folder + "/anaqsim.licn", FileMode.Open, FileAccess.ReadWrite)) { }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// AES (CBC) with a 256-bit key hashed from key; the random IV is put before the cipher
        /// text, and the whole is returned as Base64 text.
        /// </summary>
        internal string EncryptString(string key, string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(plainText);
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray());
                }
            }
        }

        /// <summary>
        /// Reverses EncryptString. Throws on a null line (end of file), on text that is not
        /// Base64 and, as a rule, on a wrong key.
        /// </summary>
        internal string DecryptString(string key, string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, aes.IV.Length, data.Length - aes.IV.Length));
                }
            }
        }

        private static byte[] KeyBytes(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }
    }
}
