// Stand-in for the licence server, on this machine: it refuses every request, printing what came.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace StandIns
{
    public sealed class LicenseServerStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Action<string> print;

        public LicenseServerStandIn(string url, Action<string> print)
        {
            listener.Prefixes.Add(url);
            this.print = print;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Refuse) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Refuse()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    {
                        print("Licence server: refused " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                    }
                    context.Response.StatusCode = 403;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
