using System.Linq;
using VelvoDor;
using Xunit;

public class DusTests
{
    static Form1 Run(string day, string password = null, string pnr = "")
    {
        var account = Ui.Account("DUS");
        return Ui.Run("DUS", day, (string)account["user"], password ?? (string)account["password"], "", pnr);
    }

    [Fact]
    public void ListsTheConfirmedBookingsOfTheDay()
    {
        var form = Run("2026-12-01");
        var expected = Ui.Bookings("DUS", "2026-12-01").Where(b => !b.ContainsKey("status")).ToList();
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Assert.Equal(expected.Select(b => (string)b["pnr"]), form.Rezervasyonlar.Select(r => r.pnr));
        var rows = Ui.Rows(form);
        var passengers = expected.SelectMany(b => Ui.Items(b, "passengers").Select(p => new { b, p })).ToList();
        Assert.Equal(passengers.Count, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            var b = passengers[i].b; var p = passengers[i].p;
            var flight = Ui.Items(b, "flights").First();
            Assert.Equal(new[] { "Card", (string)b["pnr"], (string)p["ticket"], (string)p["title"], p["first"] + " " + p["last"],
                ((string)flight["no"]).Replace(" ", ""), (string)flight["date"], flight["from"] + "/" + flight["to"], flight["dep"] + "/" + flight["arr"] }, rows[i].Take(9));
            Assert.Equal(new[] { Ui.Amount(p["fare"]), Ui.Amount(p["tax"]), Ui.Amount(p["surcharge"]),
                Ui.Amount((decimal)p["fare"] + (decimal)p["tax"] + (decimal)p["surcharge"]), (string)b["salesPoint"] }, rows[i].Skip(21).Take(5));
        }
    }
}
