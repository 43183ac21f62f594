using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    /// <summary>
    /// The site as run.sh serves it: started when it doesn't answer, and stopped at the end if started here.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// If the tests run from &lt;repo&gt;/tests/bin/Debug/net48/, the four .. steps lead back
        /// to &lt;repo&gt;.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public const string Https = "https://127.0.0.1:8443";
        public const string Http = "http://127.0.0.1:8080";
        /// <summary>
        /// Redirects come back as they are, with status and Location; every certificate the site
        /// presents is accepted, and each request may take up to two minutes.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true
        }) { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// Set only when this fixture started run.sh.
        /// </summary>
        private Process runner;
        /// <summary>
        /// Set only when this fixture started the PluginService process itself.
        /// </summary>
        private Process service;

        public SiteFixture()
        {
            if (!Answers())
            {
                runner = Process.Start(new ProcessStartInfo("bash", "run.sh") { WorkingDirectory = Root, UseShellExecute = false });
                DateTime deadline = DateTime.Now.AddMinutes(5);
                while (!Answers())
                {
                    // The wait gives up at the deadline or as soon as run.sh exits; the failed
                    // assertion then throws out of the constructor, and every test of the
                    // collection fails.
                    if (DateTime.Now > deadline || runner.HasExited)
                    {
                        Dispose();
                        Assert.True(false, "run.sh did not bring the site up");
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        private bool Answers()
        {
            try
            {
                // The site counts as up only on a 200; refused connections and timeouts throw and
                // count as down.
                return Send("admin", HttpMethod.Get, "/403.htm", null).StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public HttpResponseMessage Send(string user, HttpMethod method, string path, Dictionary<string, string> form, string root = Https)
        {
            var request = new HttpRequestMessage(method, root + path);
            if (user != null)
            {
                // Every user shares the password secret; a null user sends no Authorization
                // header.
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":secret")));
            }
            if (form != null)
            {
                request.Content = new FormUrlEncodedContent(form);
            }
            // The call blocks until the answer comes.
            return client.SendAsync(request).Result;
        }

        public HttpResponseMessage Get(string user, string path)
        {
            return Send(user, HttpMethod.Get, path, null);
        }

        public string Text(string user, string path, Dictionary<string, string> form = null)
        {
            // A form turns the request into a POST; without one it is a GET.
            HttpResponseMessage response = Send(user, form == null ? HttpMethod.Get : HttpMethod.Post, path, form);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The JSON answer of an action, as JavaScriptSerializer reads it.</summary>
        public dynamic Json(string user, string path)
        {
            return new JavaScriptSerializer().DeserializeObject(Text(user, path));
        }

        /// <summary>Posts the form, given as name, value, name, value..., as the seed's DISAdmin and answers the text.</summary>
        public string Post(string path, params string[] form)
        {
            var fields = new Dictionary<string, string>();
            // Names and values alternate; a name posted twice keeps its last value.
            for (int i = 0; i < form.Length; i += 2)
            {
                fields[form[i]] = form[i + 1];
            }
            return Text("admin", path, fields);
        }

        public void StopService()
        {
            // Kills the process named in the pid file, whoever started it, then pauses half a
            // second.
            Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(Root, ".run", "pluginservice.pid")).Trim())).Kill();
            Thread.Sleep(500);
        }

        /// <summary>Starts the PluginService stand-in again, from the default seed unless given another, as run.sh does.</summary>
        public void StartService(string seed = "stubs/PluginService/seed.xml")
        {
            // The seed path is quoted and, if relative, resolved against Root as the working
            // directory.
            var start = new ProcessStartInfo("mono", "stubs/PluginService/bin/Debug/net48/PluginService.exe \"" + seed + "\"") { WorkingDirectory = Root, UseShellExecute = false };
            service = Process.Start(start);
            // Rewriting the pid file lets the next StopService find this process.
            File.WriteAllText(Path.Combine(Root, ".run", "pluginservice.pid"), service.Id.ToString());
            // Up to 60 tries half a second apart, about thirty seconds, for port 8733 to accept a
            // connection; the method returns without error either way.
            for (int i = 0; i < 60; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 8733))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>Restarts the stand-in from the default seed, with each text given as old, new, old, new... replaced.</summary>
        public void RestartService(params string[] replacements)
        {
            // Replacements start from the default seed each time, so one restart's changes don't
            // carry into the next.
            string seed = File.ReadAllText(Path.Combine(Root, "stubs", "PluginService", "seed.xml"));
            for (int i = 0; i < replacements.Length; i += 2)
            {
                seed = seed.Replace(replacements[i], replacements[i + 1]);
            }
            string path = Path.Combine(Root, ".run", "test-seed.xml");
            File.WriteAllText(path, seed);
            StopService();
            StartService(path);
        }

        public void Dispose()
        {
            if (runner != null)
            {
                // TERM goes to run.sh, which gets up to thirty seconds to exit; a PluginService
                // process started here is then killed if still running, while without a runner
                // nothing is stopped.
                Process.Start("kill", "-TERM " + runner.Id).WaitForExit();
                runner.WaitForExit(30000);
                if (service != null && !service.HasExited)
                {
                    service.Kill();
                }
            }
        }
    }

    /// <summary>
    /// xUnit builds one SiteFixture before the first test of the "Site" collection and disposes it
    /// after the last.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
