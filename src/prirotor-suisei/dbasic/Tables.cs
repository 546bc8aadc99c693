namespace Dbasic
{
    using System;
    using System.Collections;
    using System.Drawing;

    // Ephemerides, the local midnight forecast, the orbit view and the charts.
    public partial class b4p
    {
        public ArrayList var__main_ephem = new ArrayList();
        public int var__main_ephemmode;
        public double var__main_orbitscale = 40;

        // 30 days from today at 0h local: date, RA, Dec, delta, r, magnitude, elongation.
        private string __main_cometephem()
        {
            // The current jd is saved so it can be put back after the loop; today is the Julian
            // day of 0h local time today.
            double jd = this.var__main_jd, today = num(this.__main_juliandate(DateTime.Today.Ticks.ToString(cul)));
            this.var__main_ephem.Clear();
            for (int d = 0; d < 30; d++)
            {
                // Whole days added to a 0h local date keep every row at 0h local.
                this.var__main_jd = today + d;
                this.__main_computecomet();
                // Row layout: 0 date, 1 RA, 2 Dec, 3 Δ, 4 r, 5 mag, 6 elongation. __main_showephem
                // and __main_lstephem_selectionchanged read these positions.
                this.var__main_ephem.Add(new string[] { this.__main_jddatetime(str(this.var__main_jd), "yyyy-MM-dd"),
                    this.__main_degreera(str(this.var__main_ra)), this.__main_degreede(str(this.var__main_dec)),
                    this.var__main_delta.ToString("0.000", cul), this.var__main_r.ToString("0.000", cul),
                    this.var__main_mag.ToString("0.0", cul), this.__main_degreedhm(str(this.var__main_elong)) });
            }
            // computecomet overwrote ra, dec, Δ, r and mag for the last day, so jd is restored and
            // computed again before returning.
            this.var__main_jd = jd;
            return this.__main_computecomet();
        }

        private string __main_showephem()
        {
            bool radec = this.var__main_ephemmode == 0;
            this.__main_imgbuttsubhead.Text = radec ? "Date        RA               Dec" : "Date        \u0394 AU       r AU       mag";
            this.__main_butttoggledata.Text = radec ? "show \u0394, r, mag" : "show RA, Dec";
            this.__main_lstephem.Items.Clear();
            foreach (string[] row in this.var__main_ephem)
            {
                // Substring(5) drops the year, so "2025-03-07" is listed as "03-07".
                this.__main_lstephem.Items.Add(row[0].Substring(5) + "    " + (radec ? row[1] + "    " + row[2] : row[3] + "    " + row[4] + "    " + row[5]));
            }
            return "";
        }

        private string __main_mnuephem_click()
        {
            this.__main_cometephem();
            this.__main_showephem();
            this.__main_frmephem.Show();
            return "";
        }

        private string __main_butttoggledata_click()
        {
            // Flips 0 and 1, which are the only values this code gives the mode.
            this.var__main_ephemmode = 1 - this.var__main_ephemmode;
            return this.__main_showephem();
        }

        private string __main_lstephem_selectionchanged(string var__main_index, string var__main_value)
        {
            // The list index is the index into var__main_ephem only while __main_showephem adds
            // one item per row, in order.
            string[] row = (string[])this.var__main_ephem[int.Parse(var__main_index, cul)];
            this.showdescription("Ephemeris", this.var__main_cometname + "\n" + row[0] + " 0h local time\nRA " + row[1] + "\nDec " + row[2]
                + "\n\u0394 " + row[3] + " AU\nr " + row[4] + " AU\nMagnitude " + row[5] + "\nElongation " + row[6]);
            return "";
        }

        // Altitude, azimuth and magnitude at local midnight for the next 30 nights.
        private string __main_mnuforecast_click()
        {
            double jd = this.var__main_jd;
            this.__main_imgbuttforecast.Text = this.var__main_cometname;
            this.__main_tblf.Clear();
            this.__main_tblf.AddCol("Date", 85);
            this.__main_tblf.AddCol("Alt", 45);
            this.__main_tblf.AddCol("Az", 45);
            this.__main_tblf.AddCol("Mag", 45);
            for (int n = 1; n <= 30; n++)
            {
                // Starts at tomorrow (n = 1), each night taken at 0h local of that date.
                this.var__main_jd = num(this.__main_juliandate(DateTime.Today.AddDays(n).Ticks.ToString(cul)));
                this.__main_computecomet();
                // Fills var__main_alt and var__main_az from the RA and Dec just computed.
                this.__main_azimuth(str(this.var__main_ra), str(this.var__main_dec));
                this.__main_tblf.Rows.Add(this.__main_jddatetime(str(this.var__main_jd), "yyyy-MM-dd"), this.var__main_alt.ToString("0.0", cul),
                    this.var__main_az.ToString("0.0", cul), this.var__main_mag.ToString("0.0", cul));
            }
            // Restores jd and recomputes position and alt/az, so the main screen again shows the
            // chosen time.
            this.var__main_jd = jd;
            this.__main_computecomet();
            this.__main_azimuth(str(this.var__main_ra), str(this.var__main_dec));
            this.__main_frmforecast.Show();
            return "";
        }

        // The orbit from above the ecliptic: the Sun, the Earth's orbit and position, the comet's path over a year either side of now.
        private string __main_mnuplotorbit_click()
        {
            Graphics g = this.__main_frmorbit.graphics;
            Font font = this.__main_frmorbit.Font;
            double jd = this.var__main_jd;
            this.__main_computecomet();
            // Pixels per AU. The comet gets at most about 100 px from the Sun. For r = 3 the scale
            // is 100 / 3.3 ≈ 30.3. Below r ≈ 1.36 the 1.5 floor gives 66.7, so the Earth's 1 AU
            // circle still fits.
            this.var__main_orbitscale = 100 / Math.Max(1.5, this.var__main_r * 1.1);
            // The centre (120, 136) leaves 100 px or more to each edge of the 240 x 232 area.
            float scale = (float)this.var__main_orbitscale, cx = 120, cy = 136;
            g.FillRectangle(Brushes.Black, 0, 20, 240, 232);
            g.DrawEllipse(Pens.SteelBlue, cx - scale, cy - scale, 2 * scale, 2 * scale);
            g.FillEllipse(Brushes.Yellow, cx - 4, cy - 4, 8, 8);
            float ex = cx - (float)this.var__main_xs * scale, ey = cy + (float)this.var__main_ys * scale;
            g.FillEllipse(Brushes.DodgerBlue, ex - 3, ey - 3, 6, 6);
            g.DrawString("Earth", font, Brushes.DodgerBlue, ex + 4, ey);
            this.__main_buttcomorb.Text = "r " + this.var__main_r.ToString("0.000", cul) + " AU   \u0394 " + this.var__main_delta.ToString("0.000", cul) + " AU";
            // Screen y grows downward, so y is subtracted. The comet's place is read before the
            // loop, because each keplerorbitcomet call overwrites var__main_x and var__main_y.
            float x = cx + (float)this.var__main_x * scale, y = cy - (float)this.var__main_y * scale;
            // Every 3 days from −365 to +365, which is 244 calls.
            for (int d = -365; d <= 365; d += 3) this.__main_keplerorbitcomet(str(jd + d), "true");
            g.FillEllipse(Brushes.White, x - 3, y - 3, 6, 6);
            g.DrawString(this.var__main_cometname, font, Brushes.White, x + 4, y);
            g.DrawString("above the ecliptic", font, Brushes.Cyan, 2, 22);
            g.DrawString("below the ecliptic", font, Brushes.Magenta, 2, 36);
            // Puts the globals back to the values for jd after the loop changed them.
            this.__main_computecomet();
            this.__main_frmorbit.Show();
            // Drawing went to the form's bitmap, so the form is refreshed to show it.
            this.__main_frmorbit.Refresh();
            return "";
        }

        private string __main_mnucharts_click()
        {
            // Draws once at once instead of waiting for the first tick.
            this.__main_timersid_tick();
            this.__main_timersid.Enabled = true;
            this.__main_frmsunearth.Show();
            return "";
        }

        private string __main_timersid_tick()
        {
            // The charts always show the current moment, and var__main_jd is left at it.
            this.var__main_jd = num(this.__main_juliandate(DateTime.Now.Ticks.ToString(cul)));
            this.__main_computecomet();
            this.__main_imgbuttsid.Text = "Sidereal Time " + this.__main_degreetimemmss(str(this.var__main_lst));
            return this.__main_generateviews();
        }

        private string __main_frmsunearth_close()
        {
            this.__main_timersid.Enabled = false;
            return "";
        }

        // Map View (20-125): grid, night side, the place, the sub-solar point and where the comet is at the zenith.
        // Ecliptic View (160-252): the Sun, the Moon and the comet by ecliptic longitude and latitude.
        private string __main_generateviews()
        {
            Graphics g = this.__main_frmsunearth.graphics;
            Font font = this.__main_frmsunearth.Font;
            // Local sidereal time less the longitude, with east positive. For example, 197.69 at
            // longitude −77.07 gives 274.76.
            double ra = this.var__main_ra, dec = this.var__main_dec, gmst = this.var__main_lst - this.var__main_longitude;
            // The call leaves the Sun's equatorial place in var__main_ra and var__main_dec. The
            // Sun's dec is read there before the comet's ra and dec are put back. Sun RA minus
            // GMST gives the sub-solar longitude.
            double sunlon = num(this.__main_ecliptic2equator(str(this.var__main_sunlong), "0")) - gmst, sundec = this.var__main_dec;
            this.var__main_ra = ra;
            this.var__main_dec = dec;
            g.FillRectangle(new SolidBrush(Color.FromArgb(30, 70, 140)), 0, 20, 240, 105);
            for (int x = 0; x < 240; x += 2)
            {
                for (int y = 0; y < 105; y += 2)
                {
                    // Centre of each 2 px cell, at 1.5° per px across and 180/105 ≈ 1.714° per px
                    // down. For example, x 0 gives lon −178.5 and y 0 gives lat 88.29.
                    double lat = 90 - (y + 1) * 180.0 / 105, lon = (x + 1) * 1.5 - 180;
                    // The sine of the Sun's altitude at that point. Below zero, the cell is night.
                    if (this.sind(lat) * this.sind(sundec) + this.cosd(lat) * this.cosd(sundec) * this.cosd(lon - sunlon) < 0) g.FillRectangle(Brushes.Navy, x, 20 + y, 2, 2);
                }
            }
            // One line every 30° of longitude.
            for (int i = 0; i <= 12; i++) g.DrawLine(Pens.Gray, i * 20, 20, i * 20, 125);
            // One line every 30° of latitude.
            for (int i = 0; i <= 6; i++) g.DrawLine(Pens.Gray, 0, 20 + i * 17.5f, 240, 20 + i * 17.5f);
            this.mapmark(g, this.var__main_longitude, this.var__main_latitude, Brushes.Red, "");
            this.mapmark(g, sunlon, sundec, Brushes.Yellow, "");
            // RA minus GMST is the longitude where the comet stands at the zenith.
            this.mapmark(g, ra - gmst, dec, Brushes.White, this.var__main_cometname);
            this.__main_imgbuttcoords.Text = "RA " + this.__main_degreera(str(ra)) + " Dec " + this.__main_degreedhm(str(dec))
                + "  l " + num(this.__main_galactic(str(ra), str(dec), "l")).ToString("0.0", cul) + "  b " + num(this.__main_galactic(str(ra), str(dec), "b")).ToString("0.0", cul);
            g.FillRectangle(Brushes.Black, 0, 160, 240, 92);
            g.DrawLine(Pens.Gray, 0, 206, 240, 206);
            for (int i = 0; i < 12; i++) g.DrawLine(Pens.Gray, i * 20, 202, i * 20, 210);
            // Must run before the Moon is drawn; it sets moonlong and moonlat.
            this.__main_moonlongitude();
            this.eclipticmark(g, this.var__main_sunlong, 0, Brushes.Yellow, "Sun");
            this.eclipticmark(g, this.var__main_moonlong, this.var__main_moonlat, Brushes.LightGray, "Moon");
            this.eclipticmark(g, this.var__main_lambda, this.var__main_beta, Brushes.Cyan, this.var__main_cometname);
            this.__main_frmsunearth.Refresh();
            return "";
        }

        private void mapmark(Graphics g, double lon, double lat, Brush brush, string label)
        {
            // Latitude 0 lands at y 72.5, halfway down the 105 px map.
            float x = (float)num(this.__main_ang(str(lon + 180))) * 240 / 360, y = 20 + (float)(90 - lat) * 105 / 180;
            g.FillEllipse(brush, x - 3, y - 3, 6, 6);
            g.DrawString(label, this.__main_frmsunearth.Font, brush, x + 3, y - 14);
        }

        // East to the left, as in the sky.
        private void eclipticmark(Graphics g, double lon, double lat, Brush brush, string label)
        {
            // 360° of longitude span 240 px, and ±90° of latitude span ±46 px around the line at
            // 206. For example, lon 90 and lat 0 give (180, 206).
            float x = 240 - (float)lon * 240 / 360, y = 206 - (float)lat * 46 / 90;
            g.FillEllipse(brush, x - 3, y - 3, 6, 6);
            g.DrawString(label, this.__main_frmsunearth.Font, brush, x + 3, y + 2);
        }
    }
}
