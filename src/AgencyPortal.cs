using System;
using System.Windows.Forms;

namespace VelvoDor
{
    /// <summary>
    /// The staged page machine that the GTS, CRN, ATR, THY and THYKB handlers share, as their
    /// agency portals have the same login, the same list of the day's bookings and one page per
    /// booking. NewPage maps the page path to Stage and ProcessPage acts on the document. Bookings
    /// are opened by CurrentRez; CurrentTicket counts passengers, with an empty ticket added per
    /// extra passenger.
    /// </summary>
    public abstract class AgencyPortal
    {
        protected WebBrowser wb;
        protected HtmlDocument wbDoc;
        protected Form1 FRM;
        int Stage = 0;

        protected AgencyPortal(Form1 frm1)
        {
            FRM = frm1;
        }

        public virtual void init(WebBrowser wb1)
        {
            wb = wb1;
        }

        public void NewPage(string url)
        {
            Uri uri = new Uri(url);
            switch (uri.LocalPath)
            {
                case "/login":
                    // A refused login comes back to the login page with "failed" in the query.
                    Stage = uri.Query.Contains("failed") ? -1 : 0;
                    break;
                case "/home":
                    Stage = 1;
                    break;
                case "/bookings":
                    Stage = 2;
                    break;
                case "/booking":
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
                    FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                    FRM.Finish();
                    break;
                case 0:
                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);
                    wbDoc.GetElementById("username").SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                    wbDoc.GetElementById("password").SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                    wbDoc.GetElementById("agentId").SetAttribute("value", FRM.Aktarma.giris_agent_id);
                    wbDoc.GetElementById("loginBtn").InvokeMember("click");
                    break;
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    wb.Navigate(new Uri(wb.Url, "/bookings?date=" + Uri.EscapeDataString(FRM.Aktarma.str_tarih)));
                    break;
                case 2:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);
                    foreach (HtmlElement link in wbDoc.GetElementsByTagName("a"))
                    {
                        if (link.GetAttribute("className") != "booking")
                            continue;
                        Form1.Ticket_Struct ticket = new Form1.Ticket_Struct();
                        ticket.url = link.GetAttribute("href");
                        ticket.biletno = link.InnerText;
                        ticket.pnr = link.GetAttribute("data-pnr");
                        ticket.status = Form1.TicketStatus.Card;
                        // A PNR typed in textPNR keeps only that booking.
                        if (FRM.textPNR.Text.Trim() == "" || ticket.pnr == FRM.textPNR.Text.Trim())
                            FRM.TicketList.Add(ticket);
                    }
                    if (FRM.TicketList.Count == 0)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                        break;
                    }
                    FRM.RezCount = FRM.TicketList.Count;
                    FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_);
                    FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count + " " + FRM.lang.fetch_info_res_count2;
                    FRM.NextRez();
                    if (FRM.inAction)
                        OpenBooking();
                    break;
                case 3:
                    BookingPage();
                    break;
            }
        }

        /// <summary>Opens the booking at CurrentRez.</summary>
        protected virtual void OpenBooking()
        {
            FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
            wb.Navigate(FRM.TicketList[FRM.CurrentRez].url);
        }

        /// <summary>Reads the booking page into a reservation.</summary>
        protected virtual void BookingPage()
        {
            Form1.Rezervasyon rez = new Form1.Rezervasyon();
            rez.pnr = FRM.TicketList[FRM.CurrentRez].pnr;
            rez.url = FRM.TicketList[FRM.CurrentRez].url;
            rez.satis_yeri = wbDoc.GetElementById("salesPoint").InnerText;
            Form1.Acente_Struct acente = new Form1.Acente_Struct();
            acente.ad = wbDoc.GetElementById("agency").InnerText;
            acente.email = wbDoc.GetElementById("email").InnerText;
            acente.telefon = wbDoc.GetElementById("phone").InnerText;
            rez.acente = acente;
            // Passenger rows: title, first name, surname, ticket, fare, tax, surcharge.
            foreach (HtmlElement row in Rows("passengers"))
            {
                HtmlElementCollection td = row.GetElementsByTagName("td");
                Form1.Yolcu_Struct yolcu = new Form1.Yolcu_Struct();
                yolcu.status = Form1.TicketStatus.Card;
                yolcu.cinsiyet = FRM.ConvertGender(td[0].InnerText);
                yolcu.ad = td[1].InnerText;
                yolcu.soyad = td[2].InnerText;
                yolcu.bilet_no = td[3].InnerText;
                yolcu.ucret = FRM.EvalPriceExp(td[4].InnerText);
                yolcu.vergi = FRM.EvalPriceExp(td[5].InnerText);
                yolcu.surcharge = FRM.EvalPriceExp(td[6].InnerText);
                yolcu.fiyat = FRM.EvalPriceExp(yolcu.ucret + "\n" + yolcu.vergi + "\n" + yolcu.surcharge);
                rez.yolcular.Add(yolcu);
                FRM.CurrentTicket++;
                if (rez.yolcular.Count > 1)
                    FRM.TicketList.Add(new Form1.Ticket_Struct());
            }
            // Flight rows: number, from, to, date, departure, arrival.
            foreach (HtmlElement row in Rows("flights"))
            {
                HtmlElementCollection td = row.GetElementsByTagName("td");
                Form1.Ucus_Struct ucus = new Form1.Ucus_Struct();
                ucus.ucus_no = td[0].InnerText;
                ucus.kalkis_yeri = td[1].InnerText;
                ucus.varis_yeri = td[2].InnerText;
                ucus.tarih = td[3].InnerText;
                ucus.kalkis_saati = td[4].InnerText;
                ucus.varis_saati = td[5].InnerText;
                rez.ucuslar.Add(ucus);
            }
            Add(rez);
        }

        /// <summary>Adds the reservation and its rows, then opens the next booking or ends the run.</summary>
        protected void Add(Form1.Rezervasyon rez)
        {
            FRM.Rezervasyonlar.Add(rez);
            FRM.AddReztoList(rez);
            FRM.CurrentRez++;
            FRM.NextRez();
            if (FRM.inAction)
                OpenBooking();
        }

        /// <summary>The body rows of the table with this id.</summary>
        HtmlElementCollection Rows(string tableId)
        {
            return wbDoc.GetElementById(tableId).GetElementsByTagName("tbody")[0].GetElementsByTagName("tr");
        }
    }
}
