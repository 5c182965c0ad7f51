/*
 * Runs one fetch at a time from the window. Start picks a handler for the chosen booking system,
 * copies the login fields and date into Aktarma, clears the previous results and points the
 * browser at that system's start page. While inAction is set, each finished page load goes to the
 * handler's NewPage. The handler fills TicketList and Rezervasyonlar, advances CurrentRez and
 * CurrentTicket, and calls back ConnectionStatus, NextRez, AddReztoList and Finish. Migrate later
 * turns the collected reservations into an HTML report, and the remaining public helpers parse
 * prices, query strings, titles and parentheses for the handlers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace VelvoDor
{
    /// <summary>
    /// The main window. It holds the state of one run (the login fields, the collected tickets and
    /// reservations and the counters) that the booking-system handlers read and advance.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// ToString of the status becomes the text of the first list column, so a new member would
        /// show under its own name.
        /// </summary>
        public enum TicketStatus
        {
            Card
        }

        /// <summary>The run statuses that the handlers pass to ConnectionStatus.</summary>
        public enum ConnStatus
        {
            StatError_ = 1,
            Login_ = 2,
            GenBookList_ = 3,
            GenInvList_ = 4,
            InitGetRez_ = 5,
            ProrezInvent_ = 6,
            ErrInvList_ = 11
        }

        public struct Aktarma_Struct
        {
            public string giris_kullanici_adi;
            public string giris_kullanici_sifre;
            public string giris_agent_id;
            /// <summary>
            /// Holds the date part only. Migrate uses it for the report file name.
            /// </summary>
            public DateTime tarih;
            /// <summary>tarih as dd/MM/yyyy.</summary>
            public string str_tarih;
        }

        /// <summary>
        /// One entry of the day's list. Handlers deriving from AgencyPortal fill url, pnr, biletno
        /// and status. The empty entries appended for extra passengers keep every field at its
        /// default.
        /// </summary>
        public struct Ticket_Struct
        {
            public string url, pnr, biletno, ad, soyad, cinsiyet, ucret, vergi, surcharge, fiyat, satis_yeri;
            public TicketStatus status;
            public string flugsegmente, XBAG;
        }

        /// <summary>
        /// One passenger. The price fields hold EvalPriceExp results such as "120.50".
        /// </summary>
        public struct Yolcu_Struct
        {
            public TicketStatus status;
            public string bilet_no, ad, soyad, cinsiyet, ucret, vergi, surcharge, fiyat;
        }

        /// <summary>A new flight starts with empty texts, which SNX compares with "".</summary>
        public struct Ucus_Struct
        {
            public string ucus_no = "", kalkis_yeri = "", varis_yeri = "", tarih = "", kalkis_saati = "", varis_saati = "";
            /// <summary>
            /// The explicit parameterless constructor makes new Ucus_Struct() run the field
            /// initializers. default(Ucus_Struct) would still leave the texts null.
            /// </summary>
            public Ucus_Struct() { }
        }

        public struct Acente_Struct
        {
            public string ad, email, telefon;
        }

        public class Rezervasyon
        {
            public string pnr, satis_yeri, url, tarih;
            public Acente_Struct acente;
            /// <summary>
            /// The lists are created with the object, so handlers add passengers and flights
            /// without making them first.
            /// </summary>
            public List<Yolcu_Struct> yolcular = new List<Yolcu_Struct>();
            public List<Ucus_Struct> ucuslar = new List<Ucus_Struct>();
        }

        public Aktarma_Struct Aktarma;
        public language lang;
        /// <summary>
        /// CurrentRez indexes into this list. It grows during a run when a booking has more than
        /// one passenger.
        /// </summary>
        public List<Ticket_Struct> TicketList = new List<Ticket_Struct>();
        public List<Ticket_Struct> tempTicketList = new List<Ticket_Struct>();
        /// <summary>
        /// Migrate writes these reservations. They are kept after Finish until the next Start
        /// clears them.
        /// </summary>
        public List<Rezervasyon> Rezervasyonlar = new List<Rezervasyon>();
        /// <summary>
        /// CurrentRez is the TicketList index of the booking being opened. CurrentTicket counts the
        /// passengers taken, and NextRez compares it with TicketList.Count.
        /// </summary>
        public int RezCount, CurrentRez, CurrentTicket;
        /// <summary>
        /// Start sets it and Finish clears it. While it is false, page loads are not passed to the
        /// handler.
        /// </summary>
        public bool inAction;

        /// <summary>The handler of the running booking system (PGS, DUS, ...).</summary>
        dynamic handler;

        /// <summary>
        /// Reads the language name from the "language" app setting, falling back to turkce.
        /// Enum.Parse throws when the setting names no member of language.lang.
        /// </summary>
        public Form1() : this((language.lang)Enum.Parse(typeof(language.lang), ConfigurationManager.AppSettings["language"] ?? "turkce"))
        {
        }

        public Form1(language.lang lng)
        {
            InitializeComponent();
            lang = new language(lng);
            Text = lang.app_titlebar;
            labelAirline.Text = lang.acc_field_airline;
            labelDate.Text = lang.fetch_info_date;
            labelPNR.Text = lang.res_field_pnr;
            btnStart.Text = lang.btn_start;
            btnStop.Text = lang.btn_stop;
            btnMigrate.Text = lang.btn_migrate;
            SetAccountLabels(false);

            // This column order must match the order in which AddReztoList adds sub-items. With
            // two flight prefixes there are 5 fixed, 8 flight and 6 closing columns, 19 in all.
            listView1.Columns.Add(lang.res_field_status);
            listView1.Columns.Add(lang.res_field_pnr);
            listView1.Columns.Add(lang.res_field_ticket_no);
            listView1.Columns.Add(lang.res_field_gender);
            listView1.Columns.Add(lang.res_field_name_surname);
            foreach (string prefix in lang.res_field_flight_prefix)
            {
                listView1.Columns.Add(prefix + " " + lang.res_field_flight_code);
                listView1.Columns.Add(prefix + " " + lang.res_field_flight_date);
                listView1.Columns.Add(prefix + " " + lang.res_field_flight_location);
                listView1.Columns.Add(prefix + " " + lang.res_field_flight_time);
            }
            listView1.Columns.Add(lang.res_field_cost);
            listView1.Columns.Add(lang.res_field_tax);
            listView1.Columns.Add(lang.res_field_surcharge);
            listView1.Columns.Add(lang.res_field_price);
            listView1.Columns.Add(lang.res_field_agency);
            listView1.Columns.Add(lang.res_field_sub_agency);
        }

        /// <summary>THY and THYKB log in with the Sonic code, Sonic password and city code.</summary>
        void SetAccountLabels(bool thy)
        {
            labelUser.Text = thy ? lang.acc_thy_sonic_code : lang.acc_field_username;
            labelPassword.Text = thy ? lang.acc_thy_sonic_pass : lang.acc_field_password;
            labelAgentId.Text = thy ? lang.acc_thy_city_code : lang.acc_agent_id;
        }

        private void comboAirline_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection, so the account labels follow the chosen system.
            SetAccountLabels(comboAirline.Text == "THY" || comboAirline.Text == "THYKB");
        }

        /// <summary>The page each run starts on; the systems that no handler names come from App.config.</summary>
        static string StartPage(string tag)
        {
            switch (tag)
            {
                case "PGS": return "https://agency.flypgs.com/MemberRezvEntry.jsp";
                case "OHY": return "https://acente.onurair.com/MemberRezvEntry.jsp";
                case "IATI": return "https://agent.iati.de/agent/main";
                case "DUS": return "https://www.dusair.de/Default.aspx";
                case "SNX": return "https://agency.sunexpress.com/agency/login";
            }
            // Any other tag reads the setting named "start_" plus the tag, for example start_GTS.
            // An absent setting gives null.
            return ConfigurationManager.AppSettings["start_" + tag];
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // When getAirline answers with a bool rather than a handler object, the click does
            // nothing, and no field, list or counter is touched.
            object airline = new Airline(this).getAirline(comboAirline.Text);
            if (airline is bool)
                return;
            // User and agent id are trimmed, while the password is taken exactly as typed.
            Aktarma.giris_kullanici_adi = textUser.Text.Trim();
            Aktarma.giris_kullanici_sifre = textPassword.Text;
            Aktarma.giris_agent_id = textAgentId.Text.Trim();
            Aktarma.tarih = dateTimePicker1.Value.Date;
            // Invariant culture keeps the separators literal slashes, so the text is always
            // two-digit day, two-digit month and four-digit year, whatever the user's culture.
            Aktarma.str_tarih = Aktarma.tarih.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            TicketList.Clear();
            tempTicketList.Clear();
            Rezervasyonlar.Clear();
            listView1.Items.Clear();
            // The counters restart at zero because NextRez compares CurrentTicket with
            // TicketList.Count, and that list was just emptied.
            RezCount = CurrentRez = CurrentTicket = 0;
            inAction = true;
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            toolStripStatusLabel1.Text = lang.conn_status_connecting;
            // The handler is set and initialised before navigating, because the first
            // DocumentCompleted already calls handler.NewPage.
            handler = airline;
            // handler is dynamic, so init and NewPage are bound at run time. An object lacking
            // them fails only when the call is made.
            handler.init(webBrowser1);
            webBrowser1.Navigate(StartPage(comboAirline.Text));
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Every completed document, frames included, is handed to the handler with its URL.
            // AgencyPortal ignores paths it does not know.
            if (inAction)
                handler.NewPage(e.Url.ToString());
        }

        /// <summary>Shows the text of a run status in the status strip.</summary>
        public void ConnectionStatus(ConnStatus status)
        {
            // InitGetRez_ and ProrezInvent_ share the downloading text. A status not listed here
            // leaves the label unchanged.
            switch (status)
            {
                case ConnStatus.StatError_: toolStripStatusLabel1.Text = lang.conn_status_error; break;
                case ConnStatus.Login_: toolStripStatusLabel1.Text = lang.conn_status_connected; break;
                case ConnStatus.GenBookList_: toolStripStatusLabel1.Text = lang.conn_status_loggedin; break;
                case ConnStatus.GenInvList_: toolStripStatusLabel1.Text = lang.conn_status_searching; break;
                case ConnStatus.InitGetRez_:
                case ConnStatus.ProrezInvent_: toolStripStatusLabel1.Text = lang.conn_status_downloading; break;
                case ConnStatus.ErrInvList_: toolStripStatusLabel1.Text = lang.mig_status_notfound; break;
            }
        }

        /// <summary>Ends the run; the status shown stays as the handler left it.</summary>
        public void Finish()
        {
            // Lists, counters and rows are left as they are, so the results of a stopped or
            // finished run can still be migrated.
            inAction = false;
            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }

        /// <summary>
        /// Ends the run once every ticket has been taken: handlers advance CurrentTicket once per
        /// passenger, and those that walk by CurrentRez append an empty ticket per extra passenger.
        /// </summary>
        public void NextRez()
        {
            // Example with a handler that walks by CurrentRez: three bookings are listed and the
            // first has two passengers. Reading that booking raises CurrentTicket to 2 and appends
            // one empty ticket, making 4. After the other two bookings CurrentTicket is 4, 4 >= 4
            // holds, and the run completes. The inAction check keeps a stopped run from being
            // shown as completed.
            if (inAction && CurrentTicket >= TicketList.Count)
            {
                toolStripStatusLabel1.Text = lang.conn_status_completed;
                Finish();
            }
        }

        /// <summary>Adds one list row per passenger of the reservation.</summary>
        public void AddReztoList(Rezervasyon rez)
        {
            foreach (Yolcu_Struct yolcu in rez.yolcular)
            {
                // The status column shows the enum name, Card.
                ListViewItem item = new ListViewItem(yolcu.status.ToString());
                item.SubItems.Add(rez.pnr);
                item.SubItems.Add(yolcu.bilet_no);
                item.SubItems.Add(yolcu.cinsiyet);
                item.SubItems.Add(yolcu.ad + " " + yolcu.soyad);
                // Every row gets exactly four cells per flight prefix. Flights beyond the prefix
                // count are left out, and a missing flight uses a new Ucus_Struct, whose empty
                // texts give blank cells.
                for (int i = 0; i < lang.res_field_flight_prefix.Length; i++)
                {
                    Ucus_Struct ucus = i < rez.ucuslar.Count ? rez.ucuslar[i] : new Ucus_Struct();
                    item.SubItems.Add(ucus.ucus_no);
                    item.SubItems.Add(ucus.tarih);
                    // Place and time cells join the two sides with a slash, as in "A/B". They are
                    // blank only when both sides are empty.
                    item.SubItems.Add(ucus.kalkis_yeri == "" && ucus.varis_yeri == "" ? "" : ucus.kalkis_yeri + "/" + ucus.varis_yeri);
                    item.SubItems.Add(ucus.kalkis_saati == "" && ucus.varis_saati == "" ? "" : ucus.kalkis_saati + "/" + ucus.varis_saati);
                }
                item.SubItems.Add(yolcu.ucret);
                item.SubItems.Add(yolcu.vergi);
                item.SubItems.Add(yolcu.surcharge);
                item.SubItems.Add(yolcu.fiyat);
                // Sales point, then agency name, fill the last two columns.
                item.SubItems.Add(rez.satis_yeri);
                item.SubItems.Add(rez.acente.ad);
                listView1.Items.Add(item);
            }
        }

        /// <summary>The value of one query parameter of url, or "" when it is absent.</summary>
        public string ParseQueryParam(string url, string name)
        {
            // new Uri throws on a relative url. Example: a query "?pnr=AB%20C&x=1" with name "pnr"
            // gives "AB C".
            foreach (string pair in new Uri(url).Query.TrimStart('?').Split('&'))
            {
                // Splitting at the first '=' keeps any later '=' in the value. A pair without '='
                // is skipped, names are compared as written and case-sensitively, and the first
                // match wins.
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && kv[0] == name)
                    return Uri.UnescapeDataString(kv[1]);
            }
            return "";
        }

        /// <summary>Sums the newline-separated amounts (dot as decimal mark); empty lines count as 0.</summary>
        public string EvalPriceExp(string exp)
        {
            // Example: "100.50\n20\n" sums to 120.50. NumberStyles.Number also accepts a sign and
            // thousands commas, as in "1,200". A line that is not a number makes decimal.Parse
            // throw FormatException.
            decimal sum = 0;
            foreach (string line in exp.Split('\n'))
            {
                if (line.Trim() != "")
                    sum += decimal.Parse(line.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);
            }
            // Always two decimals in invariant form, so the result can be parsed again, as
            // AgencyPortal does when it adds fare, tax and surcharge.
            return sum.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>The text inside the first pair of parentheses, e.g. "Antalya (AYT)" gives "AYT".</summary>
        public string ParseParantez(string text)
        {
            // Only the first '(' and the first ')' after it count, so "A (B) (C)" gives "B".
            int start = text.IndexOf('(');
            return text.Substring(start + 1, text.IndexOf(')', start) - start - 1);
        }

        /// <summary>Turns a portal's title or passenger type into MR, MRS, CHD or INF.</summary>
        public string ConvertGender(string gender)
        {
            // Matching ignores case and surrounding spaces. An unknown value comes back trimmed,
            // with its own case.
            switch (gender.Trim().ToUpperInvariant())
            {
                case "MR": case "BAY": return "MR";
                case "MRS": case "MS": case "BAYAN": return "MRS";
                case "CHD": case "ÇOCUK": return "CHD";
                case "INF": case "BEBEK": return "INF";
            }
            return gender.Trim();
        }

        /// <summary>Expires every cookie of the current page for the domain.</summary>
        public void ClearCookies(string domain)
        {
            // Document.Cookie lists name=value pairs separated by ';'. Each name is written back
            // with an expiry in the past, which the browser treats as removal for that path and
            // domain. Only cookies visible to the current document are reached.
            foreach (string cookie in webBrowser1.Document.Cookie.Split(';'))
            {
                string name = cookie.Split('=')[0].Trim();
                if (name != "")
                    webBrowser1.Document.Cookie = name + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/; domain=" + domain;
            }
        }

        private void btnMigrate_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(lang.mig_confirm_question, lang.app_msgbox_title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                Migrate();
        }

        /// <summary>Writes the report of the listed reservations into the data folder.</summary>
        internal void Migrate()
        {
            if (Rezervasyonlar.Count == 0)
            {
                toolStripStatusLabel1.Text = lang.mig_status_notfound;
                return;
            }
            try
            {
                string folder = ConfigurationManager.AppSettings["trxfolder"];
                // The name is the airline tag, an underscore, the run date as year, month and day
                // digits, and .html. Migrating the same system and day again overwrites that file.
                string fileName = comboAirline.Text + "_" + Aktarma.tarih.ToString("yyyyMMdd") + ".html";
                // CreateDirectory does nothing when the folder exists. A missing trxfolder setting
                // makes it throw, which ends in the error text below.
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, fileName), htmlpdf.generateHTML(Rezervasyonlar, Aktarma.str_tarih, fileName, comboAirline.Text));
                toolStripStatusLabel1.Text = lang.mig_status_completed;
            }
            catch (Exception)
            {
                // Any failure here, whether reading the setting, creating the folder, building the
                // report or writing the file, only changes the status text.
                toolStripStatusLabel1.Text = lang.mig_status_error;
            }
        }
    }
}
