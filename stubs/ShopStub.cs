// Stand-in for the servers that RoboSearchY talks to and that cannot be reached here: the shopping
// site's search page, its product pages, and the vendor's licence server. It is not part of the
// program. It listens on 127.0.0.1 and answers requests in proxy form (point http_proxy at it), so
// the program keeps its own addresses. Every page is built from the request and catalogue.tsv;
// every licence key is refused.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RoboSearchY.Stubs
{
    public class ShopStub : IDisposable
    {
        /// <summary>The program's LicenseServer setting: its port is the stand-in's own.</summary>
        public static readonly Uri LicenseServer = new Uri(ConfigurationManager.AppSettings["LicenseServer"]);

        const string StoreHost = "http://store.shopping.yahoo.co.jp/";
        const string SearchHost = "http://search.shopping.yahoo.co.jp/";

        readonly TcpListener listener;
        readonly List<string[]> catalogue;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : LicenseServer.Port;
            using (new ShopStub(port))
            {
                Console.WriteLine("ShopStub: listening on 127.0.0.1:" + port + "; set http_proxy=http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public ShopStub(int port)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(ShopStub).Assembly.Location), "catalogue.tsv");
            catalogue = File.ReadAllLines(file, Encoding.UTF8).Where(l => l != "" && !l.StartsWith("#")).Select(l => l.Split('\t')).ToList();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        // One GET a connection: "GET http://host/path HTTP/1.1" in proxy form, or "GET /path" with Host.
        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                string host = "127.0.0.1";
                for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                {
                    if (header.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = header.Substring(5).Trim();
                }
                if (request.Length < 2) return;
                Uri url = request[1].StartsWith("/") ? new Uri("http://" + host + request[1]) : new Uri(request[1]);

                string status = "200 OK", location = null, type = "text/html; charset=UTF-8";
                byte[] body;
                // A listing's link (/click?id=) or a product page (/<store>/<code>.html) names a product.
                Match item = Regex.Match(url.AbsolutePath, "^/([^/]+)/([^/]+)\\.html$");
                string[] product = Find(url.AbsolutePath == "/click" ? Query(url, "id") : item.Groups[2].Value);
                if (url.AbsolutePath == LicenseServer.AbsolutePath)
                {
                    body = Encoding.ASCII.GetBytes("NG");
                    type = "text/plain";
                }
                else if (url.AbsolutePath == "/search")
                {
                    body = Encoding.UTF8.GetBytes(SearchPage(Query(url, "p"), Query(url, "cid"), Query(url, "n")));
                }
                else if (url.AbsolutePath == "/click" && product != null)
                {
                    status = "302 Found";
                    location = ItemUrl(product);
                    body = new byte[0];
                }
                else if (item.Success && product != null && product[1] == item.Groups[1].Value)
                {
                    body = Encoding.GetEncoding("euc-jp").GetBytes(ItemPage(product));
                    type = "text/html; charset=EUC-JP";
                }
                else
                {
                    status = "404 Not Found";
                    body = Encoding.ASCII.GetBytes("not found");
                    type = "text/plain";
                }

                string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\n"
                    + (location != null ? "Location: " + location + "\r\n" : "") + "Connection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        static string Query(Uri url, string name)
        {
            foreach (string pair in url.Query.TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq) == name) return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return "";
        }

        string[] Find(string code)
        {
            return catalogue.FirstOrDefault(p => p[0] == code);
        }

        // The listings whose names hold the keyword, of the cid's category when one is given, at most n.
        string SearchPage(string keyword, string cid, string n)
        {
            keyword = keyword.Trim();
            int max;
            if (!int.TryParse(n, out max)) max = 20;
            StringBuilder page = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"UTF-8\"><title>" + keyword + "の検索結果</title></head><body>\n<div id=\"result\">\n");
            if (keyword != "")
            {
                foreach (string[] p in catalogue.Where(p => p[5].Contains(keyword) && (cid == "" || p[3] == cid)).Take(max))
                {
                    page.Append(Listing(p, keyword));
                }
            }
            return page.Append("</div>\n</body></html>\n").ToString();
        }

        static string Listing(string[] p, string keyword)
        {
            StringBuilder b = new StringBuilder("<div class=\"Wrapper\">\n<div class=\"elItem\">\n");
            if (p[13] == "1") b.Append("<div class=\"itemMatch\">この商品は他のストアでも販売されています</div>\n");
            b.Append("<h3 class=\"elName\"><a href=\"" + SearchHost + "click?id=" + p[0] + "\">\n" + p[5].Replace(keyword, "<em>" + keyword + "</em>") + "</a></h3>\n");
            b.Append("<p class=\"price\"><em>" + int.Parse(p[6]).ToString("#,0") + "</em>円</p>\n");
            if (p[11].Contains("conditional")) b.Append("<p class=\"sendFree\">条件付き送料無料</p>\n");
            if (p[11].Contains("full")) b.Append("<p class=\"sendFreeFull\">送料無料</p>\n");
            if (p[9] != "") b.Append("<p class=\"deliver\">" + p[9] + "</p>\n");
            if (p[12] != "") b.Append("<p class=\"tPoint\">Tポイント" + p[12] + "<img src=\"" + SearchHost + "tpoint.gif\" alt=\"\"></p>\n");
            b.Append("<p class=\"pay\">");
            foreach (string pay in p[10].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) b.Append("<span class=\"icPay\">" + pay + "</span>");
            b.Append("</p>\n");
            if (p[7] != "0")
            {
                b.Append("<dl class=\"rv\"><dt>レビュー</dt><dd><span class=\"elStar" + p[8].Replace(".", "") + "\" title=\"" + p[8] + "点\"></span>");
                b.Append("<a href=\"" + ItemUrl(p) + "#review\" class=\"exSNum\">" + int.Parse(p[7]).ToString("#,0") + "件</a></dd></dl>\n");
            }
            b.Append("<p class=\"str\">ストア：<a href=\"" + StoreHost + p[1] + "/\">" + p[2] + "</a></p>\n");
            b.Append("<dl class=\"e\"><dt>カテゴリ：</dt><dd>\n<a href=\"" + SearchHost + "search?cid=" + p[3] + "\">" + p[4] + "</a>\n</dd></dl>\n");
            return b.Append("</div>\n</div>\n\n").ToString();
        }

        // A product's page on its store's address.
        static string ItemUrl(string[] p)
        {
            return StoreHost + p[1] + "/" + p[0] + ".html";
        }

        static string ItemPage(string[] p)
        {
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=EUC-JP\"><title>" + p[5] + " - " + p[2] + "</title></head><body>\n"
                + "<h1>" + p[5] + "</h1>\n<p class=\"lead\"><strong>" + p[14] + "</strong></p>\n"
                + "<p class=\"pt2\" property=\"rdfs:comment\">" + p[15] + "</p>\n</body></html>\n";
        }
    }
}
