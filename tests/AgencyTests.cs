using System.Linq;
using VelvoDor;
using Xunit;

/// <summary>GTS, CRN and ATR share AgencyPortal: one job test each, the branches once.</summary>
public class AgencyTests
{
    static Form1 Run(string tag, string day, string password = null, string pnr = "")
    {
        var a = Ui.Account(tag);
        return Ui.Run(tag, day, (string)a["user"], password ?? (string)a["password"], (string)a["agentId"], pnr);
    }

    [Theory]
    [InlineData("GTS")]
    [InlineData("CRN")]
    [InlineData("ATR")]
    public void ListsTheBookingsOfTheDay(string tag)
    {
        var form = Run(tag, "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings(tag, "2026-12-01"), no => no);
    }

    [Fact]
    public void PnrNarrowsTheRun()
    {
        var form = Run("ATR", "2026-12-01", pnr: "AT4N5P");
        Expect.Rows(form, Ui.Bookings("ATR", "2026-12-01").Where(b => (string)b["pnr"] == "AT4N5P"), no => no);
    }

    [Fact]
    public void EmptyDayEndsWithNotFound()
    {
        var form = Run("CRN", "2026-12-05");
        Assert.Equal(form.lang.mig_status_notfound, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void WrongLoginEndsWithError()
    {
        var form = Run("GTS", "2026-12-01", password: "wrong");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.conn_status_error, form.toolStripStatusLabel1.Text);
    }
}
