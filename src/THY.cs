using System.Windows.Forms;

namespace VelvoDor
{
    /// <summary>
    /// The THY agency portal: logs in with the Sonic code, Sonic password and city code (the
    /// window's user, password and agent-id boxes), lists the day's tickets and reads each ticket's
    /// QuickRes answer through THY_Parse (method 1), one reservation per ticket.
    /// </summary>
    public class THY : AgencyPortal
    {
        protected THY_Parse parser = new THY_Parse();

        public THY(Form1 frm1) : base(frm1)
        {
        }

        public override void init(WebBrowser wb1)
        {
            base.init(wb1);
            parser.initParser(wb, Received);
        }

        /// <summary>Asks for the ticket's QuickRes answer from the list page, where the request script is injected once.</summary>
        protected override void OpenBooking()
        {
            FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
            if (wb.Document.GetElementById("ams_http_response") == null)
                parser.InjectJavascript();
            parser.CallJavascript(FRM.TicketList[FRM.CurrentRez].url, 1);
        }

        /// <summary>THY_Parse's callback: the reservation of one ticket.</summary>
        protected virtual void Received(Form1.Rezervasyon rez)
        {
            if (!FRM.inAction)
                return;
            rez.url = FRM.TicketList[FRM.CurrentRez].url;
            FRM.CurrentTicket++;
            Add(rez);
        }
    }
}
