/*
 * Runs each of the three systems for one day and checks every list row against the sample file. It
 * then checks that a PNR limits an ATR run to that booking's rows.
 */
using System.Linq;
using VelvoDor;
using Xunit;

/// <summary>GTS, CRN and ATR share AgencyPortal: one job test each, the branches once.</summary>
public class AgencyTests
{
    [Theory]
    [InlineData("GTS")]
    [InlineData("CRN")]
    [InlineData("ATR")]
    public void ListsTheBookingsOfTheDay(string tag)
    {
        var form = Ui.RunAs(tag, "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        // The identity function passes flight numbers through unchanged, so the list must show
        // them exactly as the sample file stores them.
        Expect.Rows(form, Ui.Bookings(tag, "2026-12-01"), no => no);
    }

    [Fact]
    public void PnrNarrowsTheRun()
    {
        var form = Ui.RunAs("ATR", "2026-12-01", pnr: "AT4N5P");
        Expect.Rows(form, Ui.Bookings("ATR", "2026-12-01").Where(b => (string)b["pnr"] == "AT4N5P"), no => no);
    }

}
