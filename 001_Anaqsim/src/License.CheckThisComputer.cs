/*
 * Checks whether this computer holds a valid licence by reading an encrypted licence file from the
 * common application data folder, checking that its duplicated fields agree, and comparing the
 * stored expiry date with today. When the licence has expired and the file holds a key, it tries
 * an online check and may rewrite the file with a new expiry date. It returns a (version or type,
 * key) pair, or ("Un-licensed", null) on failure. Each stage first sets `error`, so the single
 * outer catch can report the last stage reached.
 */
using System;
using System.IO;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace Anaqsim
{
    public partial class License
    {

        public (string, string) CheckLicenseThisComputer(bool forceInternetDate, bool writeInfoIfOK, bool postErrors)
        {
            // `error` always holds the message for the stage now running; a bare `throw new
            // Exception()` later on relies on it being set first.
            string error = "Error getting computer-specific information.";
            try
            {
                string scriptMachineName = Environment.MachineName;

                error = "Error getting current date.";
                DateTime date = DateTime.Today;
                // `DateTime.Today` reads the local clock; a year before 2000 is treated as an
                // unusable date and goes to the outer catch.
                if (date.Year < 2000)
                {
                    error = "License check failed because computer must be connected to internet to get internet time.";
                    throw new Exception();
                }

                error = "Error accessing license file location.";
                string licensePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "AnAqSim");
                string path = licensePath + "/anaqsim.licn";

                error = "License file not present or could not be opened.";
                string machine;
                string machine2;
                string dateString;
                string dateString2;
                string version;
                string key;

                using (FileStream readStream = File.OpenRead(path))
                {
                    error = "Error reading data from license file.";
                    using (StreamReader sr = new StreamReader(readStream))
                    {
                        // The file alternates keys: each value is written twice, once decrypted
                        // with key1 and once with key2, and the copies are compared later.
                        machine = DecryptString(key1, sr.ReadLine());
                        machine2 = DecryptString(key2, sr.ReadLine());
                        dateString = DecryptString(key1, sr.ReadLine());
                        dateString2 = DecryptString(key2, sr.ReadLine());
                        // Only the first four lines are required; if the version pair fails to
                        // decrypt, the file is treated as a "Deep Designer" licence with no key.
                        try
                        {
                            version = DecryptString(key1, sr.ReadLine());
                            DecryptString(key2, sr.ReadLine());
                            // A missing or unreadable key pair keeps the version but leaves `key`
                            // null, which blocks online renewal below.
                            try
                            {
                                key = DecryptString(key1, sr.ReadLine());
                                DecryptString(key2, sr.ReadLine());
                            }
                            catch
                            {
                                key = null;
                            }
                        }
                        catch
                        {
                            version = "Deep Designer";
                            key = null;
                        }
                    }
                }

                //License file read success,continue with license validation
                if (machine2 == null || machine != machine2 || machine != scriptMachineName || dateString == null || dateString != dateString2)
                {
                    // The licence is valid here only if both machine copies match each other and
                    // this computer's name, and both date copies match.
                    error = "Anaqsim license not valid on this computer.";
                    throw new Exception();
                }

                DateTime date2 = DateTime.Parse(dateString);
                TimeSpan diff = date2.Subtract(date);
                // `Days` is negative only once the stored date is before today; a stored date
                // equal to today gives 0 and still passes.
                if (diff.Days < 0)
                {
                    if (key != null)
                    {
                        try
                        {
                            // The response is parsed as JSON and read dynamically. An `item_id`
                            // not in the list skips renewal and falls through to the expiry error.
                            dynamic json = JObject.Parse(get_EDDSL_request("check_license", key));
                            string type = GetLicenseType(json).Item2;
                            if (json.item_id == 14593 || json.item_id == 14803 || json.item_id == 16273 || json.item_id == 16276)
                            {
                                DateTime date3 = DateTime.Parse((string)json.expires.ToString());
                                TimeSpan diff2 = date3.Subtract(date);
                                // A later expiry date from the server rewrites the licence file
                                // for this machine and returns the server's licence type instead
                                // of the file's version.
                                if (diff2.TotalSeconds > 0)
                                {
                                    bool written = WriteLicenseFile(licensePath, machine, json.expires.ToString(), type, key);
                                    return (type, key);
                                }
                                else
                                {
                                    // This branch returns directly instead of throwing, so it
                                    // shows its own dialog and the outer catch does not run.
                                    error = "Anaqsim license expired on " + date3.ToLongDateString() + ". Please ensure you have payed your subscription fee";
                                    if (postErrors)
                                    {
                                        System.Windows.MessageBox.Show(error, "License error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    return ("Un-licensed", null);
                                }
                            }
                        }
                        catch
                        {
                            // Any failure in the online check, such as a request or parse error,
                            // is replaced by this message and rethrown to the outer catch.
                            error = "Anaqsim license expired on " + date2.ToLongDateString() + ". Attempt to check if subscription payments are up to date has failed. Please ensure you are connected to the internet";
                            throw new Exception();
                        }
                    }
                    error = "Anaqsim license expired on " + date2.ToLongDateString() + ". Activate another 1 year on this computer with your activation key code, if more activations are available. Otherwise, visit https://www.groundwater-software.example to purchase a subscription.";
                    throw new Exception();
                }
                else
                {
                    // `writeInfoIfOK` only controls the information dialog; the return value is
                    // the same either way.
                    if (writeInfoIfOK)
                    {
                        if (key != null)
                        {
                            System.Windows.MessageBox.Show("Anaqsim " + version + " license valid until " + date2.ToLongDateString() + "\nLicense key: " + key,
                                "License Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Anaqsim " + version + " license valid until " + date2.ToLongDateString(),
                                "License Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    return (version, key);
                }
            }
            catch
            {
                // `postErrors` only controls whether the message is shown; callers detect failure
                // from the "Un-licensed" result.
                if (postErrors)
                {
                    System.Windows.MessageBox.Show(error, "License error",MessageBoxButton.OK,MessageBoxImage.Hand);
                }
                return ("Un-licensed", null);
            }
        }
    }
}
