/*
 * Computes sky positions for one instant. It converts between DateTime ticks and Julian dates,
 * finds the Sun's geocentric position, finds the comet from its orbital elements by solving
 * Kepler's equation, finds the Moon from a short series, converts among ecliptic, equatorial,
 * horizontal and galactic coordinates, and formats the results as text. Most methods take and
 * return strings through num and str, and many write their results into the shared var__main_
 * fields instead of returning them. __main_computecomet needs var__main_jd set first; it calls
 * __main_sunposition before the comet because the geocentric vector adds the Sun's x and y, and it
 * fills var__main_lst, which __main_azimuth later reads. The moon variants save and restore the
 * comet's RA/Dec and Az/Alt so both sets survive.
 */
namespace Dbasic
{
    using System;
    using System.Drawing;

    // Time, coordinates, the Sun, the comet and the Moon (degrees; azimuth from north through east).
    public partial class b4p
    {
        /// <summary>
        /// RA, Dec, azimuth and altitude are in degrees; var__main_eqdec is written only by
        /// __main_azimuth2equatorial.
        /// </summary>
        public double var__main_jd, var__main_lst, var__main_ra, var__main_dec, var__main_az, var__main_alt, var__main_eqdec;
        /// <summary>
        /// The Sun's geocentric ecliptic x and y in AU and its distance, all set by
        /// __main_sunposition.
        /// </summary>
        public double var__main_sunlong, var__main_sunr, var__main_xs, var__main_ys;
        /// <summary>
        /// x, y and z are the comet's heliocentric ecliptic coordinates in AU; r and delta are its
        /// distances from the Sun and from the Earth.
        /// </summary>
        public double var__main_x, var__main_y, var__main_z, var__main_r, var__main_delta, var__main_mag, var__main_elong;
        public double var__main_lambda, var__main_beta;
        public double var__main_moonlong, var__main_moonlat, var__main_moonra, var__main_moondec, var__main_moonaz, var__main_moonalt;
        /// <summary>
        /// gauss is in radians per day; the elliptic branch of __main_keplerorbitcomet uses the
        /// same rate in degrees, 0.9856076686.
        /// </summary>
        private const double var__main_obliquity = 23.4392911, var__main_gauss = 0.01720209895;

        /// <summary>
        /// Degrees go to radians through __main_pai, a round trip through text with num and str.
        /// </summary>
        private double sind(double degrees) { return Math.Sin(num(this.__main_pai(str(degrees)))); }
        private double cosd(double degrees) { return Math.Cos(num(this.__main_pai(str(degrees)))); }
        private double asind(double x) { return Math.Asin(x) * 180 / Math.PI; }

        private string __main_pai(string var__main_deg)
        {
            return str(num(var__main_deg) * Math.PI / 180);
        }

        /// <summary>
        /// The second % 360 is needed because C#'s % keeps the dividend's sign: -30 gives -30 % 360
        /// = -30, then +360 = 330, then % 360 = 330.
        /// </summary>
        private string __main_ang(string var__main_x)
        {
            return str((num(var__main_x) % 360 + 360) % 360);
        }

        /// <summary>
        /// The same wrap into 0..24 hours: 25 gives 1 and -1 gives 23.
        /// </summary>
        private string __main_hrs(string var__main_x)
        {
            return str((num(var__main_x) % 24 + 24) % 24);
        }

        /// <summary>
        /// atan2 in degrees, wrapped to 0..360, so the quadrant comes from the signs of both
        /// arguments.
        /// </summary>
        private string __main_atnq(string var__main_y, string var__main_x)
        {
            return this.__main_ang(str(Math.Atan2(num(var__main_y), num(var__main_x)) * 180 / Math.PI));
        }

        /// <summary>
        /// Ticks count 100 ns from tick zero, so 864e9 ticks make one day and tick zero maps to JD
        /// 1721425.5; subtracting var__main_timezone / 24 turns local clock time into UT, with the
        /// time zone in hours.
        /// </summary>
        private string __main_juliandate(string var__main_ticks)
        {
            return str(num(var__main_ticks) / 864e9 + 1721425.5 - this.var__main_timezone / 24);
        }

        private string __main_jddatetime(string var__main_jdate, string var__main_format)
        {
            // The inverse of __main_juliandate: it adds the time zone back, rounds to whole
            // seconds before building ticks and formats with the invariant culture.
            double days = num(var__main_jdate) - 1721425.5 + this.var__main_timezone / 24;
            return new DateTime((long)Math.Round(days * 86400) * 10000000L).ToString(var__main_format, cul);
        }

        // Local sidereal time in degrees: GMST (Meeus 12.4) plus the longitude.
        private double siderealtime(double jd)
        {
            // d counts days from JD 2451545 and t counts Julian centuries of 36525 days;
            // var__main_longitude is added as it stands and the sum is wrapped into 0..360.
            double d = jd - 2451545, t = d / 36525;
            return num(this.__main_ang(str(280.46061837 + 360.98564736629 * d + 0.000387933 * t * t - t * t * t / 38710000 + this.var__main_longitude)));
        }

        private string __main_sunposition()
        {
            // Same t as siderealtime; l0 is the mean longitude, m the mean anomaly, e the
            // eccentricity and c the equation of centre, all in degrees except e.
            double t = (this.var__main_jd - 2451545) / 36525;
            double l0 = 280.46646 + 36000.76983 * t + 0.0003032 * t * t;
            double m = 357.52911 + 35999.05029 * t - 0.0001537 * t * t;
            double e = 0.016708634 - 0.000042037 * t - 0.0000001267 * t * t;
            double c = (1.914602 - 0.004817 * t - 0.000014 * t * t) * this.sind(m) + (0.019993 - 0.000101 * t) * this.sind(2 * m) + 0.000289 * this.sind(3 * m);
            this.var__main_sunlong = num(this.__main_ang(str(l0 + c)));
            // Distance in AU from the ellipse equation, using the true anomaly m + c.
            this.var__main_sunr = 1.000001018 * (1 - e * e) / (1 + e * this.cosd(m + c));
            // The Sun's longitude stays of date; x and y are referred to J2000 like the comet's elements (precession 1.397 degrees a century).
            this.var__main_xs = this.var__main_sunr * this.cosd(this.var__main_sunlong - 1.397 * t);
            this.var__main_ys = this.var__main_sunr * this.sind(this.var__main_sunlong - 1.397 * t);
            return str(this.var__main_sunlong);
        }

        // Heliocentric ecliptic x, y, z of the comet at jd; returns r. With plot "true" the point goes on the orbit view.
        private string __main_keplerorbitcomet(string var__main_jdate, string var__main_plot)
        {
            // days counts from var__main_t, the perihelion time: at days = 0 every branch gives v
            // = 0 and r = q. The eccentricity picks the branch: below 1 an ellipse, exactly 1 a
            // parabola, above 1 a hyperbola.
            double days = num(var__main_jdate) - this.var__main_t, e = this.var__main_e, q = this.var__main_q, v, r;
            if (e < 1)
            {
                // Mean anomaly: 0.9856076686 degrees a day divided by a^1.5, converted to radians
                // and wrapped into -π..π by IEEERemainder.
                double a = q / (1 - e), m = Math.IEEERemainder(num(this.__main_pai(str(0.9856076686 * days / Math.Pow(a, 1.5)))), 2 * Math.PI);
                // For e > 0.8 Newton's method starts at ±π, taking the sign of m; otherwise it
                // starts at m. When m is 0, Sign gives 0, and E = 0 is already exact.
                double ea = e > 0.8 ? Math.Sign(m) * Math.PI : m;
                // Newton iterations on E - e sin E = M stop once a step is below 1e-12 rad, or
                // after 200 rounds.
                for (int i = 0; i < 200; i++)
                {
                    double step = (ea - e * Math.Sin(ea) - m) / (1 - e * Math.Cos(ea));
                    ea -= step;
                    if (Math.Abs(step) < 1e-12) break;
                }
                // True anomaly from E through the half-angle tangent, and r = a(1 - e cos E).
                v = 2 * Math.Atan(Math.Sqrt((1 + e) / (1 - e)) * Math.Tan(ea / 2));
                r = a * (1 - e * Math.Cos(ea));
            }
            else if (e == 1)
            {
                // Barker's equation s³ + 3s = w, with s = tan(v/2).
                double w = 3 * var__main_gauss * days / (Math.Sqrt(2) * Math.Pow(q, 1.5));
                // Cardano's root: the two cube roots multiply to -1, so the second one is -1/y.
                // The base w/2 + sqrt(w²/4 + 1) stays positive even before perihelion (w < 0), so
                // Math.Pow never meets a negative base. Example: days = 0 gives w = 0, y = 1, s =
                // 0, v = 0 and r = q.
                double y = Math.Pow(w / 2 + Math.Sqrt(w * w / 4 + 1), 1.0 / 3), s = y - 1 / y;
                v = 2 * Math.Atan(s);
                r = q * (1 + s * s);
            }
            else
            {
                // a is kept positive as q / (e - 1); this m uses the Gaussian constant directly,
                // in radians.
                double a = q / (e - 1), m = var__main_gauss * days / Math.Pow(a, 1.5);
                // The starting H keeps the sign of m and grows like ln|M|, as the root of e sinh H
                // ≈ M does for large |M|.
                double ha = Math.Sign(m) * Math.Log(2 * Math.Abs(m) / e + 1.8);
                for (int i = 0; i < 200; i++)
                {
                    // Newton on e sinh H - H = M, with the same stopping rules as the ellipse.
                    double step = (e * Math.Sinh(ha) - ha - m) / (e * Math.Cosh(ha) - 1);
                    ha -= step;
                    if (Math.Abs(step) < 1e-12) break;
                }
                v = 2 * Math.Atan(Math.Sqrt((e + 1) / (e - 1)) * Math.Tanh(ha / 2));
                r = a * (e * Math.Cosh(ha) - 1);
            }
            // u is the argument of latitude in degrees (the true anomaly plus var__main_w); the
            // next three lines rotate the point in the orbit plane by node and inclination into
            // the ecliptic frame.
            double u = v * 180 / Math.PI + this.var__main_w, node = this.var__main_node, incl = this.var__main_incl;
            this.var__main_x = r * (this.cosd(node) * this.cosd(u) - this.sind(node) * this.sind(u) * this.cosd(incl));
            this.var__main_y = r * (this.sind(node) * this.cosd(u) + this.cosd(node) * this.sind(u) * this.cosd(incl));
            this.var__main_z = r * this.sind(u) * this.sind(incl);
            if (var__main_plot == "true")
            {
                // The orbit view has its centre at pixel (120, 136), var__main_orbitscale pixels
                // per AU and screen y inverted; it draws a 2×2 dot, cyan when z ≥ 0 (north of the
                // ecliptic) and magenta below.
                float scale = (float)this.var__main_orbitscale;
                this.__main_frmorbit.graphics.FillRectangle(this.var__main_z >= 0 ? Brushes.Cyan : Brushes.Magenta,
                    120 + (float)this.var__main_x * scale - 1, 136 - (float)this.var__main_y * scale - 1, 2, 2);
            }
            return str(r);
        }

        // The comet for var__main_jd: sidereal time, RA, Dec, distances, magnitude, elongation, ecliptic longitude and latitude.
        private string __main_computecomet()
        {
            // Order matters: the Sun comes first for xs, ys and sunr, and lst must be set before
            // any later __main_azimuth call.
            this.__main_sunposition();
            this.var__main_lst = this.siderealtime(this.var__main_jd);
            double r = num(this.__main_keplerorbitcomet(str(this.var__main_jd), "false"));
            // The Sun's geocentric vector is minus the Earth's heliocentric one, so comet minus
            // Earth is x + xs; the Sun's z is taken as 0.
            double gx = this.var__main_x + this.var__main_xs, gy = this.var__main_y + this.var__main_ys, gz = this.var__main_z;
            double delta = Math.Sqrt(gx * gx + gy * gy + gz * gz), sunr = this.var__main_sunr;
            this.var__main_r = r;
            this.var__main_delta = delta;
            // Geocentric ecliptic longitude in 0..360 and latitude; __main_ecliptic2equator then
            // writes var__main_ra and var__main_dec.
            this.var__main_lambda = num(this.__main_atnq(str(gy), str(gx)));
            this.var__main_beta = this.asind(gz / delta);
            this.__main_ecliptic2equator(str(this.var__main_lambda), str(this.var__main_beta));
            // Magnitude H + 5 log Δ + 2.5 G log r, with H and G from var__main_h and var__main_g.
            this.var__main_mag = this.var__main_h + 5 * Math.Log10(delta) + 2.5 * this.var__main_g * Math.Log10(r);
            // Law of cosines in the Sun-Earth-comet triangle: sunr 1, delta 1 and r √2 give cos 0,
            // so the elongation is 90°.
            this.var__main_elong = Math.Acos((sunr * sunr + delta * delta - r * r) / (2 * sunr * delta)) * 180 / Math.PI;
            return "";
        }

        private string __main_ecliptic2equator(string var__main_lon, string var__main_lat)
        {
            // Fixed obliquity; latitude enters the RA numerator through tan b.
            double l = num(var__main_lon), b = num(var__main_lat), eps = var__main_obliquity;
            this.var__main_ra = num(this.__main_atnq(str(this.sind(l) * this.cosd(eps) - Math.Tan(num(this.__main_pai(str(b)))) * this.sind(eps)), str(this.cosd(l))));
            this.var__main_dec = this.asind(this.sind(b) * this.cosd(eps) + this.cosd(b) * this.sind(eps) * this.sind(l));
            return str(this.var__main_ra);
        }

        private string __main_ecliptic2equatormoon(string var__main_lon, string var__main_lat)
        {
            // __main_ecliptic2equator overwrites var__main_ra and var__main_dec, so the comet's
            // values are saved and restored around it and the Moon's are copied out.
            double ra = this.var__main_ra, dec = this.var__main_dec;
            this.__main_ecliptic2equator(var__main_lon, var__main_lat);
            this.var__main_moonra = this.var__main_ra;
            this.var__main_moondec = this.var__main_dec;
            this.var__main_ra = ra;
            this.var__main_dec = dec;
            return str(this.var__main_moonra);
        }

        // Altitude and azimuth at the settings' place for the sidereal time var__main_lst; returns the altitude.
        private string __main_azimuth(string var__main_rasc, string var__main_decl)
        {
            // The hour angle comes from var__main_lst, which must already hold the sidereal time
            // of the wanted instant.
            double h = this.var__main_lst - num(var__main_rasc), d = num(var__main_decl), p = this.var__main_latitude;
            this.var__main_alt = this.asind(this.sind(p) * this.sind(d) + this.cosd(p) * this.cosd(d) * this.cosd(h));
            // Azimuth runs from north through east: H = 90 with dec 0 at latitude 0 gives
            // atan2(-1, 0) = -90, wrapped to 270, which is west.
            this.var__main_az = num(this.__main_atnq(str(-this.cosd(d) * this.sind(h)), str(this.sind(d) * this.cosd(p) - this.cosd(d) * this.sind(p) * this.cosd(h))));
            return str(this.var__main_alt);
        }

        private string __main_azimuthmoon(string var__main_rasc, string var__main_decl)
        {
            // The same save and restore as __main_ecliptic2equatormoon, here for azimuth and
            // altitude.
            double az = this.var__main_az, alt = this.var__main_alt;
            this.__main_azimuth(var__main_rasc, var__main_decl);
            this.var__main_moonaz = this.var__main_az;
            this.var__main_moonalt = this.var__main_alt;
            this.var__main_az = az;
            this.var__main_alt = alt;
            return str(this.var__main_moonalt);
        }

        // The RA of the point at azimuth and altitude for that sidereal time; its Dec goes to var__main_eqdec.
        private string __main_azimuth2equatorial(string var__main_azm, string var__main_altd, string var__main_sidt)
        {
            // The inverse of __main_azimuth. The Dec goes to var__main_eqdec, so callers must read
            // it before the next call. Azimuth 0 and altitude 90 give eqdec equal to the latitude.
            double a = num(var__main_azm), h = num(var__main_altd), p = this.var__main_latitude;
            this.var__main_eqdec = this.asind(this.sind(p) * this.sind(h) + this.cosd(p) * this.cosd(h) * this.cosd(a));
            // Hour angle; the RA returned is the sidereal time minus it, wrapped into 0..360.
            double ha = num(this.__main_atnq(str(-this.sind(a) * this.cosd(h)), str(this.sind(h) * this.cosd(p) - this.cosd(h) * this.sind(p) * this.cosd(a))));
            return this.__main_ang(str(num(var__main_sidt) - ha));
        }

        // Galactic longitude ("l") or latitude ("b") of RA and Dec (J2000).
        private string __main_galactic(string var__main_rasc, string var__main_decl, string var__main_which)
        {
            // h is the RA measured from the pole's RA; a which of "b" returns the latitude and any
            // other value the longitude.
            double d = num(var__main_decl), h = num(var__main_rasc) - 192.85948, pole = 27.12825;
            if (var__main_which == "b") return str(this.asind(this.sind(d) * this.sind(pole) + this.cosd(d) * this.cosd(pole) * this.cosd(h)));
            double l = 122.93192 - num(this.__main_atnq(str(this.cosd(d) * this.sind(h)), str(this.sind(d) * this.cosd(pole) - this.cosd(d) * this.sind(pole) * this.cosd(h))));
            return this.__main_ang(str(l));
        }

        // The Moon's ecliptic longitude and latitude for var__main_jd from the main periodic terms (Meeus ch. 47).
        private string __main_moonlongitude()
        {
            double t = (this.var__main_jd - 2451545) / 36525;
            // Mean longitude, elongation, the Sun's anomaly, the Moon's anomaly and the argument
            // of latitude, in degrees; only their sines are used, so they need no wrapping.
            double lp = 218.3164477 + 481267.88123421 * t, d = 297.8501921 + 445267.1114034 * t, m = 357.5291092 + 35999.0502909 * t;
            double mp = 134.9633964 + 477198.8675055 * t, f = 93.2720950 + 483202.0175233 * t;
            this.var__main_moonlong = num(this.__main_ang(str(lp + 6.288774 * this.sind(mp) + 1.274027 * this.sind(2 * d - mp) + 0.658314 * this.sind(2 * d)
                + 0.213618 * this.sind(2 * mp) - 0.185116 * this.sind(m) - 0.114332 * this.sind(2 * f) + 0.058793 * this.sind(2 * d - 2 * mp)
                + 0.057066 * this.sind(2 * d - m - mp) + 0.053322 * this.sind(2 * d + mp) + 0.045758 * this.sind(2 * d - m)
                - 0.040923 * this.sind(m - mp) - 0.034720 * this.sind(d) - 0.030383 * this.sind(m + mp))));
            // The latitude is not wrapped; its terms add up to at most about 6.01 degrees.
            this.var__main_moonlat = 5.128122 * this.sind(f) + 0.280602 * this.sind(mp + f) + 0.277693 * this.sind(mp - f) + 0.173237 * this.sind(2 * d - f)
                + 0.055413 * this.sind(2 * d + f - mp) + 0.046271 * this.sind(2 * d - f - mp) + 0.032573 * this.sind(2 * d + f) + 0.017198 * this.sind(2 * mp + f);
            return str(this.var__main_moonlong);
        }

        private string __main_hours2hhmm(string var__main_hours)
        {
            // 23.999 h gives 1439.94, which rounds to 1440 minutes; % 1440 makes it 0, shown as
            // "0:00". Hours get no zero padding.
            int minutes = (int)Math.Round(num(this.__main_hrs(var__main_hours)) * 60) % 1440;
            return (minutes / 60) + ":" + (minutes % 60).ToString("00", cul);
        }

        private string __main_hours2hhmmss(string var__main_hours)
        {
            // The same wrap in seconds: 86400 becomes 0.
            int seconds = (int)Math.Round(num(this.__main_hrs(var__main_hours)) * 3600) % 86400;
            return string.Format(cul, "{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        private string __main_hours2hhmmlong(string var__main_hours)
        {
            // No wrap here: 2.5 gives 150 minutes, shown as "2 h 30 min".
            int minutes = (int)Math.Round(num(var__main_hours) * 60);
            return (minutes / 60) + " h " + (minutes % 60) + " min";
        }

        private string __main_degreera(string var__main_deg)
        {
            // Counts tenths of a time minute: 350° is 23.333 h, or 14000 tenths, shown as
            // "23h20.0m"; % 14400 turns a round-up to 24h into 0h.
            int tenths = (int)Math.Round(num(this.__main_ang(var__main_deg)) / 15 * 600) % 14400;
            return (tenths / 600) + "h" + (tenths % 600 / 10.0).ToString("00.0", cul) + "m";
        }

        private string __main_degreede(string var__main_deg)
        {
            double deg = num(var__main_deg);
            // The sign is written apart from the absolute value: -12.5 gives 45000 s, shown as
            // "-12°00'00\"".
            int seconds = (int)Math.Round(Math.Abs(deg) * 3600);
            return string.Format(cul, "{0}{1}\u00b0{2:00}'{3:00}\"", deg < 0 ? "-" : "+", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        private string __main_degreedhm(string var__main_deg)
        {
            double deg = num(var__main_deg);
            // Positive values get no sign: -0.4 gives 24 minutes, shown as "-0°24'".
            int minutes = (int)Math.Round(Math.Abs(deg) * 60);
            return string.Format(cul, "{0}{1}\u00b0{2:00}'", deg < 0 ? "-" : "", minutes / 60, minutes % 60);
        }

        private string __main_degreetimemmss(string var__main_deg)
        {
            // 15 degrees per hour: 90° gives "06:00:00".
            return this.__main_hours2hhmmss(str(num(this.__main_ang(var__main_deg)) / 15));
        }
    }
}
