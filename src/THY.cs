using System;
using System.Windows.Forms;

namespace VelvoDor
{
    /// <summary>
    /// The THY agency portal: logs in with the Sonic code, Sonic password and city code, opens the
    /// day's ticket list and reads each ticket's QuickRes answer through THY_Parse (method 1).
    /// The pages drive a staged machine as in the other handlers: NewPage maps the page path to
    /// Stage and ProcessPage acts on the document.
    /// </summary>
    public class THY
    {
        protected WebBrowser wb;
        protected HtmlDocument wbDoc;
        protected Form1 FRM;
        protected THY_Parse parser = new THY_Parse();
        protected int Stage = 0;

        public THY(Form1 frm1)
        {
            FRM = frm1;
        }

        public void init(WebBrowser wb1)
        {
            wb = wb1;
            parser.initParser(wb, Received);
        }

        public void NewPage(string url)
        {
            Uri uri = new Uri(url);
            switch (uri.LocalPath)
            {
                case "/login":
                    // The portal answers a refused login with its login page and "failed" in the query.
                    Stage = uri.Query.Contains("failed") ? -1 : 0;
                    break;
                case "/home":
                    Stage = 1;
                    break;
                case "/tickets":
                    Stage = 2;
                    break;
                case "/ticket":
                    Stage = 3;
                    break;
                default:
                    return;
            }
            ProcessPage();
        }

        void ProcessPage()
        {
            wbDoc = wb.Document;
            switch (Stage)
            {
                case -1:
                    FRM.ConnectionStatus(1);
                    FRM.Finish();
                    break;
                case 0:
                    FRM.ConnectionStatus(2);
                    wbDoc.GetElementById("sonicCode").SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                    wbDoc.GetElementById("sonicPassword").SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                    wbDoc.GetElementById("cityCode").SetAttribute("value", FRM.Aktarma.giris_agent_id);
                    wbDoc.GetElementById("loginBtn").InvokeMember("click");
                    break;
                case 1:
                    FRM.ConnectionStatus(3);
                    wb.Navigate(new Uri(wb.Url, "/tickets?date=" + Uri.EscapeDataString(FRM.Aktarma.str_tarih)));
                    break;
                case 2:
                    FRM.ConnectionStatus(4);
                    // One link of class ticket per ticket of the day; a PNR typed in textPNR keeps only that PNR's tickets.
                    foreach (HtmlElement link in wbDoc.GetElementsByTagName("a"))
                    {
                        if (link.GetAttribute("className") != "ticket")
                            continue;
                        Form1.Ticket_Struct ticket = new Form1.Ticket_Struct();
                        ticket.url = link.GetAttribute("href");
                        ticket.biletno = link.InnerText;
                        ticket.pnr = link.GetAttribute("data-pnr");
                        ticket.status = Form1.TicketStatus.Card;
                        if (FRM.textPNR.Text.Trim() == "" || ticket.pnr == FRM.textPNR.Text.Trim())
                            FRM.TicketList.Add(ticket);
                    }
                    if (FRM.TicketList.Count == 0)
                    {
                        FRM.ConnectionStatus(11);
                        FRM.Finish();
                        break;
                    }
                    FRM.RezCount = FRM.TicketList.Count;
                    FRM.ConnectionStatus(5);
                    FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count + " " + FRM.lang.fetch_info_res_count2;
                    parser.InjectJavascript();
                    FRM.NextRez();
                    if (FRM.inAction)
                        OpenTicket();
                    break;
                case 3:
                    TicketPage();
                    break;
            }
        }

        /// <summary>Asks for the current ticket's QuickRes answer; THY_Parse hands the reservation to Received.</summary>
        protected virtual void OpenTicket()
        {
            FRM.ConnectionStatus(6);
            parser.CallJavascript(FRM.TicketList[FRM.CurrentTicket].url, 1);
        }

        protected virtual void TicketPage()
        {
        }

        /// <summary>Adds the reservation and its rows, then goes on with the next ticket or ends the run.</summary>
        protected virtual void Received(Form1.Rezervasyon rez)
        {
            if (!FRM.inAction)
                return;
            rez.url = FRM.TicketList[FRM.CurrentTicket].url;
            FRM.Rezervasyonlar.Add(rez);
            FRM.AddReztoList(rez);
            FRM.CurrentTicket++;
            FRM.CurrentRez++;
            FRM.NextRez();
            if (FRM.inAction)
                OpenTicket();
        }
    }
}
