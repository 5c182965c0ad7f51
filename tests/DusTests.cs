/*
 * Runs DUS against the sample data in three ways. A full day expects only bookings without a
 * status key. A second day is narrowed to one PNR. A third run logs in through the portal's PIN
 * form, where only the agent id is filled in.
 */
using System.Linq;
using VelvoDor;
using Xunit;

public class DusTests
{
    [Fact]
    public void ListsTheConfirmedBookingsOfTheDay()
    {
        var form = Ui.RunAs("DUS", "2026-12-01");
        // Bookings in the sample file that carry a status key are expected to be left out of the
        // list.
        var expected = Ui.Bookings("DUS", "2026-12-01").Where(b => !b.ContainsKey("status")).ToList();
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Assert.Equal(expected.Select(b => (string)b["pnr"]), form.Rezervasyonlar.Select(r => r.pnr));
        Expect.Rows(form, expected, no => no.Replace(" ", ""));
    }

    [Fact]
    public void PnrNarrowsTheRunToThatBooking()
    {
        var form = Ui.RunAs("DUS", "2026-12-02", pnr: "DSR5T1");
        var rows = Ui.Rows(form);
        Assert.Equal(new[] { "DSR5T1" }, form.Rezervasyonlar.Select(r => r.pnr));
        Assert.Equal(new[] { "ALI KAYA", "ZEYNEP KAYA", "EMRE KAYA" }, rows.Select(r => r[4]));
        // Row 2 is the third passenger; cells 17 to 20 are the fourth flight slot, since slots
        // start at cell 5 and take four cells each.
        Assert.Equal(new[] { "DS114", "03.01.2027", "IST/DUS", "12:00/14:20" }, rows[2].Skip(17).Take(4));
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void PinFormLogsInWithTheAgentId()
    {
        var form = Ui.Open();
        form.webBrowser1.Navigate("https://www.dusair.de/Default.aspx?login=pin");
        Ui.Pump(() => form.webBrowser1.Document?.GetElementById("ContentPlaceHolder1_TBPINCode") != null);
        // User and password are passed empty, so the login rests on the agent id typed into the
        // PIN form already open in the browser.
        form = Ui.Run("DUS", "2026-12-01", "", "", (string)Ui.Account("DUS")["agentId"], form: form);
        Assert.Equal(new[] { "DS7K2P", "DS9QX4" }, form.Rezervasyonlar.Select(r => r.pnr));
    }
}
