/*
 * Maps a dynamic license record's item_id to an expiry string and a license name, returned
 * together as a tuple. Some ids get an expiry of one year from today; the others take the record's
 * own expires value.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Security.Policy;

namespace Anaqsim
{
    public partial class License
    {
        /// <summary>
        /// An item_id that matches no branch leaves both values empty, so the caller receives two
        /// empty strings.
        /// </summary>
        public (string,string) GetLicenseType(dynamic Jdata)
        {

            string exp = "";
            string Name = "";
            var currentDate = DateTime.Today;

            if (Jdata.item_id == "437" || Jdata.item_id == "489" || Jdata.item_id == "1651")
            {
                // The date is formatted with the current culture's default ToString, so the
                // string's layout depends on the machine's settings.
                exp = currentDate.AddYears(1).ToString();
                Name = "Deep Designer";
            }
            else if (Jdata.item_id == "3203" || Jdata.item_id == "14593")
            {
                // The expires value is taken from the record unchanged.
                exp = (Jdata.expires);
                Name = "Deep Designer";
            }
            else if (Jdata.item_id == "3209")
            {
                exp = (Jdata.expires);
                Name = "Quick Designer";
            }
            else if (Jdata.item_id == "16303")
            {
                exp = (Jdata.expires);
                Name = "Free Trial";
            }
            else if (Jdata.item_id == "16273" || Jdata.item_id == "14803")
            {
                exp = (Jdata.expires);
                Name = "Full Commercial";
            }
            else if (Jdata.item_id == "16276")
            {
                exp = (Jdata.expires);
                Name = "Student";
            }

            return (exp, Name);
        }
    }
}
