// Replacement for the app's news portal server, which can't be reached from here: serves the calls the app makes from its own data.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NewsServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            string dataDir = NewsServerHost.DefaultDataDir;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    dataDir = args[i + 1];
                }
            }
            NewsServerHost.Log = Console.WriteLine;
            WebApplication app = await NewsServerHost.StartAsync(dataDir);
            Console.WriteLine("News server: data in " + Path.GetFullPath(dataDir) + ", listening on https://127.0.0.1:443 and http://127.0.0.1:80 (Ctrl+C stops)");
            await app.WaitForShutdownAsync();
        }
    }

    public static class NewsServerHost
    {
        // Every *.example host that the app's code names (001_SelmeLio/src, 002_SelmeLioAndroid/src).
        public static readonly string[] Hosts =
        {
            "www.newsportal.example", "www.news-portal.example", "www.news-media.example", "www.newsmedia.example",
            "www.newspaper.example", "www.news.example", "www.portal.example", "www.citynews.example",
            "news.example", "portal.example", "news-portal.example", "app.example", "media.example",
            "files.example", "updates.example"
        };

        public const string HostsMark = "# selmelio news server";

        public static string DefaultDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".selmelio-server");

        // Gets one line per request and the server's notices (SMS codes, ...); null is silent.
        public static Action<string> Log;

        // The server started last (tests run one in-process).
        static NewsRoutes current;

        // The last SMS code sent to the phone by YZMRequest (kept in the data's "sms" table), or null; for tests.
        public static string LastSmsCode(string phone)
        {
            return current?.LastSmsCode(phone);
        }

        public static async Task<WebApplication> StartAsync(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            PointHosts();
            X509Certificate2 cert = LoadOrMakeCertificate(dataDir);
            Trust(cert);
            NewsData data = NewsData.Open(dataDir);
            NewsRoutes routes = new NewsRoutes(data);
            current = routes;

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = Path.GetFullPath(dataDir) });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, 443, l => l.UseHttps(cert));
                o.Listen(IPAddress.Loopback, 80);
            });
            WebApplication app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                await next();
                Log?.Invoke(ctx.Request.Method + " " + ctx.Request.Scheme + "://" + ctx.Request.Host + ctx.Request.Path + ctx.Request.QueryString + " -> " + ctx.Response.StatusCode);
            });
            app.Map("/{**path}", async (HttpContext ctx) =>
            {
                // A posted form (ClientNewsInfo's multipart) is read here, outside the data lock; the handler then finds it in Request.Form.
                if (ctx.Request.HasFormContentType)
                {
                    await ctx.Request.ReadFormAsync();
                }
                return routes.Handle(ctx.Request);
            });
            await app.StartAsync();
            return app;
        }

        // One line in /etc/hosts sends every app host to this machine; it is replaced only when the host list changed.
        public static void PointHosts()
        {
            const string path = "/etc/hosts";
            string line = "127.0.0.1 " + string.Join(" ", Hosts) + " " + HostsMark;
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            if (lines.Contains(line))
            {
                return;
            }
            var kept = lines.Where(o => !o.EndsWith(HostsMark)).ToList();
            kept.Add(line);
            File.WriteAllText(path, string.Join("\n", kept) + "\n");
        }

        public static X509Certificate2 LoadOrMakeCertificate(string dataDir)
        {
            string path = Path.Combine(dataDir, "server.pfx");
            if (File.Exists(path))
            {
                X509Certificate2 old = X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
                var names = old.Extensions.OfType<X509SubjectAlternativeNameExtension>().SelectMany(o => o.EnumerateDnsNames()).ToList();
                if (old.NotAfter > DateTime.Now.AddDays(30) && Hosts.All(h => names.Contains(h)))
                {
                    return old;
                }
            }
            using RSA rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=SelmeLio news server", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            foreach (string h in Hosts)
            {
                san.AddDnsName(h);
            }
            san.AddIpAddress(IPAddress.Loopback);
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            using X509Certificate2 made = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
            byte[] pfx = made.Export(X509ContentType.Pfx);
            File.WriteAllBytes(path, pfx);
            return X509CertificateLoader.LoadPkcs12(pfx, null, X509KeyStorageFlags.Exportable);
        }

        // .NET on Linux trusts the CurrentUser Root store.
        public static void Trust(X509Certificate2 cert)
        {
            using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            foreach (X509Certificate2 old in store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, cert.Subject, false))
            {
                if (old.Thumbprint != cert.Thumbprint)
                {
                    store.Remove(old);
                }
            }
            if (store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false).Count == 0)
            {
                store.Add(X509CertificateLoader.LoadCertificate(cert.RawData));
            }
        }
    }
}
