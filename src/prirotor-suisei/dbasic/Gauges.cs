/*
 * Draws the 155×85 gauge area of the main screen and writes KML files for a sky view. The gauge
 * shows either four odometer readouts of the comet's distances or the Moon's phase image with its
 * age, lit fraction and position. var__main_gauge holds the choice; choosegauge sets it, mirrors
 * it in the two menu checks and saves it before redrawing. The Moon gauge reads var__main_lst as
 * last set, so it is current only after __main_computecomet has run for the same instant. The KML
 * writer recomputes the comet for other days and then restores var__main_jd.
 */
namespace Dbasic
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Security;
    using System.Text;

    // The gauge of the main screen (odometer or moon) and the files for Google Earth's sky mode.
    public partial class b4p
    {
        public double var__main_moonphase, var__main_moonage, var__main_moonillum;
        public int var__main_moonindex;

        private string drawgauge()
        {
            // Any value other than "moon" shows the odometer.
            return this.var__main_gauge == "moon" ? this.__main_getmoondata() : this.__main_odometer();
        }

        private string choosegauge(string gauge)
        {
            this.var__main_gauge = gauge;
            this.__main_mnuodometer.Checked = gauge == "odometer";
            this.__main_mnumoon.Checked = gauge == "moon";
            this.__main_saveinifile();
            return this.drawgauge();
        }

        private string __main_mnuodometer_click()
        {
            return this.choosegauge("odometer");
        }

        private string __main_mnumoon_click()
        {
            return this.choosegauge("moon");
        }

        private Graphics cleargauge()
        {
            Graphics g = this.__main_frmmain.graphics;
            // Blanks the gauge rectangle in the form's back colour and invalidates the same
            // rectangle so the redrawn area reaches the screen.
            g.FillRectangle(new SolidBrush(this.__main_frmmain.BackColor), 85, 20, 155, 85);
            this.__main_frmmain.Invalidate(new Rectangle(85, 20, 155, 85));
            return g;
        }

        // The comet's distances from the Earth and the Sun, in AU and million km, as odometer digits; returns the digits shown.
        private string __main_odometer()
        {
            Graphics g = this.cleargauge();
            Font font = this.__main_frmmain.Font;
            string[] titles = { "\u0394 AU", "\u0394 Mkm", "r AU", "r Mkm" };
            // 149.5978707 million km per AU; indices 0 and 2 hold AU, indices 1 and 3 million km.
            double[] values = { this.var__main_delta, this.var__main_delta * 149.5978707, this.var__main_r, this.var__main_r * 149.5978707 };
            string shown = "";
            for (int i = 0; i < 4; i++)
            {
                // Even rows get three decimals and odd rows one: delta 1.5 gives "001.500" and
                // "00224.4".
                string digits = values[i].ToString(i % 2 == 0 ? "000.000" : "00000.0", cul);
                shown += (i > 0 ? " " : "") + digits;
                // Rows are 20 px apart, starting at y = 24.
                int y = 24 + i * 20;
                g.DrawString(titles[i], font, Brushes.White, 88, y + 1);
                for (int j = 0; j < digits.Length; j++)
                {
                    // The decimal point gets no cell, which leaves a gap; digits after it are
                    // drawn orange.
                    if (digits[j] == '.') continue;
                    // Each digit sits in an 11×17 black cell on a 12 px pitch, starting at x =
                    // 150.
                    g.FillRectangle(Brushes.Black, 150 + j * 12, y, 11, 17);
                    g.DrawString(digits[j].ToString(), font, j > digits.IndexOf('.') ? Brushes.Orange : Brushes.White, 151 + j * 12, y + 1);
                }
            }
            // The four digit strings, joined by spaces.
            return shown;
        }

        // The Moon now: phase image, age, illuminated fraction, altitude and azimuth.
        private string __main_getmoondata()
        {
            // Order: the Sun's longitude, then the Moon's, then RA/Dec, then Az/Alt from
            // var__main_lst.
            this.__main_sunposition();
            this.__main_moonlongitude();
            this.__main_ecliptic2equatormoon(str(this.var__main_moonlong), str(this.var__main_moonlat));
            this.__main_azimuthmoon(str(this.var__main_moonra), str(this.var__main_moondec));
            // Sun-Moon elongation from cos β cos(λ − λsun).
            double elongation = Math.Acos(this.cosd(this.var__main_moonlat) * this.cosd(this.var__main_moonlong - this.var__main_sunlong)) * 180 / Math.PI;
            // Phase angle in 0..360: 90 gives an age of 90/360 × 29.530589 ≈ 7.38 days.
            this.var__main_moonphase = num(this.__main_ang(str(this.var__main_moonlong - this.var__main_sunlong)));
            this.var__main_moonage = this.var__main_moonphase / 360 * 29.530589;
            // Lit fraction (1 − cos E)/2: 90° gives 0.5 and 180° gives 1.
            this.var__main_moonillum = (1 - this.cosd(elongation)) / 2;
            // One image per 45°; % 8 sends a phase near 360 back to image 0, since 350 gives
            // round(7.78) = 8. __main_ilphases must hold at least eight images.
            this.var__main_moonindex = (int)Math.Round(this.var__main_moonphase / 45) % 8;
            Graphics g = this.cleargauge();
            g.DrawImage((Image)this.__main_ilphases[this.var__main_moonindex], 90, 30, 50, 50);
            g.DrawString("Age " + this.var__main_moonage.ToString("0.0", cul) + " d\n" + (this.var__main_moonillum * 100).ToString("0", cul) + " % lit\nAz "
                + this.__main_degreedhm(str(this.var__main_moonaz)) + "\nAlt " + this.__main_degreedhm(str(this.var__main_moonalt)),
                this.__main_frmmain.Font, Brushes.White, 148, 28);
            return "";
        }

        // A point of the sky in Google Earth's sky mode: longitude RA - 180, latitude Dec.
        private static string skypoint(double ra, double dec)
        {
            // Sky longitude is RA − 180, so RA 0 maps to -180; the trailing space separates tuples
            // in a coordinate list.
            return (ra - 180).ToString("0.0000", cul) + "," + dec.ToString("0.0000", cul) + ",0 ";
        }

        private static string placemark(string name, string geometry)
        {
            // Only the name is XML-escaped; the geometry goes in as given.
            return "<Placemark><name>" + SecurityElement.Escape(name) + "</name>" + geometry + "</Placemark>\n";
        }

        // Writes suisei.kml ("comet": the comet now and its track over +-15 days) or overlay.kml ("overlay": the horizon,
        // N/E/S/W and the zenith); returns the file's path.
        private string __main_generategsky(string var__main_kind)
        {
            StringBuilder kml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://www.opengis.net/kml/2.2\" hint=\"target=sky\"><Document>\n");
            string file = "overlay.kml", track = "";
            if (var__main_kind == "comet")
            {
                file = "suisei.kml";
                double jd = this.var__main_jd;
                // 31 daily points from -15 to +15 days; each __main_computecomet call overwrites
                // all the comet fields.
                for (int d = -15; d <= 15; d++)
                {
                    this.var__main_jd = jd + d;
                    this.__main_computecomet();
                    track += skypoint(this.var__main_ra, this.var__main_dec);
                }
                // Restores the instant and recomputes, so the point and the fields left behind
                // belong to now, not to day +15.
                this.var__main_jd = jd;
                this.__main_computecomet();
                kml.Append(placemark(this.var__main_cometname, "<Point><coordinates>" + skypoint(this.var__main_ra, this.var__main_dec) + "</coordinates></Point>"));
                kml.Append(placemark(this.var__main_cometname + " -15 d to +15 d", "<LineString><coordinates>" + track + "</coordinates></LineString>"));
            }
            else
            {
                // Uses the sidereal time last stored by __main_computecomet.
                string lst = str(this.var__main_lst);
                // 37 points from azimuth 0 to 360 in 10° steps, so the horizon line closes;
                // var__main_eqdec is read right after each call.
                for (int az = 0; az <= 360; az += 10) track += skypoint(num(this.__main_azimuth2equatorial(az.ToString(cul), "0", lst)), this.var__main_eqdec);
                kml.Append(placemark("Horizon", "<LineString><coordinates>" + track + "</coordinates></LineString>"));
                string[] names = { "N", "E", "S", "W", "Zenith" };
                for (int i = 0; i < 5; i++)
                {
                    // i % 4 * 90 gives 0, 90, 180 and 270 for N, E, S and W; i = 4 gives altitude
                    // 90, the zenith.
                    double ra = num(this.__main_azimuth2equatorial((i % 4 * 90).ToString(cul), i == 4 ? "90" : "0", lst));
                    kml.Append(placemark(names[i], "<Point><coordinates>" + skypoint(ra, this.var__main_eqdec) + "</coordinates></Point>"));
                }
            }
            string path = Path.Combine(this.AppPath, file);
            // WriteAllText replaces any earlier file and writes UTF-8 without a byte-order mark,
            // which matches the declared encoding.
            File.WriteAllText(path, kml.Append("</Document></kml>\n").ToString());
            return path;
        }

        private void showupdate(string header, string text)
        {
            this.__main_imagebutton149.Text = header;
            this.__main_labupdate.Text = text;
            this.__main_panupdate.Visible = true;
            this.__main_panupdate.BringToFront();
            // Update repaints the panel at once instead of waiting for the message loop.
            this.__main_panupdate.Update();
        }

        private string __main_mnucurrent_click()
        {
            this.showupdate("Google Sky", this.__main_generategsky("comet"));
            return "";
        }

        private string __main_mnuoverlay_click()
        {
            this.showupdate("Google Sky", this.__main_generategsky("overlay"));
            return "";
        }
    }
}
