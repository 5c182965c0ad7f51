/*
 * Holds the program's user-facing texts in public string fields, filled once by the constructor in
 * either Turkish or German. The chosen enum value picks one private method, which assigns the
 * whole set. Nothing in the class changes a field afterwards, though the fields are public and can
 * be written from outside. Field name prefixes group the texts: buttons, settings, account entry,
 * connection and migration status, fetch progress, reservation table columns, menus, trial and
 * registration messages.
 */
namespace VelvoDor
{
    public class language
    {
        /// <summary>
        /// Only two languages exist. Adding one needs a new member, a case in the constructor and a
        /// method that sets every field, or that language's fields stay null.
        /// </summary>
        public enum lang
        {
            turkce,
            deutsch
        }

        public string app_titlebar;
        /// <summary>
        /// The message box caption is the same TRXAMS in both languages.
        /// </summary>
        public string app_msgbox_title;
        /// <summary>
        /// app_migration and app_options are set by neither language method, so they stay null
        /// after construction.
        /// </summary>
        public string app_migration;
        public string app_options;
        /// <summary>
        /// Button labels; btn_stop reads "Durdur" (stop) in Turkish and "Abbrechen" (cancel) in
        /// German.
        /// </summary>
        public string btn_migrate;
        public string btn_start;
        public string btn_stop;
        /// <summary>
        /// Prompt text asking the user to choose, as in "Lütfen Seçiniz" (please select).
        /// </summary>
        public string cb_select;

        /// <summary>
        /// Settings texts: a hint and a label for the BRISAVIA folder, and the caption for the
        /// language choice.
        /// </summary>
        public string settings_trxfolder_info;
        public string settings_trxfolder;

        public string settings_language_info;

        /// <summary>
        /// Account form texts: an instruction, the labels for airline, user name and password, the
        /// save button, the save success message and the warning that all fields must be filled.
        /// </summary>
        public string acc_info;
        public string acc_field_airline;
        public string acc_field_username;
        public string acc_field_password;
        public string acc_btn_save;
        public string acc_save_success;
        public string acc_save_warning;

        /// <summary>
        /// Extra account field labels: agent code, agent id, Sonic code, Sonic password and city
        /// code.
        /// </summary>
        public string acc_agent_code;
        public string acc_agent_id;
        public string acc_thy_sonic_code;
        public string acc_thy_sonic_pass;
        public string acc_thy_city_code;

        /// <summary>
        /// Connection progress messages, from connecting through download complete.
        /// conn_status_error asks the user to check their login data, while conn_status_error2 is
        /// the same message without that advice.
        /// </summary>
        public string conn_status_connecting;
        public string conn_status_error;
        public string conn_status_error2;
        public string conn_status_connected;
        public string conn_status_loggedin;
        public string conn_status_searching;
        public string conn_status_downloading;
        public string conn_status_completed;

        /// <summary>
        /// Migration texts: labels for airline and date, messages for start, success, failure and
        /// no reservations found, and the confirm question with its yes and no answers.
        /// </summary>
        public string mig_airline;
        public string mig_resdate;
        public string mig_status_started;
        public string mig_status_completed;
        public string mig_status_error;        
        public string mig_status_notfound;
        public string mig_confirm_question;
        public string mig_confirm_yes;
        public string mig_confirm_no;

        /// <summary>
        /// fetch_info_res_count2 is a trailing phrase that follows a number ("records found"). The
        /// other fetch_info texts are leading labels that end in a colon or a space.
        /// </summary>
        public string fetch_status_err_retry;
        public string fetch_info_progress;
        public string fetch_info_res_count;
        public string fetch_info_res_count2;
        public string fetch_info_ticket_count;
        public string fetch_info_date;

        /// <summary>
        /// Column headings for the reservation table, from status and PNR through passenger and
        /// flight data to cost, tax, surcharge and price.
        /// </summary>
        public string res_field_status;
        public string res_field_pnr;
        public string res_field_ticket_no;
        public string res_field_gender;
        public string res_field_name_surname;
        /// <summary>
        /// Both languages give exactly four prefixes in the same order, so one index picks matching
        /// labels in either language; an index above 3 is out of range.
        /// </summary>
        public string[] res_field_flight_prefix;
        public string res_field_flight_code;
        public string res_field_flight_date;
        public string res_field_flight_location;
        public string res_field_flight_time;
        public string res_field_cost;
        public string res_field_tax;
        public string res_field_surcharge;
        public string res_field_price;

        /// <summary>
        /// Headings for the selling place and the agency.
        /// </summary>
        public string res_field_agency;
        public string res_field_sub_agency;

        public string app_menu_migration;
        public string app_menu_settings;
        public string app_menu_registration;
        public string app_menu_update;
        public string app_menu_about;

        /// <summary>
        /// Trial and licence status texts. app_trial_trial holds the marker XXX where the number of
        /// remaining days appears in the sentence, and nothing in this class fills it in.
        /// </summary>
        public string app_trial_trial;
        public string app_trial_expired;
        public string app_trial_registered;

        public string app_trial_err_file;
        public string app_trial_err_date;
        public string app_trial_err_invalidserial;

        /// <summary>
        /// Registration window texts: the two key field labels, the button, and the success and
        /// failure messages.
        /// </summary>
        public string app_regwin_productkey;
        public string app_regwin_activationkey;
        public string app_regwin_register;
        public string app_regwin_regsuccess;
        public string app_regwin_regfailed;
        
        /// <summary>
        /// Messages for a failed server connection, a heading for user data, and a yes/no offer to
        /// download an update.
        /// </summary>
        public string internet_connection_error;

        public string user_information;

        public string update_found;

        /// <summary>
        /// A lang value outside the two cases, such as a cast integer, matches no branch and leaves
        /// every field null. The language is fixed here, so switching language means building a new
        /// instance.
        /// </summary>
        public language(lang lng)
        {
            switch (lng)
            {
                case lang.turkce:
                    turkce();
                    break;
                case lang.deutsch:
                    deutsch();
                    break;
            }
        }

        /// <summary>
        /// Sets the Turkish texts. Every field assigned here is also assigned in deutsch, so either
        /// language leaves the same fields non-null.
        /// </summary>
        private void turkce()
        {
            app_titlebar = "BRISAVIA Otomatik Aktarma Sistemi";
            app_msgbox_title = "TRXAMS";
            btn_migrate = "Aktar";
            btn_start = "Başlat";
            btn_stop = "Durdur";
            cb_select = "Lütfen Seçiniz";

            settings_trxfolder_info = "BRISAVIA Dizinini belirleyin";
            settings_trxfolder = "BRISAVIA Dizini :";

            settings_language_info = "Dil";

            acc_info = "Aktarma yapmak istediginiz havayolu şirketleri için hesap oluşturun";
            acc_field_airline = "Havayolu Şirketi";
            acc_field_username = "Kullanıcı Adı";
            acc_field_password = "Şifre";
            acc_btn_save = "Kaydet";
            acc_save_success = "Başarıyla kaydedildi!";
            acc_save_warning = "Alanları eksiksiz doldurmanız gerekmektedir.";

            conn_status_connecting = "Bağlantı kuruluyor...";
            conn_status_error = "Bir hata oluştu. Lütfen giriş bilgilerinizi kontrol edip tekrar deneyin.";
            conn_status_error2 = "Bir hata oluştu.";
            conn_status_connected = "Bağlantı kuruldu, giriş yapılıyor...";
            conn_status_loggedin = "Giriş başarılı.";
            conn_status_searching = "Kayıtlar aranıyor...";
            conn_status_downloading = "Kayıtlar indiriliyor...";
            conn_status_completed = "Kayıtlar başarıyla indirilmiştir.";

            mig_airline = "Havayolu Şirketi:";
            mig_resdate = "Tarih:";
            mig_status_started = "Aktarma başlatıldı...";
            mig_status_completed = "Aktarma dosyası başarıyla oluşturuldu.";
            mig_status_error = "Bir hata oluştu! Aktarma dosyası oluşturulamadı.";
            mig_status_notfound = "Bu tarih için herhangi bir rezervasyon bulunamadı.";
            mig_confirm_question = "Aktarmayı onaylıyor musunuz?";
            mig_confirm_yes = "Evet";
            mig_confirm_no = "Hayir";

            acc_agent_code = "Acente Kodu";
            acc_agent_id = "Acente ID";
            acc_thy_sonic_code = "Sonic Kodu";
            acc_thy_sonic_pass = "Sonic Şifre";
            acc_thy_city_code = "City Kodu";

            fetch_status_err_retry = "Tekrar denemek ister misiniz?";
            fetch_info_progress = "Durum:";
            fetch_info_res_count = "Rezervasyon: ";
            fetch_info_ticket_count = "Bilet: ";
            fetch_info_date = "Tarih: ";
            fetch_info_res_count2 = "adet kayıt bulundu.";

            res_field_status = "Durum";
            res_field_pnr = "PNR";
            res_field_ticket_no = "Bilet No";
            res_field_gender = "Cinsiyet";
            res_field_name_surname = "Ad/Soyad";
            res_field_flight_prefix = new string[] {"(G)","(A1)","(A2)","(D)"};
            res_field_flight_code = "Uçuş No";
            res_field_flight_date = "Uçuş Tarihi";
            res_field_flight_location = "Kalkış/Varış Yeri";
            res_field_flight_time = "Kalkış/Varış Saati";
            res_field_cost = "Ücret";
            res_field_tax = "Vergi";
            res_field_surcharge = "Ek Ücret";
            res_field_price = "Fiyat";

            res_field_agency = "Satış Yeri";
            res_field_sub_agency = "Acente";

            app_menu_migration = "Aktarma";
            app_menu_settings = "Ayarlar";
            app_menu_registration = "Lisans Kaydı";
            app_menu_update = "Güncelleme";
            app_menu_about = "Hakkında";

            app_trial_err_file = "Bir sistem dosyası okunurken hata oluştu";
            app_trial_err_date = "Tarih biçimi hatası";
            app_trial_err_invalidserial = "Geçersiz seri numarası";
            app_trial_trial = "XXX gün kullanım süresi kalmıştır";
            app_trial_expired = "Kullanım süresi sona erdi!";
            app_trial_registered = "Kayıtlı";

            app_regwin_productkey = "Ürün anahtarı:";
            app_regwin_activationkey = "Kayıt anahtarı:";
            app_regwin_register = "Kaydet";
            app_regwin_regsuccess = "Lisans kaydı başarılı.";
            app_regwin_regfailed = "Hatalı lisans kodu girdiniz. Lütfen tekrar deneyiniz.";
            
            internet_connection_error = "Sunucuya bağlanılamıyor! Lütfen internet bağlantınızı kontrol edin ve tekrar deneyin.";

            user_information = "Kullanıcı Bilgileri:";

            update_found = "Yeni bir yazılım güncellemesi mevcut. Bu güncelleme önemli iyileştirmeleri ve hata düzeltmeleri içermektedir. Şimdi indirmek ve yüklemek ister misiniz?";

        }

        /// <summary>
        /// Sets the German texts. The assignment order differs from turkce, but each assignment
        /// stands alone, so order matters only for a field assigned twice.
        /// </summary>
        private void deutsch()
        {
            app_titlebar = "BRISAVIA Automatisches Datenübertragungssystem";
            app_msgbox_title = "TRXAMS";
            btn_migrate = "Übernahme";
            btn_start = "Starten";
            btn_stop = "Abbrechen";
            cb_select = "Bitte wählen";

            settings_trxfolder_info = "BRISAVIA-Verzeichnis wählen";
            settings_trxfolder = "BRISAVIA-Verzeichnis :";

            settings_language_info = "Sprache";

            acc_info = "Für die Fluggesellschaften neues Konto anlegen";
            acc_field_airline = "Fluggesellschaft";
            acc_field_username = "Benutzername";
            acc_field_password = "Kennwort";
            acc_btn_save = "Speichern";
            acc_save_success = "Mit Erfolg gespeichert!";
            acc_save_warning = "Diese Felder müssen ausgefüllt werden.";

            conn_status_connecting = "Verbindungsaufbau...";
            conn_status_error = "Ein Fehler is aufgetreten. Bitte überprüfen sie Ihre Login-Daten und versuchen Sie es erneut.";
            conn_status_error2 = "Ein Fehler is aufgetreten.";
            conn_status_connected = "Agenturzugang wird erstellt...";
            conn_status_loggedin = "Zugriff erfolgreich.";
            conn_status_searching = "Einträge werden gesucht...";
            conn_status_downloading = "Einträge werden heruntergeladen...";
            conn_status_completed = "Einträge wurden erfolgreich heruntergeladen.";

            mig_airline = "Fluggeselschaft :";
            mig_resdate = "Datum :";
            mig_status_started = "Datenübernahme gestartet...";
            mig_status_completed = "Datenübernahme-Datei wurde erfolgreich erstellt.";
            mig_status_error = "Es ist ein Fehler aufgetreten! Datenübernahme-Datei konnte nicht erstellt werden.";
            mig_status_notfound = "Keine Buchung unter diesem Datum";
            mig_confirm_question = "Datenübernahme bestätigen?";
            mig_confirm_yes = "Ja";
            mig_confirm_no = "Nein";

            fetch_status_err_retry = "Wollen Sie nochmal versuchen?";
            fetch_info_progress = "Status :";
            fetch_info_res_count = "Buchung : ";
            fetch_info_ticket_count = "Ticket : ";
            fetch_info_date = "Datum : ";
            fetch_info_res_count2 = "Einträge gefunden.";

            res_field_status = "Status";
            res_field_pnr = "PNR";
            res_field_ticket_no = "Ticket-Nr.";
            res_field_gender = "Anrede";
            res_field_name_surname = "Vorname/Nachname";
            res_field_flight_prefix = new string[] {"(H)","(Z1)","(Z2)","(R)"};
            res_field_flight_code = "Flugnummer";
            res_field_flight_date = "Flugdatum";
            res_field_flight_location = "Von/Nach";
            res_field_flight_time = "Abflug/Ankunft";
            res_field_cost = "Preis";
            res_field_tax = "Steuer";
            res_field_surcharge = "Zuschlag";
            res_field_price = "Preis";

            res_field_agency = "Ticketertellungsort";
            res_field_sub_agency = "Agentur";

            acc_agent_code = "Agentur Code";
            acc_agent_id = "Agent ID";
            acc_thy_sonic_code = "Sonic Code";
            acc_thy_sonic_pass = "Sonic Kennwort";
            acc_thy_city_code = "City Code";

            // These English trial texts are overwritten a few lines below by German ones, so only
            // the German values remain after construction.
            app_trial_err_file = "An error occured while reading a system file";
            app_trial_err_date = "Date format error";
            app_trial_err_invalidserial = "Invalid serial detected";
            app_trial_trial = "Trial period of XXX days left";
            app_trial_expired = "Trial period has ended!";
            app_trial_registered = "Registered";

            app_menu_migration = "Datenübertragung";
            app_menu_settings = "Einstellungen";
            app_menu_registration = "Registrierung";
            app_menu_update = "Aktualisierung/Update";
            app_menu_about = "Über AMS";

            app_trial_err_file = "Ein Fehler ist aufgetreten beim Lesen einer Systemdatei";
            app_trial_err_date = "Datumsformatfehler";
            app_trial_err_invalidserial = "Ungültige Seriennummer erkannt";
            app_trial_trial = "Noch XXX Tage Probezeit";
            app_trial_expired = "Probezeit ist beendet!";
            app_trial_registered = "Registriert";

            app_regwin_productkey = "Produktschlüssel:";
            app_regwin_activationkey = "Aktivationsschlüssel:";
            app_regwin_register = "Speichern";
            app_regwin_regsuccess = "Registrierung erfolgreich.";
            app_regwin_regfailed = "Falscher Aktivationsschlüssel eingegeben. Bitte noch einmal versuchen.";
            
            internet_connection_error = "Ein Fehler ist aufgetreten! Bitte überprüfen Sie Ihre Internetverbindung und versuchen sie es erneut.";
            
            user_information = "Benutzer-Daten:";

            update_found = "Ein neues Update ist verfügbar. Dieses Update enthält wichtige Verbesserungen un Fehlerbehebungen. Möchten sie es jetzt herunterladen und installieren?";

        }
    }
}
