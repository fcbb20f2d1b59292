/*
 * Deactivates a license key on this computer. It first confirms read/write access to the AnAqSim
 * folder under common application data. It then asks the remote service through get_EDDSL_request
 * whether the key is valid and checks the returned item_id. It compares the key with the one
 * CheckLicenseThisComputer finds locally, sends a deactivate request and deletes the local
 * anaqsim.licn file. Each step sets err_msg before code that may throw, so the shared catch can
 * report which step failed.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Anaqsim
{
    public partial class License
    {

        /// <summary>
        /// Returns a message string on both success and failure rather than throwing; the success
        /// text ends with the output of EDDLicenseKeyInfo for the same key.
        /// </summary>
        public string DeActivateLicense(string EDDSLkey)
        {
            string err_msg = "";
            string licence_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AnAqSim");
            try
            {
                bool bTestFolderPermission = HasReadWriteAccessToFolder(licence_folder);
                if (!bTestFolderPermission)
                {
                    // A denied permission and an exception raised inside
                    // HasReadWriteAccessToFolder both reach the same catch and produce the same
                    // message.
                    throw new Exception();
                }
            }
            catch
            {
                err_msg = "You do not have read/write permission to " + licence_folder + "\nIf you have an existing anaqsim.licn file in that folder, please try and manually delete it and try again. \nIf that still fails, then please try running Anaqsim as Administrator (by right clicking on the executable) and activating license again";
                return "Error de-activating license. " + err_msg;
            }

            try
            {
                DateTime currentdate = DateTime.Today;

                // A local date earlier than the year 2000 is treated as a failure before any
                // request is sent.
                if (currentdate.Year < 2000)
                {
                    err_msg = "De-activation failed.  Computer must be connected to internet to get internet time.";
                    throw new Exception();
                }

                string rresult;

                // Set before the request so that a failed call or a response JObject.Parse cannot
                // read reports this message.
                err_msg = "Error getting de-activation key data from internet. Key may not have been valid.";

                rresult = get_EDDSL_request("check_license", EDDSLkey);

                dynamic m_JsonString = JObject.Parse(rresult);
                if (m_JsonString.license == "invalid")
                {
                    err_msg = "De-activation failed because activation key is invalid or expired";
                    throw new Exception();
                }
                // check if version is < 2024.2.1.0 which is when DELETE was implemented
                if (m_JsonString.item_id == "437" || m_JsonString.item_id == "489" || m_JsonString.item_id == "1651")
                {
                    // These item ids are rejected outright, even when the key itself is valid.
                    err_msg = "Cannot de-activate license as an older type of license key has been provided which predates the de-activation functionality";
                    throw new Exception();
                }

                // Only item ids in this list can reach deactivation; an id in neither list falls
                // through to the unknown product code error.
                if (m_JsonString.item_id == "3203" || m_JsonString.item_id == "3209" || m_JsonString.item_id == "14593" || m_JsonString.item_id == "14803" || m_JsonString.item_id == "16276" || m_JsonString.item_id == "16273" || m_JsonString.item_id == "16303")
                {
                    //license activated using Anaqsim version pre 2024-1-0 will have used a computer name based key.  This passes the check but then doesn't
                    // have the previously-used key locally.
                    if (CheckLicenseThisComputer(true, false, false).Item2 == null)
                    {
                        err_msg = "Cannot de-activate license as license activated using Anaqsim version pre 2024-1-0";
                        throw new Exception();
                    }
                    else
                    {
                        if (CheckLicenseThisComputer(true, false, false).Item2 != EDDSLkey)
                        {
                            err_msg = "Cannot de-activate license as license key provided does not match license key currently activated on this computer";
                            throw new Exception();
                        }
                        else
                        {
                            // If this request throws, the catch returns before File.Delete runs,
                            // so the local file is kept.
                            rresult = get_EDDSL_request("deactivate_license", EDDSLkey);
                            File.Delete(licence_folder + "/anaqsim.licn");
                            return "Deactivation successful \n" + EDDLicenseKeyInfo(EDDSLkey);
                        }
                    }

                }

                err_msg = "De-activation failed because activation key returned an unknown product code";
                throw new Exception();
            }
            catch
            {
                // Reports whichever err_msg was set last before the exception.
                return "Error deactivating license. " + err_msg;
            }
        }

    }
}
