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
