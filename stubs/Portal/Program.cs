// Portal replacement (stubs/): one small server on 127.0.0.1 standing in for the booking systems'
// agency portals. It loads a data file of accounts and reservations (path argument, sample beside
// this file), checks each login against it, keeps the session in a cookie, and serves every
// system's pages, in the shapes its handler in src/ reads, for the day asked.
// The browser-engine stand-in sends it every request with the page's own host in X-Forwarded-Host.
// Usage: dotnet Portal.dll DATA.json [port]
using System.Net;
using System.Text;
using System.Text.Json;

namespace Portal;

public class Passenger
{
    public string title { get; set; }
    public string first { get; set; }
    public string last { get; set; }
    public string ticket { get; set; }
    public decimal fare { get; set; }
    public decimal tax { get; set; }
    public decimal surcharge { get; set; }
    /// <summary>A later charge on the same ticket (a change fee), billed in a row of its own.</summary>
    public decimal fee { get; set; }
    public decimal total => fare + tax + surcharge;
}

public class Flight
{
    public string no { get; set; }
    public string from { get; set; }
    public string to { get; set; }
    public string date { get; set; }
    public string dep { get; set; }
    public string arr { get; set; }
}

public class Booking
{
    public string system { get; set; }
    public string date { get; set; }
    public string pnr { get; set; }
    public int id { get; set; }
    public string status { get; set; } = "confirmed";
    /// <summary>Page shape a portal shows for this booking, e.g. "hes" (IATI) or "reversed" (sold and reversed).</summary>
    public string variant { get; set; } = "";
    public string salesPoint { get; set; }
    public string agency { get; set; }
    public string email { get; set; }
    public string phone { get; set; }
    public List<Passenger> passengers { get; set; }
    public List<Flight> flights { get; set; }
    public DateTime Day => DateTime.ParseExact(date, "yyyy-MM-dd", null);
}

public class Account
{
    public string system { get; set; }
    public string user { get; set; }
    public string password { get; set; }
    public string agentId { get; set; }
}

public class Data
{
    public List<Account> accounts { get; set; }
    public List<Booking> bookings { get; set; }
}

/// <summary>One request, with its form fields and the session's account.</summary>
public class Req
{
    public HttpListenerContext Ctx;
    public string Path, Method;
    public Dictionary<string, string> Form = new();
    public Account User;
    /// <summary>What the portal remembers for this session, such as the booking last opened.</summary>
    public Dictionary<string, string> State = new();
    public string Q(string name) => Ctx.Request.QueryString[name] ?? "";
    public string F(string name) => Form.TryGetValue(name, out var v) ? v : "";
}

public class Resp
{
    public int Status = 200;
    public string Body = "", ContentType = "text/html; charset=utf-8", Location, SetCookie, ExtraCookie;
    public static Resp Html(string body) => new Resp { Body = body };
    public static Resp Redirect(string to) => new Resp { Status = 302, Location = to };
}

public static class Server
{
    public static Data Db;
    static readonly Dictionary<string, Account> sessions = new();
    static readonly Dictionary<string, Dictionary<string, string>> states = new();
    static readonly Random rnd = new();

    public static int Main(string[] args)
    {
        Db = JsonSerializer.Deserialize<Data>(File.ReadAllText(args[0]));
        var port = args.Length > 1 ? args[1] : "8765";
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("portal replacement on http://127.0.0.1:" + port + "/ with " + Db.bookings.Count + " bookings");
        while (true)
        {
            var ctx = listener.GetContext();
            try { Handle(ctx); }
            catch (Exception e) { Console.Error.WriteLine(e); ctx.Response.StatusCode = 500; ctx.Response.Close(); }
        }
    }

    /// <summary>The booking system whose portal the request was meant for.</summary>
    static string SystemOf(string host)
    {
        if (host.EndsWith("dusair.de")) return "DUS";
        if (host.EndsWith("iati.de")) return "IATI";
        if (host.EndsWith("flypgs.com")) return "PGS";
        if (host.EndsWith("onurair.com")) return "OHY";
        if (host.EndsWith("sunexpress.com")) return "SNX";
        if (host.StartsWith("kolaybilet.")) return "THYKB";
        return host.Split('.').Reverse().Skip(1).FirstOrDefault()?.ToUpperInvariant();
    }

    static void Handle(HttpListenerContext ctx)
    {
        var r = new Req { Ctx = ctx, Path = ctx.Request.Url.AbsolutePath, Method = ctx.Request.HttpMethod };
        var system = SystemOf(ctx.Request.Headers["X-Forwarded-Host"] ?? ctx.Request.Url.Host);
        var cookie = ctx.Request.Cookies["SESSION_" + system]?.Value;
        if (cookie != null && sessions.TryGetValue(cookie, out r.User)) r.State = states[cookie];
        if (ctx.Request.HasEntityBody)
        {
            var body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                r.Form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
        }
        Resp resp = system switch
        {
            "DUS" => Dus.Serve(r),
            "IATI" => Iati.Serve(r),
            "SNX" => Snx.Serve(r),
            "PGS" or "OHY" => Jsp.Serve(r, system),
            "THY" or "THYKB" => Thy.Serve(r, system),
            "GTS" or "CRN" or "ATR" => Agency.Serve(r, system),
            _ => null
        } ?? new Resp { Status = 404, Body = "<html><head><title>404</title></head><body>Not found</body></html>" };
        Console.WriteLine($"{system} {r.Method} {ctx.Request.Url.PathAndQuery} -> {resp.Status}");
        ctx.Response.StatusCode = resp.Status;
        if (resp.Location != null) ctx.Response.RedirectLocation = resp.Location;
        if (resp.SetCookie != null) ctx.Response.AppendHeader("Set-Cookie", "SESSION_" + system + "=" + resp.SetCookie + "; path=/");
        if (resp.ExtraCookie != null) ctx.Response.AppendHeader("Set-Cookie", resp.ExtraCookie);
        var bytes = Encoding.UTF8.GetBytes(resp.Body);
        ctx.Response.ContentType = resp.ContentType;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    /// <summary>The account of this system that the credentials fit, or null.</summary>
    public static Account Login(string system, Func<Account, bool> fits) =>
        Db.accounts.FirstOrDefault(a => a.system == system && fits(a));

    /// <summary>Opens a session: the response carries its cookie.</summary>
    public static Resp Open(Account a, Resp resp)
    {
        var token = rnd.Next().ToString("x8") + rnd.Next().ToString("x8");
        sessions[token] = a;
        states[token] = new();
        resp.SetCookie = token;
        return resp;
    }

    /// <summary>The bookings of the system from the first to the last day, in data-file order.</summary>
    public static List<Booking> Bookings(string system, DateTime from, DateTime to) =>
        Db.bookings.Where(b => b.system == system && b.Day >= from && b.Day <= to).ToList();

    public static DateTime Day(string ddMMyyyy) =>
        DateTime.TryParseExact(ddMMyyyy, new[] { "dd/MM/yyyy", "dd.MM.yyyy" }, null, System.Globalization.DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    public static string Amount(decimal d, char mark = '.') => d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Replace('.', mark);

    public static string E(string s) => WebUtility.HtmlEncode(s ?? "");

    public static string Page(string title, string body, string bodyAttrs = "") =>
        $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{title}</title></head><body{bodyAttrs}>\n{body}\n</body></html>";
}
