/*
 * Builds a readable summary of a license key by sending a check_license request through
 * get_EDDSL_request, parsing the reply as a JSON object, and picking a text template by the
 * reply's item_id. Known ids produce labelled lines of status, expiry and activation counts, an
 * unknown id produces an empty string, and any exception produces a not-found message.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Anaqsim
{
	public partial class License
	{
		public string EDDLicenseKeyInfo(string EDDSLkey)
		{
			string result;
			try
			{
				// The parsed reply is dynamic, so each field lookup below is resolved at run time;
				// a reply that is not a JSON object throws in Parse and lands in the catch.
				dynamic response = JObject.Parse(this.get_EDDSL_request("check_license", EDDSLkey));
				// These three ids share the only template without a version line or expiry.
				if ((bool)(response.item_id == "437") || (bool)(response.item_id == "489") || (bool)(response.item_id == "1651"))
				{
					result = "Information about license key " + EDDSLkey + ":\nKey status: " + response.license + "\nActivations purchased: " + response.license_limit + "\nActivations used: " + response.site_count + "\nActivations available: " + response.activations_left + "\n";
				}
				else if (response.item_id == "3203")
				{
					result = "Information about license key " + EDDSLkey + ":\nAnaqsim Version: Deep Designer\nLicense: " + response.license + "\nExpiry: " + response.expires + "\nActivations purchased: " + response.license_limit + "\nActivations used: " + response.site_count + "\nActivations available: " + response.activations_left + "\n";
				}
				else if (response.item_id == "3209")
				{
					result = "Information about license key " + EDDSLkey + ":\nAnaqsim Version: Quick Designer\nLicense: " + response.license + "\nExpiry: " + response.expires + "\nActivations purchased: " + response.license_limit + "\nActivations used: " + response.site_count + "\nActivations available: " + response.activations_left + "\n";
				}
				else if (response.item_id == "14593")
				{
					result = "Information about license key " + EDDSLkey + ":\nSubscription: Monthly recurring\nLicense: " + response.license + "\nExpiry: " + response.expires + "\nActivations purchased: " + response.license_limit + "\nActivations used: " + response.site_count + "\nActivations available: " + response.activations_left + "\n";
				}
				else if ((bool)(response.item_id == "14803") || (bool)(response.item_id == "16273"))
				{
					result = "Information about license key " + EDDSLkey + ":\nSubscription: Full Commercial\nLicense: " + response.license + "\nExpiry: " + response.expires + "\nActivations purchased: " + response.license_limit + "\nActivations used: " + response.site_count + "\nActivations available: " + response.activations_left + "\n";
				}
				else if (response.item_id == "16276")
				{
					// Student and Free Trial keys show expiry but no activation counts.
					result = "Information about license key " + EDDSLkey + ":\nLicense type: Student\nLicense: " + response.license + "\nExpiry: " + response.expires + "\n";
				}
				else
				{
					// An unrecognised item_id returns an empty string, which differs from the
					// not-found message in the catch.
					if (!(response.item_id == "16303"))
					{
						return "";
					}
					result = "Information about license key " + EDDSLkey + ":\nLicense type: Free Trial\nLicense: " + response.license + "\nExpiry: " + response.expires + "\n";
				}
			}
			catch
			{
				// Every exception, whether from the request or from parsing, is reported the same
				// way.
				result = "Could not find a valid license for license key " + EDDSLkey + "\n";
			}
			return result;
		}
	}
}
