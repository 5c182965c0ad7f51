/*
 * Drives a WebBrowser control through a booking site as a small state machine. NewPage maps each
 * loaded URL's path to a Stage, then ProcessPage acts on the current document for that stage: log
 * in (0), go to the bookings page (1), fill and submit the list filter (2), collect booking links
 * into FRM.TicketList (3), and read one booking view into a Form1.Rezervasyon (4). Stage -1 ends
 * the run with an error status. Stage is what carries progress from one page load to the next.
 * init must be called with the browser before the first NewPage, and after each booking
 * FRM.NextRez and FRM.inAction decide whether the next TicketList entry is loaded.
 */
using System;
using System.Windows.Forms;


namespace VelvoDor
{
    public class DUS
    {
        /// <summary>
        /// Set only by init; ProcessPage reads its Document on every call, so init has to run
        /// before any NewPage.
        /// </summary>
        private WebBrowser wb;
        /// <summary>
        /// Reassigned at the start of each ProcessPage, so it always holds the document of the most
        /// recently loaded page.
        /// </summary>
        private HtmlDocument wbDoc;
        /// <summary>
        /// FRM receives status updates, supplies login and filter values, and owns the ticket and
        /// booking lists that the stages fill.
        /// </summary>
        private Form1 FRM;
        /// <summary>
        /// -2 matches no case in ProcessPage, so if the first page loaded has a path NewPage does
        /// not list, the default branch only sets Stage to 0.
        /// </summary>
        private int Stage = -2;
        public DUS(Form1 frm1)
        {
            FRM = frm1;
        }
        public void init(WebBrowser wb1)
        {
            wb = wb1;
        }
        /// <summary>
        /// url must be absolute for new Uri. LocalPath is compared case-sensitively with the exact
        /// paths below. Any other path leaves Stage unchanged, so ProcessPage repeats the current
        /// stage's action on the new document.
        /// </summary>
        public void NewPage(string url)
        {
            Uri uri = new Uri(url);
            switch(uri.LocalPath)
            {
                case "/Error.aspx":
                    Stage = -1;
                    break;
                case "/Default.aspx":
                    Stage = 0;
                    break;
                case "/Home.aspx":
                    Stage = 1;
                    break;
                case "/PA_Bookings.aspx":
                    // PA_Bookings.aspx serves two stages. Arriving straight from Home (Stage 1)
                    // gives 2, which fills the filter. The page that returns after the list click
                    // comes in with Stage 2, giving 3, which reads the results. Any other earlier
                    // stage also gives 3.
                    Stage = (Stage == 1) ? 2 : 3;
                    break;
                case "/PA_BookingView2.aspx":
                    Stage = 4;
                    break;
            }
            ProcessPage();
        }

        void ProcessPage()
        {
            wbDoc = wb.Document;
            switch (Stage)
            {
//==============================================================================
// Error
//==============================================================================
                case -1:
                    FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                    FRM.Finish();
                    break;

//==============================================================================
// Login
//==============================================================================
                case 0:
                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);
                    // The agent link's href shows the login state: a logout URL means a session
                    // already exists, so Stage moves to 1 and is processed at once without waiting
                    // for another page load.
                    string linkAgent = wbDoc.GetElementById("HL_Agent").GetAttribute("href");
                    string Mesaj = wbDoc.GetElementById("ContentPlaceHolder1_LblMsg").InnerText;
                    if (linkAgent.Contains("Default.aspx?prcs=logout"))  //Login completed
                    {
                        Stage = 1;
                        ProcessPage();
                    }
                    else if (linkAgent.Contains("Default.aspx"))
                    {
                        HtmlElement btnLoginWithPin = wbDoc.GetElementById("ContentPlaceHolder1_BtnLoginWithPIN");
                        HtmlElement btnLogin = wbDoc.GetElementById("ContentPlaceHolder1_BT_Login");

                        // A null message is taken as no failed attempt yet. The email/password
                        // form is preferred; the PIN form is used only when the normal login
                        // button is absent.
                        if (Mesaj == null)
                        {
                            if (btnLogin != null)
                            {
                                wbDoc.GetElementById("ContentPlaceHolder1_TB_Email").SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                                wbDoc.GetElementById("ContentPlaceHolder1_TB_Password").SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                                btnLogin.InvokeMember("click");
                            }
                            else if (btnLoginWithPin != null)
                            {
                                wbDoc.GetElementById("ContentPlaceHolder1_TBPINCode").SetAttribute("value", FRM.Aktarma.giris_agent_id);
                                btnLoginWithPin.InvokeMember("click");
                            }
                        }
                        else
                            if (Mesaj.Contains("Yanlış") || Mesaj.Contains("Geçersiz"))
                            {
                                FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                                FRM.Finish();
                            }
                    }
                    break;

//==============================================================================
// Agent ticket
//==============================================================================        
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    // This navigation produces the next NewPage call, which turns Stage 1 into 2.
                    wb.Navigate("https://www.dusair.de/PA_Bookings.aspx");
                    break;

                case 2:
                    // Begin and end date both get str_tarih, so the list covers a single day.
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);
                    //Start Date
                    wbDoc.GetElementById("ContentPlaceHolder1_CL_BeginDate_TxtDate").SetAttribute("value", FRM.Aktarma.str_tarih);
                    //End Date
                    wbDoc.GetElementById("ContentPlaceHolder1_CL_EndDate_TxtDate").SetAttribute("value", FRM.Aktarma.str_tarih);
                    //PNR 
                    if (FRM.textPNR.Text.Trim() != "")
                    {
                        // The PNR filter is set only when the textbox is non-blank after trimming.
                        wbDoc.GetElementById("ContentPlaceHolder1_TB_PNR").SetAttribute("value", FRM.textPNR.Text.Trim());
                    }
                    //Rezervasyon Durumu
                    HtmlElementCollection statusOptions = wbDoc.GetElementById("ContentPlaceHolder1_DD_StatusID").GetElementsByTagName("option");
                    // Each option is deselected first, then any option matching by text or by
                    // value "3" is reselected, so an earlier default selection does not stay
                    // active.
                    foreach (HtmlElement statusOption in statusOptions)
                    {
                        statusOption.SetAttribute("selected", "");
                        if (statusOption.InnerText == "Onaylanmış" || statusOption.GetAttribute("value") == "3")
                        {
                            statusOption.SetAttribute("selected", "selected");
                        }
                    }
                    //Tarih Aralığı Türü
                    HtmlElementCollection dateRangeOptions = wbDoc.GetElementById("ContentPlaceHolder1_DD_DateRangeType").GetElementsByTagName("option");
                    foreach (HtmlElement dateRangeOption in dateRangeOptions)
                    {
                        dateRangeOption.SetAttribute("selected", "");
                        if (dateRangeOption.InnerText == "Onayla" || dateRangeOption.GetAttribute("value") == "3")
                        {
                            dateRangeOption.SetAttribute("selected", "selected");
                        }
                    }
                    // The click submits the form; the resulting PA_Bookings load arrives with
                    // Stage 2 and becomes 3.
                    wbDoc.GetElementById("ContentPlaceHolder1_BtnList").InvokeMember("click");
                    break;

                case 3:
                    // One _bilet is created here and reassigned for each matching link before
                    // being added.
                    Form1.Ticket_Struct _bilet = new Form1.Ticket_Struct();
                    bool bilet_bulundu = false;
                    HtmlElementCollection Tickets = wbDoc.GetElementsByTagName("a");
                    foreach (HtmlElement ticket in Tickets)
                    {
                        string TicketHref = ticket.GetAttribute("href");
                        // Any anchor whose href contains this substring counts, so two links to
                        // the same booking add two entries. The pnr is read from the BookingID
                        // query parameter, and RezCount rises once per link.
                        if (TicketHref.Contains("PA_BookingView2.aspx?BookingID="))
                        {
                            bilet_bulundu = true;
                            _bilet.url = TicketHref;
                            _bilet.pnr = FRM.ParseQueryParam(TicketHref, "BookingID");
                            FRM.TicketList.Add(_bilet);
                            FRM.RezCount++;
                        }
                    }
                    // When no booking link is found, the run ends as not found (ErrInvList_). The
                    // Count check also covers links that were found but left the list empty.
                    if (!bilet_bulundu)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    else if (FRM.TicketList.Count > 0)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_);
                        // The status label shows the list count followed by the lang text.
                        FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count.ToString() + " " + FRM.lang.fetch_info_res_count2;
                        // NextRez runs before navigating; the page loads only if FRM.inAction is
                        // still true, and CurrentRez picks the entry.
                        FRM.NextRez();
                        if (FRM.inAction)
                            wb.Navigate(FRM.TicketList[FRM.CurrentRez].url);
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    break;

                case 4:
                    FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
                    Form1.Rezervasyon rez = new Form1.Rezervasyon();
                    HtmlElementCollection Tables = wbDoc.GetElementsByTagName("table");
                    // The booking view is read by position: the first three tables, each through
                    // its first tbody. Table0 gives satis_yeri and the booking PNR from the second
                    // cell of rows 0 and 2.
                    HtmlElement Table0 = Tables[0].GetElementsByTagName("tbody")[0];
                    HtmlElement Table1 = Tables[1].GetElementsByTagName("tbody")[0];
                    HtmlElement Table2 = Tables[2].GetElementsByTagName("tbody")[0];

                    HtmlElementCollection t0 = Table0.GetElementsByTagName("tr");
                    rez.satis_yeri = t0[0].GetElementsByTagName("td")[1].InnerText;
                    string RezPNR = t0[2].GetElementsByTagName("td")[1].InnerText;
                    rez.pnr = "";
                    // The url comes from TicketList[CurrentRez], so CurrentRez must still point at
                    // this booking; it is advanced only after rez is stored.
                    rez.url = FRM.TicketList[FRM.CurrentRez].url;
                    int rownum = 0;
                    bool no_ticket = false;
                    bool skip_ticket = false;
                    foreach (HtmlElement tRow in Table2.GetElementsByTagName("tr"))
                    {
                        // The post-increment skips the header row. The first passenger row sees
                        // rownum 2, the next 3, and so on.
                        if (rownum++ == 0)
                            continue;
                        var tCol = tRow.GetElementsByTagName("td");
                        try
                        {
                            Form1.Yolcu_Struct yolcu = new Form1.Yolcu_Struct();
                            // The PNR comes from cell 5. If that throws, cell 9 is used and
                            // no_ticket is set; if that also throws, "*" plus the booking PNR is
                            // used. rez.pnr is overwritten on every row, so the last row processed
                            // decides it.
                            try
                            {
                                rez.pnr = tCol[5].InnerText.Trim();
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    rez.pnr = tCol[9].InnerText.Trim();
                                    no_ticket = true;
                                }
                                catch (Exception)
                                {
                                    rez.pnr = "*" + RezPNR;
                                }
                            }
                            // The ticket number comes from cell 4, falls back to cell 10, and
                            // otherwise stays at its default.
                            try
                            {
                                yolcu.bilet_no = tCol[4].InnerText.Trim();
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    yolcu.bilet_no = tCol[10].InnerText.Trim();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            yolcu.status = Form1.TicketStatus.Card;
                            yolcu.cinsiyet = tCol[0].InnerText.Trim();
                            yolcu.soyad = tCol[1].InnerText.Trim();
                            yolcu.ad = tCol[2].InnerText.Trim();
                            // Each amount joins two cells with a newline and turns commas into
                            // dots before EvalPriceExp. For example, "100,50" and "20" become
                            // "100.50\n20". fiyat evaluates the three results joined the same way.
                            yolcu.ucret = FRM.EvalPriceExp((tCol[6].InnerText + "\n" + tCol[11].InnerText).Replace(',', '.'));
                            yolcu.vergi =  FRM.EvalPriceExp((tCol[7].InnerText + "\n" + tCol[12].InnerText).Replace(',', '.'));
                            yolcu.surcharge = FRM.EvalPriceExp((tCol[8].InnerText + "\n" + tCol[13].InnerText).Replace(',', '.'));
                            yolcu.fiyat = FRM.EvalPriceExp(yolcu.ucret + "\n" + yolcu.vergi + "\n" + yolcu.surcharge);
                            rez.yolcular.Add(yolcu);
                            FRM.CurrentTicket++;
                            //add an empty ticket for each additional passenger
                            if (rownum > 2)
                            {
                                if (skip_ticket)
                                {
                                    skip_ticket = false;
                                    continue;
                                }
                                FRM.TicketList.Add(new Form1.Ticket_Struct());
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    rownum = 0;
                    // Table1 rows are flight segments, read from cells 1 to 6 after skipping the
                    // header the same way. Spaces are removed from the flight number, and a short
                    // row is skipped silently.
                    foreach (HtmlElement tRow in Table1.GetElementsByTagName("tr"))
                    {
                        if (rownum++ == 0)
                            continue;
                        HtmlElementCollection tCol = tRow.GetElementsByTagName("td");
                        try
                        {
                            Form1.Ucus_Struct ucus = new Form1.Ucus_Struct();
                            ucus.ucus_no = tCol[1].InnerText.Replace(" ", string.Empty);
                            ucus.kalkis_yeri = tCol[2].InnerText;
                            ucus.varis_yeri = tCol[3].InnerText;
                            ucus.tarih = tCol[4].InnerText;
                            ucus.kalkis_saati = tCol[5].InnerText;
                            ucus.varis_saati = tCol[6].InnerText;
                            rez.ucuslar.Add(ucus);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    //fix segment order
                    if (no_ticket && rez.ucuslar.Count == 1)
                    {
                        // With no_ticket and a single segment, that segment is moved behind three
                        // empty entries: [A] becomes [empty, empty, empty, A].
                        Form1.Ucus_Struct ucusfirst = rez.ucuslar[0];
                        rez.ucuslar.RemoveAt(0);
                        rez.ucuslar.Add(new Form1.Ucus_Struct());
                        rez.ucuslar.Add(new Form1.Ucus_Struct());
                        rez.ucuslar.Add(new Form1.Ucus_Struct());
                        rez.ucuslar.Add(ucusfirst);
                    }

                    FRM.Rezervasyonlar.Add(rez);
                    // The booking is appended, and the last element, which is the one just added,
                    // is passed to AddReztoList.
                    FRM.AddReztoList(FRM.Rezervasyonlar[FRM.Rezervasyonlar.Count - 1]);
                    // After advancing CurrentRez and calling NextRez, an active run loads the next
                    // booking view, which returns here as Stage 4.
                    FRM.CurrentRez++;
                    FRM.NextRez();
                    if (FRM.inAction)
                        wb.Navigate(FRM.TicketList[FRM.CurrentRez].url);
                    break;
                // Reached only while Stage is -2, before any listed page has been seen; Stage
                // becomes 0 and the page is left untouched.
                default:
                    Stage = 0;
                    break;
            }
        }
    }
}
