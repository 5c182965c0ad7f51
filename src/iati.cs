/*
 * Runs a session on a second agent portal with the same page-driven state machine: NewPage maps
 * the page path to Stage and ProcessPage acts on the document. It logs in, filters the finalized
 * orders to the chosen day and one status, and stores one TicketList entry per order. It then
 * opens each order's detail page to read flights, passengers and contact into a Form1.Rezervasyon.
 * Detail pages are indexed by FRM.CurrentRez, because each TicketList entry stands for a whole
 * order, while CurrentTicket counts passengers.
 */
using System;
using System.Windows.Forms;

namespace VelvoDor
{
    public class IATI
    {
        WebBrowser wb;
        HtmlDocument wbDoc;
        /// <summary>
        /// -2 marks that no main page has loaded yet, so NewPage can tell the first main-page load
        /// (go to login) from later ones.
        /// </summary>
        int Stage = -2;
        Form1 FRM;


        public IATI(Form1 frm1)
        {
            FRM = frm1;
        }

        public void init(WebBrowser wb1)
        {
            wb = wb1;
        }

        public void NewPage(string url)
        {
            Uri myURL = new Uri(url);
            bool dorun = true;
            switch (myURL.LocalPath)
            {
                case "/agent/main":
                    // First load of the main page gives 0 (login). After the login submit, the
                    // main page loads again and gives -1, which checks whether the session is
                    // logged in.
                    Stage = (Stage != -2) ? -1 : 0;
                    break;
                case "/agent/orders/finalized":
                    // The orders page loads twice: Stage 1 becomes 2 to set the filter, and the
                    // filtered result becomes 3 to collect orders.
                    Stage = (Stage == 1) ? 2 : 3;
                    break;
                case "/agent/order/detail/approved":
                    Stage = 4;
                    break;
                default:
                    // Unlike the other portal's handler, pages not listed here trigger nothing.
                    dorun = false;
                    break;
            }
            if (dorun)
                ProcessPage();
        }


        private void ProcessPage()
        {
            wbDoc = wb.Document;

            switch (Stage)
            {
                case -1:
                    // A page with an element whose id is animation ends the run with StatError_.
                    // Otherwise the div of class agentId in the header confirms the login, and
                    // Stage 1 runs at once without waiting for another page load.
                    if (wbDoc.GetElementById("animation") != null)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                        FRM.Finish();
                        break;
                    }
                    HtmlElementCollection tagHeaders = wbDoc.GetElementById("header").GetElementsByTagName("div");
                    foreach (HtmlElement h in tagHeaders)
                    {
                        if (h.GetAttribute("className") == "agentId")
                        {
                            Stage = 1;
                            ProcessPage();
                        }
                    }
                    break;
                case 0:
                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);
                    // When the page already shows the agent id label, the session is logged in, so
                    // login is skipped and the orders page is requested right away.
                    if (wbDoc.Body.InnerText.Contains("Agentur ID"))
                    {
                        Stage = 1;
                        ProcessPage();
                        break;
                    }
                    try
                    {
                        wbDoc.GetElementById("username").SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                        wbDoc.GetElementById("password").SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                        wbDoc.GetElementById("loginBtn").InvokeMember("click");
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    wb.Navigate("https://agent.iati.de/agent/orders/finalized");
                    break;
                case 2:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);


                    // From and to are the same day, so no filtering of the results by date is
                    // needed later.
                    wbDoc.GetElementById("fromDateText").SetAttribute("value", FRM.Aktarma.str_tarih);
                    wbDoc.GetElementById("toDateText").SetAttribute("value", FRM.Aktarma.str_tarih);

                    // secim yaptirip, segmentin secilmis olmasini sagliyorum
                    HtmlElementCollection tageleman = wbDoc.GetElementById("selStatus").GetElementsByTagName("option");
                    // Clears every option and selects only the one with this text, so the search
                    // returns orders of a single status.
                    foreach (HtmlElement item in tageleman)
                    {
                        item.SetAttribute("selected", "");
                        if (item.InnerText == "Gebucht")
                        {
                            item.SetAttribute("selected", "selected");
                        }
                    }

                    // secim yapildiktan sonra buton click fonksiyonu calisiyor
                    wbDoc.GetElementById("btnShow").InvokeMember("click");
                    break;

                case 3:
                    Form1.Ticket_Struct tmp_biletstruct = new Form1.Ticket_Struct();
                    bool newRezFound = false;
                    HtmlElementCollection contentDivs = wbDoc.GetElementById("innerContent").GetElementsByTagName("div");
                    foreach (HtmlElement contentDiv in contentDivs)
                    {
                        // The sales place comes from the second span of the first half aheader div
                        // and is copied to every order collected below.
                        if (contentDiv.GetAttribute("className").Contains("half aheader"))
                        {
                            tmp_biletstruct.satis_yeri = contentDiv.GetElementsByTagName("span")[1].InnerText;
                            break;
                        }
                    }

                    HtmlElementCollection tr_s = wbDoc.GetElementsByTagName("tr");
                    foreach (HtmlElement tr in tr_s)
                    {
                        if (tr.GetAttribute("className").Contains("searching"))
                        {              
                            HtmlElementCollection cells = tr.GetElementsByTagName("td");
                            newRezFound = true;
                            // ParseParantez pulls the order id out of the row markup; the id is
                            // put into the detail URL, which NewPage maps to Stage 4.
                            string orderId = FRM.ParseParantez(tr.OuterHtml);
                            tmp_biletstruct.url = "https://agent.iati.de/agent/order/detail/approved?id=" + orderId;
                            // biletnogreensee etiketinde biletnolar olmadigi icin biletlerden alamiyoruz
                            // o yuzden sadece rezervasyon alinarak bilgiler tamamlanir
                            tmp_biletstruct.pnr = cells[10].InnerText;
                            tmp_biletstruct.status = Form1.TicketStatus.Card;
                            FRM.TicketList.Add(tmp_biletstruct);
                            FRM.RezCount++;
                        }
                    }
                    // With no result rows, the run ends as not found (ErrInvList_) before any PNR filtering.
                    if (!newRezFound)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                        break;
                    }

                    // A pnr typed in textPNR narrows the list to that order only.
                    if (FRM.textPNR.Text.Trim() != "")
                    {
                        getsinglePNR_Tickets(FRM.textPNR.Text.Trim());
                    }

                    // sonra tamam yaziyor

                    if (FRM.TicketList.Count > 0)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_);
                        FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count + " " + FRM.lang.fetch_info_res_count2;
                        FRM.NextRez();
                        if (FRM.inAction)
                        {
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                        }
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    break;
                case 4:
                    FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
                    Form1.Rezervasyon RezBilgileri = new Form1.Rezervasyon();
                    // The entry for this order is found by CurrentRez; CurrentTicket advances per
                    // passenger further down.
                    RezBilgileri.satis_yeri = FRM.TicketList[FRM.CurrentRez].satis_yeri;
                    RezBilgileri.url = FRM.TicketList[FRM.CurrentRez].url;
                    RezBilgileri.pnr = FRM.TicketList[FRM.CurrentRez].pnr;

                    // Each table is found by a header cell text; if any is missing, getTable
                    // returns null and the calls below throw.
                    HtmlElement htmlTableFly = getTable("Fluggesellschaft");
                    HtmlElement htmlTablePax = getTable("Passagier");
                    HtmlElement htmlTableContact = getTable("E-Mail");
                    // Row 1 of the contact table holds email in cell 0 and phone in cell 1.
                    HtmlElementCollection contactCells = htmlTableContact.GetElementsByTagName("tr")[1].GetElementsByTagName("td");

                    Form1.Acente_Struct contact = new Form1.Acente_Struct();
                    contact.ad = "";
                    contact.email = contactCells[0].InnerText;
                    contact.telefon = contactCells[1].InnerText;
                    if (contact.telefon == null)
                    {
                      contact.telefon=  contactCells[2].InnerText;
                    }
                    RezBilgileri.acente = contact;

                    // ctr++ makes the first row (the header) fail the test and counts every row
                    // after it.
                    int ctr = 0;
                    foreach (HtmlElement row in htmlTableFly.GetElementsByTagName("tr"))
                    {
                        if (ctr++ != 0)
                        {
                                try
                                {
                                    HtmlElementCollection cells = row.GetElementsByTagName("td");
                                    Form1.Ucus_Struct ucus = new Form1.Ucus_Struct();
                                    ucus.ucus_no = cells[1].InnerText;
                                    ucus.kalkis_yeri = FRM.ParseParantez(cells[3].InnerText);
                                    ucus.varis_yeri = FRM.ParseParantez(cells[4].InnerText);
                                    // Cell 6 holds departure as date and time separated by a dash;
                                    // only the time part after the dash is taken from cell 7.
                                    ucus.tarih = cells[6].InnerText.Split('-')[0].Trim();
                                    ucus.kalkis_saati = cells[6].InnerText.Split('-')[1].Trim();
                                    ucus.varis_saati = cells[7].InnerText.Split('-')[1].Trim();
                                    RezBilgileri.ucuslar.Add(ucus);
                                }
                                catch (Exception)
                                {
                                }
                        }
                    }
                    int Hescode = 0;
                    ctr = 0;
                    foreach (HtmlElement row in htmlTablePax.GetElementsByTagName("tr"))
                    {
                        HtmlElementCollection cells = row.GetElementsByTagName("td");
                        // A header cell HES Code in column 5 shifts every later column by one, so
                        // Hescode is added to those indexes. Example: with that column, the ticket
                        // number is read from cell 6 and ucret from cell 9.
                        if (ctr == 0 && row.GetElementsByTagName("td")[5].InnerText == "HES Code")
                        {
                            Hescode = 1;
                        }
                        if (ctr++ > 0 && cells.Count > 5)
                        {
                            try
                            {
                                Form1.Yolcu_Struct virtual_Yolcu = new Form1.Yolcu_Struct();
                                virtual_Yolcu.status = Form1.TicketStatus.Card;
                                try
                                {
                                    virtual_Yolcu.bilet_no = cells[5 + Hescode].InnerText;
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {
                                    // Erwachsen=yetiskin Herr=Bay  Frau=Hanim Kind=Cocuk
                                    string passengerType = cells[0].InnerText;
                                    string title = cells[1].InnerText;
                                    // cinsiyet bilgisi
                                    if (passengerType.Contains("Erwachsen"))
                                    {
                                        // Kleinkind is tested before Kind further down because
                                        // Kind is contained in Kleinkind, and the other order
                                        // would mark infants as CHD.
                                        if (title == "Herr")
                                            virtual_Yolcu.cinsiyet = "MR";
                                        else if (title == "Frau")
                                            virtual_Yolcu.cinsiyet = "MRS";
                                    }
                                    // Yolcu Tipi
                                    else if (passengerType.Contains("Kleinkind"))
                                        virtual_Yolcu.cinsiyet = "INF";
                                    else if (passengerType.Contains("Kind"))
                                        virtual_Yolcu.cinsiyet = "CHD";
                                }
                                catch (Exception)
                                {
                                }
                                // Surname GivenName Olayi
                                virtual_Yolcu.ad = cells[2].InnerText;
                                virtual_Yolcu.soyad = cells[3].InnerText;

                                // Price olayi
                                virtual_Yolcu.ucret = cells[8 + Hescode].InnerText.ToString();
                                // Vergiler olayi toplam hepsini
                                try
                                {
                                    // vergi is the sum of the two cells after ucret, and surcharge
                                    // the sum of the next two.
                                    virtual_Yolcu.vergi = FRM.EvalPriceExp(cells[9 + Hescode].InnerText.Trim() + "\n" + cells[10 + Hescode].InnerText.Trim());
                                }
                                catch (Exception)
                                {
                                }

                                // surchargaleri aktarma
                                try
                                {
                                    virtual_Yolcu.surcharge = FRM.EvalPriceExp(cells[11 + Hescode].InnerText.Trim() + "\n" + cells[12 + Hescode].InnerText.Trim());
                                }
                                catch (Exception)
                                {
                                }

                                // Bilet toplam fiyati
                                try
                                {
                                    // fiyat is recomputed as ucret plus vergi plus surcharge
                                    // instead of being read from the page.
                                    virtual_Yolcu.fiyat = FRM.EvalPriceExp(virtual_Yolcu.ucret + "\n" + virtual_Yolcu.vergi + "\n" + virtual_Yolcu.surcharge);
                                }
                                catch (Exception)
                                {
                                }

                                RezBilgileri.yolcular.Add(virtual_Yolcu);
                                FRM.CurrentTicket++;
                                // The header row leaves ctr at 1 and the first passenger at 2, so
                                // from the second passenger on an empty Ticket_Struct is appended
                                // at the end of TicketList: its Count grows by one per extra
                                // passenger.
                                if (ctr > 2)
                                {
                                    FRM.TicketList.Add(new Form1.Ticket_Struct());
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    FRM.Rezervasyonlar.Add(RezBilgileri);
                    // bi ara gelsin yaziyor
                    FRM.AddReztoList(FRM.Rezervasyonlar[FRM.Rezervasyonlar.Count - 1]);
                    FRM.CurrentRez++;
                    FRM.NextRez();
                    if (FRM.inAction)
                    {
                        // The next order's url is looked up by CurrentRez, which was just advanced
                        // once for this order.
                        wb.Navigate(FRM.TicketList[FRM.CurrentRez].url);
                    }
                    break;
                default:
                    Stage = 0;
                    break;
            }
        }

        /// <summary>
        /// Returns the grandparent of the first formtitle row that has a cell with exactly this
        /// text (normally the table through its tbody), or null when no such row exists.
        /// </summary>
        private HtmlElement getTable(string tableheader)
        {
            foreach (HtmlElement htmlTable in wbDoc.GetElementsByTagName("table"))
            {
                foreach (HtmlElement item in htmlTable.GetElementsByTagName("tr"))
                {
                    if (item.GetAttribute("className").Contains("formtitle"))
                    {
                        foreach (HtmlElement komut_element in item.GetElementsByTagName("td"))
                        {
                            if (komut_element.InnerText == tableheader)
                                return item.Parent.Parent;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps only the orders whose pnr equals pnr_text exactly and sets RezCount to how many
        /// were kept. tempTicketList is scratch space and is empty again on return.
        /// </summary>
        private void getsinglePNR_Tickets(string pnr_text)
        {
            FRM.tempTicketList.Clear();
            FRM.RezCount = 0;
            foreach (var item in FRM.TicketList)
            {
                if (item.pnr == pnr_text)
                {
                    FRM.RezCount++;
                    FRM.tempTicketList.Add(item);
                }
            }
            FRM.TicketList.Clear();
            FRM.TicketList.AddRange(FRM.tempTicketList);
            FRM.tempTicketList.Clear();
        }
    }
}
