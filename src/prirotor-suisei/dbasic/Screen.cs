/*
 * Drives the main screen from two timers. __main_timerclocks_tick redraws the text clocks and the
 * analogue clock. __main_timercomp_tick recomputes the comet for now and redraws the rise/set
 * figures, the compass and the gauge. Each painter draws onto __main_frmmain.graphics and
 * invalidates only its own rectangle. The rise/set search moves var__main_jd through the next 24
 * hours and leaves the comet fields at its last step, so the comet is recomputed afterwards. The
 * rise/set panel slides in and out through __main_panelmove, started by the panel button or a tap
 * in the compass band.
 */
namespace Dbasic
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    // The live main screen: clocks, compass, next rise/transit/set and the rise/set panel.
    public partial class b4p
    {
        // The point at that angle (degrees clockwise from up) and distance from the centre.
        private static PointF polar(float x, float y, double angle, double radius)
        {
            // Screen y grows downward, so the y offset is subtracted: polar(43, 62, 90, 10) gives
            // (53, 62), to the right of the centre.
            double a = angle * Math.PI / 180;
            return new PointF(x + (float)(radius * Math.Sin(a)), y - (float)(radius * Math.Cos(a)));
        }

        private string __main_timerclocks_tick()
        {
            DateTime now = DateTime.Now;
            double jd = num(this.__main_juliandate(now.Ticks.ToString(cul)));
            // UT is local time minus var__main_timezone hours; LST turns the sidereal angle into
            // time at 15° per hour.
            this.__main_imgbuttclock.Text = "LT " + now.ToString("HH:mm:ss", cul) + "  UT " + now.AddHours(-this.var__main_timezone).ToString("HH:mm:ss", cul)
                + "  LST " + this.__main_degreetimemmss(str(this.siderealtime(jd)));
            return this.__main_analogclock();
        }

        private string __main_analogclock()
        {
            Graphics g = this.__main_frmmain.graphics;
            DateTime now = DateTime.Now;
            // The dial has its centre at (43, 62), with ticks from radius 33 to 38 every 30°.
            g.FillRectangle(new SolidBrush(this.__main_frmmain.BackColor), 0, 20, 85, 85);
            g.FillEllipse(Brushes.Black, 4, 23, 78, 78);
            g.DrawEllipse(Pens.Silver, 4, 23, 78, 78);
            for (int i = 0; i < 12; i++) g.DrawLine(Pens.Silver, polar(43, 62, i * 30, 33), polar(43, 62, i * 30, 38));
            // The hour hand moves with the minutes: 3:30 gives (3 + 0.5) × 30 = 105°. The minute
            // hand turns 6° per minute plus seconds, the second hand 6° per second.
            g.DrawLine(new Pen(Color.White, 3), new PointF(43, 62), polar(43, 62, (now.Hour % 12 + now.Minute / 60.0) * 30, 21));
            g.DrawLine(new Pen(Color.White, 2), new PointF(43, 62), polar(43, 62, (now.Minute + now.Second / 60.0) * 6, 31));
            g.DrawLine(Pens.Red, new PointF(43, 62), polar(43, 62, now.Second * 6, 34));
            this.__main_frmmain.Invalidate(new Rectangle(0, 20, 85, 85));
            return "";
        }

        private string __main_timercomp_tick()
        {
            this.var__main_jd = num(this.__main_juliandate(DateTime.Now.Ticks.ToString(cul)));
            // nextriseset must run before computecomet: it leaves the comet fields at now + 24 h,
            // and computecomet brings them back to now and sets var__main_lst for the
            // __main_azimuth call.
            this.__main_nextriseset();
            this.__main_computecomet();
            this.__main_azimuth(str(this.var__main_ra), str(this.var__main_dec));
            this.__main_drawcompass();
            return this.drawgauge();
        }

        private string __main_drawcompass()
        {
            Graphics g = this.__main_frmmain.graphics;
            Font font = this.__main_frmmain.Font;
            string[] letters = { "N", "E", "S", "W" };
            g.FillRectangle(new SolidBrush(this.__main_frmmain.BackColor), 0, 155, 240, 90);
            g.DrawEllipse(Pens.Silver, 80, 160, 80, 80);
            for (int i = 0; i < 8; i++) g.DrawLine(Pens.Silver, polar(120, 200, i * 45, 36), polar(120, 200, i * 45, 40));
            for (int i = 0; i < 4; i++)
            {
                PointF p = polar(120, 200, i * 90, 29);
                g.DrawString(letters[i], font, Brushes.White, p.X - 5, p.Y - 7);
            }
            // The needle is red above the horizon and grey below; it points 22 px toward the
            // azimuth with an 8 px tail opposite. Azimuth from north through east matches polar's
            // clockwise angle.
            g.DrawLine(new Pen(this.var__main_alt >= 0 ? Color.Red : Color.Gray, 3), polar(120, 200, this.var__main_az + 180, 8), polar(120, 200, this.var__main_az, 22));
            g.DrawString("alt " + this.__main_degreedhm(str(this.var__main_alt)), font, Brushes.White, 170, 225);
            this.__main_imgbuttaz.Text = "Azm " + this.__main_degreedhm(str(this.var__main_az));
            this.__main_imgbuttalt.Text = "Alt " + this.__main_degreedhm(str(this.var__main_alt));
            this.__main_frmmain.Invalidate(new Rectangle(0, 155, 240, 90));
            return "";
        }

        // Local clock time of jd + days for an LCD, "--:--" when there is no such event.
        private string lcdtime(double jd, double days)
        {
            // days = -1 marks no event. Julian days start at noon, so +0.5 shifts to midnight, and
            // hours2hhmm wraps to 0..24: jd 2451545.0, days 0 and time zone 9 leave 0.875 of a
            // day, shown as "21:00".
            return days < 0 ? "--:--" : this.__main_hours2hhmm(str((jd + days + this.var__main_timezone / 24 + 0.5) * 24));
        }

        // Steps the comet's altitude over the next 24 h for its next rise, transit and set.
        private string __main_nextriseset()
        {
            // 145 samples at 10-minute steps (1/144 day) cover 24 h. The horizon sinks by
            // 0.0293·√(var__main_altitude) degrees, so a setting of 100 gives -0.293°; Max keeps a
            // negative setting out of Sqrt.
            double jd0 = this.var__main_jd, step = 1.0 / 144, horizon = -0.0293 * Math.Sqrt(Math.Max(0, this.var__main_altitude));
            double rise = -1, transit = -1, set = -1, riseaz = 0, setaz = 0, transitalt = 0, lastalt = 0, lastha = 0;
            string info = "";
            for (int k = 0; k <= 144; k++)
            {
                this.var__main_jd = jd0 + k * step;
                this.__main_computecomet();
                double alt = num(this.__main_azimuth(str(this.var__main_ra), str(this.var__main_dec)));
                // The hour angle lies in -180..180, so a transit is a sign change from negative to
                // non-negative; the jump from +180 to -180 at the opposite meridian does not
                // count.
                double ha = num(this.__main_ang(str(this.var__main_lst - this.var__main_ra + 180))) - 180;
                if (k == 0)
                {
                    // The text describes now, from the first sample.
                    info = "RA " + this.__main_degreera(str(this.var__main_ra)) + "   Dec " + this.__main_degreede(str(this.var__main_dec))
                        + "\n\u0394 " + this.var__main_delta.ToString("0.000", cul) + " AU   r " + this.var__main_r.ToString("0.000", cul) + " AU"
                        + "\nmag " + this.var__main_mag.ToString("0.0", cul) + "   elongation " + this.__main_degreedhm(str(this.var__main_elong));
                }
                else
                {
                    // Linear interpolation between samples: lastalt -1, alt 1 and horizon 0 give k
                    // − 1 + 0.5 steps. Only the first event of each kind is kept, and its azimuth
                    // comes from the later sample.
                    double when = (k - 1 + (horizon - lastalt) / (alt - lastalt)) * step;
                    if (rise < 0 && lastalt < horizon && alt >= horizon) { rise = when; riseaz = this.var__main_az; }
                    if (set < 0 && lastalt >= horizon && alt < horizon) { set = when; setaz = this.var__main_az; }
                    if (transit < 0 && lastha < 0 && ha >= 0) { transit = (k - 1 - lastha / (ha - lastha)) * step; transitalt = alt; }
                }
                lastalt = alt;
                lastha = ha;
            }
            // Restores the instant; the comet fields still hold the last sample.
            this.var__main_jd = jd0;
            this.__main_imgbuttnextrise.Text = this.lcdtime(jd0, rise);
            this.__main_imgbuttnexttransit.Text = this.lcdtime(jd0, transit);
            this.__main_imgbuttnextset.Text = this.lcdtime(jd0, set);
            this.__main_labriseset.Text = info
                + "\n" + (rise < 0 ? "no rise within 24 h" : "rise in " + this.__main_hours2hhmmlong(str(rise * 24)) + ", az " + this.__main_degreedhm(str(riseaz)))
                + "\n" + (set < 0 ? "no set within 24 h" : "set az " + this.__main_degreedhm(str(setaz)))
                + (transit < 0 ? "" : "\ntransit alt " + this.__main_degreedhm(str(transitalt)));
            return "";
        }

        private string __main_imgbuttpa_click()
        {
            // Toggles the panel between x = 0 and x = 240, at y = 155.
            return this.__main_panelmove("__main_panriseset", this.__main_panriseset.Left == 0 ? "240" : "0", "155");
        }

        private string __main_panelmove(string var__main_control, string var__main_x, string var__main_y)
        {
            Control control = (Control)this.htControls[var__main_control];
            // var__main_control must be a key of htControls, and the targets must be integer text.
            int x0 = control.Left, y0 = control.Top, x = int.Parse(var__main_x, cul), y = int.Parse(var__main_y, cul);
            for (int i = 1; i <= 6; i++)
            {
                // With integer interpolation the sixth step lands exactly on the target. Update
                // repaints the parent at each step, and the 20 ms sleeps hold the calling thread
                // for about 120 ms.
                control.Location = new Point(x0 + (x - x0) * i / 6, y0 + (y - y0) * i / 6);
                control.Parent.Update();
                Thread.Sleep(20);
            }
            return "";
        }

        private string __main_frmmain_mousedown(string var__main_x, string var__main_y)
        {
            int y = int.Parse(var__main_y, cul);
            // A tap first closes the update panel; only while that panel is hidden does a tap in
            // the band y 155..244 slide the rise/set panel back in.
            if (this.__main_panupdate.Visible) this.__main_panupdate.Visible = false;
            else if (y >= 155 && y < 245 && this.__main_panriseset.Left != 0) this.__main_panelmove("__main_panriseset", "0", "155");
            return "";
        }
    }
}
