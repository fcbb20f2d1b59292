// Stand-in for the licence server the program asks (License.get_EDDSL_request): a small HTTP
// listener that refuses everything. Whatever the action or key, it answers {"license":"invalid"}
// with no item_id, so no key can be activated, checked, renewed or de-activated through it.
// Run: mono LicenseServer.exe [url]; the url defaults to the "LicenseServerUrl" setting.
using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public class RefusingLicenseServer
    {
        public const string Reply = "{\"license\":\"invalid\"}";

        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        public RefusingLicenseServer(string url)
        {
            Url = url;
            listener.Prefixes.Add(url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            byte[] body = Encoding.UTF8.GetBytes(Reply);
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    return; // stopped
                }
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["LicenseServerUrl"];
            RefusingLicenseServer server = new RefusingLicenseServer(url);
            server.Start();
            Console.WriteLine("Licence server stand-in refusing every request at " + url + "; press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
