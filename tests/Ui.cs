using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using VelvoDor;

/// <summary>Drives the main window as a user would, against the portal replacement.</summary>
static class Ui
{
    public static Form1 Open(language.lang lng = language.lang.turkce)
    {
        var form = new Form1(lng);
        form.Show();
        Application.DoEvents();
        return form;
    }

    /// <summary>A run with the sample file's account of the system; another password where given.</summary>
    public static Form1 RunAs(string tag, string day, string password = null, string pnr = "")
    {
        var a = Account(tag);
        return Run(tag, day, (string)a["user"], password ?? (string)a["password"], (string)a["agentId"], pnr);
    }

    /// <summary>Fills the boxes, presses Start and waits for the run to end.</summary>
    public static Form1 Run(string tag, string day, string user, string password, string agentId = "", string pnr = "", Form1 form = null)
    {
        form = form ?? Open();
        form.comboAirline.Text = tag;
        form.dateTimePicker1.Value = DateTime.ParseExact(day, "yyyy-MM-dd", null);
        form.textUser.Text = user;
        form.textPassword.Text = password;
        form.textAgentId.Text = agentId;
        form.textPNR.Text = pnr;
        form.btnStart.PerformClick();
        Pump(() => !form.inAction);
        return form;
    }

    /// <summary>Opens a portal session by filling the portal's own login form in the window's browser.</summary>
    public static Form1 LogIn(string loginUrl, Action<HtmlDocument> fill, Form1 form = null)
    {
        form = form ?? Open();
        form.webBrowser1.Navigate(loginUrl);
        Pump(() => form.webBrowser1.Document?.All.GetElementsByName("PASSWORD").Count > 0);
        fill(form.webBrowser1.Document);
        Pump(() => form.webBrowser1.Url.AbsolutePath != "/index.jsp");
        return form;
    }

    public static void Set(HtmlDocument doc, string name, string value) => doc.All.GetElementsByName(name)[0].SetAttribute("value", value);

    public static void Pump(Func<bool> done, int seconds = 60)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
        Application.DoEvents();
    }

    /// <summary>The list rows as text, one string array per row.</summary>
    public static List<string[]> Rows(Form1 form) =>
        form.listView1.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();

    static readonly Dictionary<string, object> data = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json")));

    /// <summary>The sample file's bookings of one system and day.</summary>
    public static List<Dictionary<string, object>> Bookings(string tag, string day) =>
        ((object[])data["bookings"]).Cast<Dictionary<string, object>>().Where(b => (string)b["system"] == tag && (string)b["date"] == day).ToList();

    public static Dictionary<string, object> Account(string tag) =>
        ((object[])data["accounts"]).Cast<Dictionary<string, object>>().First(a => (string)a["system"] == tag);

    public static IEnumerable<Dictionary<string, object>> Items(Dictionary<string, object> booking, string key) =>
        ((object[])booking[key]).Cast<Dictionary<string, object>>();

    public static string Amount(object value) => Convert.ToDecimal(value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
}

static class Expect
{
    static decimal D(object v) => Convert.ToDecimal(v);

    /// <summary>
    /// Checks one list row per passenger of the bookings, in order: status, PNR, ticket, gender,
    /// name, the flights' slots, the amounts (as numbers, with a later fee added to the
    /// surcharge) and the sales point.
    /// </summary>
    public static void Rows(Form1 form, IEnumerable<Dictionary<string, object>> bookings, Func<string, string> flightNo)
    {
        var rows = Ui.Rows(form);
        var expected = bookings.SelectMany(b => Ui.Items(b, "passengers").Select(p => new { b, p })).ToList();
        Xunit.Assert.Equal(expected.Count, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            var b = expected[i].b; var p = expected[i].p; var row = rows[i];
            Xunit.Assert.Equal(new[] { "Card", (string)b["pnr"], (string)p["ticket"], (string)p["title"], p["first"] + " " + p["last"] }, row.Take(5));
            int slot = 5;
            foreach (var f in Ui.Items(b, "flights"))
            {
                Xunit.Assert.Equal(new[] { flightNo((string)f["no"]), (string)f["date"], f["from"] + "/" + f["to"], f["dep"] + "/" + f["arr"] }, row.Skip(slot).Take(4));
                slot += 4;
            }
            var fee = p.ContainsKey("fee") ? D(p["fee"]) : 0;
            var amounts = new[] { D(p["fare"]), D(p["tax"]), D(p["surcharge"]) + fee, D(p["fare"]) + D(p["tax"]) + D(p["surcharge"]) + fee };
            Xunit.Assert.Equal(amounts, row.Skip(21).Take(4).Select(a => decimal.Parse(a, System.Globalization.CultureInfo.InvariantCulture)));
            Xunit.Assert.Equal((string)b["salesPoint"], row[25]);
        }
    }
}
