/*
 * Loads the settings at start-up, reads comet orbital elements from the comet file, and fills the
 * selection, settings and description forms. __main_app_start merges defaults with suisei.ini,
 * loads the saved comet and runs both timer ticks once before showing the main form. The comet and
 * settings events all write the shared var__main_ fields and then save them with
 * __main_saveinifile. The comet index is a position among the non-empty lines of the comet file.
 * Every element read goes through parsecomet, which overwrites one shared set of fields.
 */
namespace Dbasic
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;

    using Dbasic.EnhancedControls;

    // The start, the settings, the comet file and the texts of frmdescription.
    public partial class b4p
    {
        public double var__main_longitude, var__main_latitude, var__main_timezone, var__main_altitude;
        public int var__main_comet;
        public string var__main_cometfile, var__main_cometurl, var__main_caburl, var__main_dssurl, var__main_gauge;
        public bool var__main_backlight, var__main_registered;
        public string var__main_cometname;
        public double var__main_t, var__main_q, var__main_e, var__main_w, var__main_node, var__main_incl, var__main_h, var__main_g;
        public Hardware Hardware = new Hardware();
        private NotifyIcon __main_ni;

        private string __main_app_start()
        {
            Hashtable settings = new Hashtable();
            settings["longitude"] = this.__main_txtlong.Text;
            settings["latitude"] = this.__main_txtlat.Text;
            settings["timezone"] = this.__main_txtzt.Text;
            settings["altitude"] = this.__main_txtalt.Text;
            settings["comet"] = "0";
            settings["cometfile"] = "comets.txt";
            // The chained assignment gives all three URL keys the same empty default.
            settings["cometurl"] = settings["caburl"] = settings["dssurl"] = "";
            settings["gauge"] = "odometer";
            settings["backlight"] = "false";
            string ini = Path.Combine(this.AppPath, "suisei.ini");
            if (File.Exists(ini))
            {
                foreach (string line in File.ReadAllLines(ini))
                {
                    int equals = line.IndexOf('=');
                    // Lines with no '=' or with '=' first are skipped, so the key is never empty.
                    // A later duplicate key overwrites an earlier one. Only the first '=' splits,
                    // so a value may itself contain '='.
                    if (equals > 0) settings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            this.var__main_longitude = num((string)settings["longitude"]);
            this.var__main_latitude = num((string)settings["latitude"]);
            this.var__main_timezone = num((string)settings["timezone"]);
            this.var__main_altitude = num((string)settings["altitude"]);
            // The comet index must be an integer string. int.Parse throws on anything else,
            // including text that a user has edited into the ini file.
            this.var__main_comet = int.Parse((string)settings["comet"], cul);
            this.var__main_cometfile = (string)settings["cometfile"];
            this.var__main_cometurl = (string)settings["cometurl"];
            this.var__main_caburl = (string)settings["caburl"];
            this.var__main_dssurl = (string)settings["dssurl"];
            this.var__main_gauge = (string)settings["gauge"];
            // Only the exact text "true" turns the backlight on. "True" or "1" leave it off.
            this.var__main_backlight = (string)settings["backlight"] == "true";
            this.var__main_registered = this.__main_registration() == "true";
            // The nag timer runs only for an unregistered copy. __main_timerreg_tick also turns it
            // off once the copy is registered.
            this.__main_timerreg.Enabled = !this.var__main_registered;
            // Loads eight moon images, named moon0.gif to moon7.gif, into the phases image list in
            // index order.
            for (int i = 0; i < 8; i++) this.__main_ilphases.Add(this.Other.GetBitmapFromResource("b4p.moon" + i + ".gif"));
            this.__main_ni = new NotifyIcon();
            this.__main_ni.Icon = SystemIcons.Application;
            this.__main_ni.Text = "Suisei";
            // A click on the tray icon restores the main form; see __main_ni_click.
            this.__main_ni.Click += delegate { this.__main_ni_click(); };
            this.__main_mnuodometer.Checked = this.var__main_gauge != "moon";
            this.__main_mnumoon.Checked = this.var__main_gauge == "moon";
            // One assignment sets the menu check and Hardware.Backlight from the saved flag.
            this.__main_mnubacklight.Checked = this.Hardware.Backlight = this.var__main_backlight;
            // Loads the saved comet's elements before the first ticks run, and puts its name on
            // the header button.
            this.__main_imgbuttmainhead.Text = this.__main_getcometdata(this.var__main_comet.ToString(cul));
            // Both ticks are called directly so the displays are filled at once instead of waiting
            // one timer interval.
            this.__main_timerclocks_tick();
            this.__main_timercomp_tick();
            this.__main_timerclocks.Enabled = true;
            this.__main_timercomp.Enabled = true;
            this.__main_frmmain.Show();
            return "";
        }

        private string __main_saveinifile()
        {
            // Writes every key that __main_app_start reads, so a later start gets these values
            // back. Keys that were only in the old file are dropped.
            File.WriteAllLines(Path.Combine(this.AppPath, "suisei.ini"), new string[] {
                "longitude=" + str(this.var__main_longitude), "latitude=" + str(this.var__main_latitude),
                "timezone=" + str(this.var__main_timezone), "altitude=" + str(this.var__main_altitude),
                "comet=" + this.var__main_comet.ToString(cul), "cometfile=" + this.var__main_cometfile,
                "cometurl=" + this.var__main_cometurl, "caburl=" + this.var__main_caburl, "dssurl=" + this.var__main_dssurl,
                "gauge=" + this.var__main_gauge, "backlight=" + (this.var__main_backlight ? "true" : "false") });
            return "";
        }

        private string[] cometlines()
        {
            // Splits on CR and LF and removes empty entries, so blank lines and either line ending
            // are ignored. Index n means the n-th non-empty line, both here and in the comet table
            // rows.
            return File.ReadAllText(Path.Combine(this.AppPath, this.var__main_cometfile)).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Reads that line of the comet file into the elements; returns the name.
        private string __main_getcometdata(string var__main_index)
        {
            // An index past the last comet line throws.
            return this.parsecomet(this.cometlines()[int.Parse(var__main_index, cul)]);
        }

        // A line of the Minor Planet Center's one-line comet format into the elements; returns the name.
        private string parsecomet(string line)
        {
            // The fixed columns hold the perihelion year, month and day. Lines must reach column
            // 100 for the G field and column 102 for the name.
            DateTime month = new DateTime(int.Parse(line.Substring(14, 4), cul), int.Parse(line.Substring(19, 2), cul), 1);
            // Ticks divided by 864e9, the number of ticks in a day, give days since 0001-01-01,
            // whose Julian Date is 1721425.5. The fractional day is then added, minus one. For
            // example, 2000-01 with day 1.5 gives 730119 + 1721425.5 + 0.5 = 2451545.0.
            this.var__main_t = month.Ticks / 864e9 + 1721425.5 + num(line.Substring(22, 7)) - 1;
            this.var__main_q = num(line.Substring(30, 9));
            this.var__main_e = num(line.Substring(41, 8));
            this.var__main_w = num(line.Substring(51, 8));
            this.var__main_node = num(line.Substring(61, 8));
            this.var__main_incl = num(line.Substring(71, 8));
            this.var__main_h = num(line.Substring(91, 4));
            this.var__main_g = num(line.Substring(96, 4));
            // The name takes up to 56 characters from column 102, so a shorter line gives a
            // shorter name.
            this.var__main_cometname = line.Substring(102, Math.Min(56, line.Length - 102)).Trim();
            return this.var__main_cometname;
        }

        private void fillcomettable()
        {
            this.__main_tblobj.Clear();
            this.__main_tblobj.AddCol("Name", 118);
            this.__main_tblobj.AddCol("q", 40);
            this.__main_tblobj.AddCol("T", 80);
            foreach (string line in this.cometlines())
            {
                this.parsecomet(line);
                this.__main_tblobj.Rows.Add(this.var__main_cometname, this.var__main_q.ToString("0.000", cul), this.__main_jddatetime(str(this.var__main_t), "yyyy-MM-dd"));
            }
            // Restores the selected comet's elements and name, which the loop left pointing at the
            // last line of the file.
            this.__main_getcometdata(this.var__main_comet.ToString(cul));
        }

        private string __main_mnuselectcomet_click()
        {
            this.fillcomettable();
            this.__main_frmselectcomet.Show();
            return "";
        }

        private string __main_imgbuttmainhead_click()
        {
            return this.__main_mnuselectcomet_click();
        }

        private string __main_tblobj_selectionchanged(string var__main_colname, string var__main_row)
        {
            // Table rows were added in comet-file order, so the row index is also the comet index.
            this.var__main_comet = int.Parse(var__main_row, cul);
            this.__main_imgbuttmainhead.Text = this.__main_getcometdata(var__main_row);
            // Saves the new index before recomputing, so the choice survives even if the tick
            // fails.
            this.__main_saveinifile();
            this.__main_timercomp_tick();
            this.__main_frmselectcomet.Hide();
            this.__main_frmmain.Show();
            return "";
        }

        private string __main_mnusetting_click()
        {
            this.__main_txtlong.Text = str(this.var__main_longitude);
            this.__main_txtlat.Text = str(this.var__main_latitude);
            this.__main_txtzt.Text = str(this.var__main_timezone);
            this.__main_txtalt.Text = str(this.var__main_altitude);
            this.__main_tblcity.Clear();
            this.__main_tblcity.AddCol("City", 72);
            this.__main_tblcity.AddCol("Long", 38);
            this.__main_tblcity.AddCol("Lat", 38);
            this.__main_tblcity.AddCol("Zone", 32);
            this.__main_tblcity.AddCol("Alt", 30);
            foreach (string line in File.ReadAllLines(Path.Combine(this.AppPath, "cities.csv")))
            {
                // Each non-blank line is split on commas into the City, Long, Lat, Zone and Alt
                // columns, in that order.
                if (line.Trim() != "") this.__main_tblcity.Rows.Add(line.Split(','));
            }
            this.__main_frmsetting.Show();
            return "";
        }

        private string __main_imgbuttselectcity_click()
        {
            int row = this.__main_tblcity.SelectedRow;
            // With no row selected, the boxes keep their current text.
            if (row < 0) return "";
            this.__main_txtlong.Text = this.__main_tblcity.Cell("Long", row);
            this.__main_txtlat.Text = this.__main_tblcity.Cell("Lat", row);
            this.__main_txtzt.Text = this.__main_tblcity.Cell("Zone", row);
            this.__main_txtalt.Text = this.__main_tblcity.Cell("Alt", row);
            return "";
        }

        private string __main_buttgetzt_click()
        {
            this.__main_gettimezone();
            return "";
        }

        private string __main_gettimezone()
        {
            // GetUtcOffset at the current moment includes daylight saving if it is in effect. For
            // example, at UTC+9 the box shows the number 9.
            this.__main_txtzt.Text = str(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours);
            return this.__main_txtzt.Text;
        }

        // A box that holds a number replaces the setting; any other text keeps the old value.
        private static double boxvalue(CEnhancedTextBox box, double old)
        {
            double value;
            // For example, with the text "abc" the value stays at old, while "12.5" replaces it.
            return double.TryParse(box.Text, NumberStyles.Float, cul, out value) ? value : old;
        }

        private string __main_frmsetting_close()
        {
            this.var__main_longitude = boxvalue(this.__main_txtlong, this.var__main_longitude);
            this.var__main_latitude = boxvalue(this.__main_txtlat, this.var__main_latitude);
            this.var__main_timezone = boxvalue(this.__main_txtzt, this.var__main_timezone);
            this.var__main_altitude = boxvalue(this.__main_txtalt, this.var__main_altitude);
            // Values are saved before the clocks and the comet are recomputed with them.
            this.__main_saveinifile();
            this.__main_timerclocks_tick();
            this.__main_timercomp_tick();
            return "";
        }

        private void showdescription(string header, string text)
        {
            this.__main_imagebutton154.Text = header;
            // CRLF is first collapsed to LF and then every LF is expanded to CRLF. So "a\r\nb\nc"
            // becomes "a\r\nb\r\nc" without doubled CRs, the form a multiline TextBox shows as
            // line breaks.
            this.__main_txtdesc.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            this.__main_frmdescription.Show();
        }

        private string __main_mnuelements_click()
        {
            return this.__main_showelements();
        }

        private string __main_showelements()
        {
            this.showdescription("Elements", this.var__main_cometname
                + "\nPerihelion T: " + this.__main_jddatetime(str(this.var__main_t), "yyyy-MM-dd HH:mm") + " (JD " + this.var__main_t.ToString("0.0000", cul) + ")"
                + "\nPerihelion distance q: " + str(this.var__main_q) + " AU"
                + "\nEccentricity e: " + str(this.var__main_e)
                + "\nArgument of perihelion \u03c9: " + str(this.var__main_w) + "\u00b0"
                + "\nAscending node \u03a9: " + str(this.var__main_node) + "\u00b0"
                + "\nInclination i: " + str(this.var__main_incl) + "\u00b0"
                + "\nMagnitude H: " + str(this.var__main_h) + "  G: " + str(this.var__main_g)
                + "\nEquinox J2000");
            return "";
        }

        private string __main_mnudescription_click()
        {
            return this.__main_composedescription();
        }

        private string __main_composedescription()
        {
            double e = this.var__main_e, next = this.var__main_t;
            // The eccentricity alone picks the label: below 1 is elliptic, exactly 1 is parabolic,
            // and above 1 is hyperbolic.
            string text = this.var__main_cometname + "\nOrbit: " + (e < 1 ? "elliptic" : e == 1 ? "parabolic" : "hyperbolic");
            if (e < 1)
            {
                // Kepler's third law in AU and years: a = q / (1 - e) and P = a^1.5. For example,
                // q = 0.5 and e = 0.5 give a = 1, P = 1 year and aphelion 1.5 AU. The loop then
                // steps the perihelion date forward by whole periods of 365.25·P days until it is
                // not before var__main_jd.
                double a = this.var__main_q / (1 - e), period = Math.Pow(a, 1.5);
                text += "\nPeriod: " + period.ToString("0.00", cul) + " years\nAphelion: " + (a * (1 + e)).ToString("0.000", cul) + " AU";
                while (next < this.var__main_jd) next += period * 365.25;
            }
            // A parabolic or hyperbolic orbit whose perihelion has passed shows "none". Dates
            // below 5373484 are formatted through __main_jddatetime; larger ones are printed as a
            // raw JD.
            text += "\nNext perihelion: " + (next < this.var__main_jd ? "none" : next < 5373484 ? this.__main_jddatetime(str(next), "yyyy-MM-dd") : "JD " + next.ToString("0", cul));
            this.showdescription("Description", text + "\nSun distance r: " + this.var__main_r.ToString("0.000", cul) + " AU"
                + "\nEarth distance \u0394: " + this.var__main_delta.ToString("0.000", cul) + " AU"
                + "\nMagnitude: " + this.var__main_mag.ToString("0.0", cul)
                + "\nRA: " + this.__main_degreera(str(this.var__main_ra)) + "  Dec: " + this.__main_degreede(str(this.var__main_dec))
                + "\nEcliptic \u03bb: " + this.var__main_lambda.ToString("0.00", cul) + "\u00b0  \u03b2: " + this.var__main_beta.ToString("0.00", cul) + "\u00b0"
                + "\nGalactic l: " + num(this.__main_galactic(str(this.var__main_ra), str(this.var__main_dec), "l")).ToString("0.00", cul)
                + "\u00b0  b: " + num(this.__main_galactic(str(this.var__main_ra), str(this.var__main_dec), "b")).ToString("0.00", cul) + "\u00b0");
            return "";
        }

        private string __main_txtdesc_keypress(string var__main_key)
        {
            // Any key moves focus to __main_buttdum, away from the description box.
            this.__main_buttdum.Focus();
            return "";
        }

        private string __main_mnuhelp_click()
        {
            // help.txt is read again on every call, so edits to it show without a restart.
            this.showdescription("Help", File.ReadAllText(Path.Combine(this.AppPath, "help.txt")));
            return "";
        }
    }
}
