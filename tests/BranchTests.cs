/*
 * Drives the window through three paths that end without reservations: a day with no bookings, a
 * login with a wrong password, and Stop pressed right after Start. Each case checks that nothing
 * was collected and which status text the window is left showing.
 */
using VelvoDor;
using Xunit;

/// <summary>Each handler's own empty-day and refused-login branches, and Stop.</summary>
public class BranchTests
{
    [Theory]
    [InlineData("DUS", "2026-12-05")]
    [InlineData("IATI", "2026-12-04")]
    [InlineData("SNX", "2026-12-02")]
    [InlineData("THYKB", "2026-12-04")]
    [InlineData("CRN", "2026-12-05")]
    public void EmptyDayEndsWithNotFound(string tag, string day)
    {
        var form = Ui.RunAs(tag, day);
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.mig_status_notfound, form.toolStripStatusLabel1.Text);
    }

    [Theory]
    [InlineData("DUS")]
    [InlineData("IATI")]
    [InlineData("SNX")]
    [InlineData("THY")]
    [InlineData("GTS")]
    public void RefusedLoginEndsWithError(string tag)
    {
        var form = Ui.RunAs(tag, "2026-12-01", password: "wrong");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.conn_status_error, form.toolStripStatusLabel1.Text);
        // Ui.Run stops waiting after 60 seconds even if inAction is still true, so this shows the
        // refused login actually ended the run.
        Assert.False(form.inAction);
    }

    [Fact]
    public void StopEndsTheRun()
    {
        var form = Ui.Open();
        form.comboAirline.Text = "DUS";
        form.dateTimePicker1.Value = new System.DateTime(2026, 12, 1);
        form.btnStart.PerformClick();
        form.btnStop.PerformClick();
        // The condition never holds, so this only processes messages for three seconds, giving the
        // stopped run time to settle before the checks.
        Ui.Pump(() => false, 3);
        Assert.False(form.inAction);
        Assert.True(form.btnStart.Enabled);
        Assert.Empty(form.Rezervasyonlar);
    }
}
