using System;
using Dbasic;
using Xunit;

namespace Suisei.Tests
{
    // The reference values of Meeus, Astronomical Algorithms (examples 7.a, 7.b, 12.a, 13.b, 25.a, 30.a).
    public class AstronomyTests
    {
        [Fact]
        public void JulianDayFromLocalTicks()
        {
            b4p app = App.Start();
            Assert.Equal(2446895.5, App.Num(App.Sub(app, "juliandate", new DateTime(1987, 4, 10).Ticks.ToString())), 6);
            // 0.81 day is 19:26:24 local.
            Assert.Equal(2436116.31, App.Num(App.Sub(app, "juliandate", new DateTime(1957, 10, 4).AddDays(0.81).Ticks.ToString())), 6);
            app.var__main_timezone = 5.5;
            // A zone 5.5 h east moves the Julian day back by 5.5/24 ≈ 0.229167.
            Assert.Equal(2446895.5 - 5.5 / 24, App.Num(App.Sub(app, "juliandate", new DateTime(1987, 4, 10).Ticks.ToString())), 6);
            // jddatetime turns the same instant back into local time.
            Assert.Equal("1987-04-10 00:00", App.Sub(app, "jddatetime", App.Str(2446895.5 - 5.5 / 24), "yyyy-MM-dd HH:mm"));
        }

        [Fact]
        public void SiderealTimeAndTheSun()
        {
            b4p app = App.Start();
            app.var__main_jd = 2446895.5;
            App.Sub(app, "computecomet");
            // 197.693195° is 13h10m46s, which the format truncates to whole seconds.
            Assert.Equal(197.693195, app.var__main_lst, 5);
            Assert.Equal("13:10:46", App.Sub(app, "degreetimemmss", App.Str(app.var__main_lst)));
            app.var__main_jd = 2448908.5;
            Assert.Equal(199.90988, App.Num(App.Sub(app, "sunposition")), 4);
            Assert.Equal(0.99766, app.var__main_sunr, 5);
        }

        // The shipped 2P/Encke 0.22 AU from the Earth, against ERFA's Earth with the same elements, J2000 throughout.
        [Fact]
        public void TheCometsPlaceReferredToTheEquinoxOfItsElements()
        {
            b4p app = App.Start("comet=1\n");
            app.var__main_jd = 2462690.0;
            App.Sub(app, "computecomet");
            // 0.01° is 36″.
            Assert.Equal(149.625, app.var__main_ra, 0.01);
            Assert.Equal(-40.187, app.var__main_dec, 0.01);
            Assert.Equal(0.2183, app.var__main_delta, 0.001);
        }

        [Fact]
        public void KeplersEquationOfAnEllipticOrbit()
        {
            b4p app = App.Start();
            app.var__main_e = 0.1;
            app.var__main_q = 0.9;
            app.var__main_t = 2451545;
            app.var__main_w = app.var__main_node = app.var__main_incl = 0;
            // With q 0.9 and e 0.1, a = 1 AU, so 5 / 0.9856076686 days gives a mean anomaly of 5°.
            // E = 5.554589° solves E − 0.1 sin E = 5°.
            App.Sub(app, "keplerorbitcomet", App.Str(2451545 + 5 / 0.9856076686), "false");
            double e = 5.554589 * Math.PI / 180;
            // x = a(cos E − e) and y = a√(1 − e²) sin E, with a = 1.
            Assert.Equal(Math.Cos(e) - 0.1, app.var__main_x, 6);
            Assert.Equal(Math.Sqrt(0.99) * Math.Sin(e), app.var__main_y, 6);
        }

        [Theory]
        [InlineData(0.967143)]
        [InlineData(1.0)]
        [InlineData(1.000093)]
        public void AtPerihelionTheDistanceIsQ(double eccentricity)
        {
            b4p app = App.Start();
            // Ellipse, parabola and hyperbola.
            app.var__main_e = eccentricity;
            Assert.Equal(app.var__main_q, App.Num(App.Sub(app, "keplerorbitcomet", App.Str(app.var__main_t), "false")), 9);
            Assert.True(App.Num(App.Sub(app, "keplerorbitcomet", App.Str(app.var__main_t + 30), "false")) > app.var__main_q + 0.1);
        }

        [Fact]
        public void AltitudeAndAzimuthOfVenusFromWashington()
        {
            b4p app = App.Start();
            app.var__main_longitude = -(77 + 3 / 60.0 + 56 / 3600.0);
            app.var__main_latitude = 38 + 55 / 60.0 + 17 / 3600.0;
            app.var__main_jd = 2446895.5 + (19 + 21 / 60.0) / 24;
            App.Sub(app, "computecomet");
            // Altitude 15.1249°. The azimuth counts from north, so 68.0337° from south becomes
            // 248.0337°.
            Assert.Equal(15.1249, App.Num(App.Sub(app, "azimuth", "347.3193375", "-6.719892")), 2);
            Assert.Equal(248.0337, app.var__main_az, 2);
        }

        [Fact]
        public void GalacticCoordinates()
        {
            b4p app = App.Start();
            // This RA and Dec is the north galactic pole, so b is 90.
            Assert.Equal(90, App.Num(App.Sub(app, "galactic", "192.85948", "27.12825", "b")), 6);
            Assert.Equal(0, App.Num(App.Sub(app, "galactic", "266.40499", "-28.93617", "b")), 2);
            // Maps l near 360 onto 0. For example, 359.999 becomes −0.001.
            Assert.Equal(0, (App.Num(App.Sub(app, "galactic", "266.40499", "-28.93617", "l")) + 180) % 360 - 180, 2);
        }

        [Fact]
        public void Formats()
        {
            b4p app = App.Start();
            // Hours wrap at 24, so 27.25 gives 3:15.
            Assert.Equal("3:15", App.Sub(app, "hours2hhmm", "27.25"));
            Assert.Equal("03:15:00", App.Sub(app, "hours2hhmmss", "3.25"));
            Assert.Equal("3 h 15 min", App.Sub(app, "hours2hhmmlong", "3.25"));
            // 188.625° / 15 = 12.575 h, which is 12h34.5m.
            Assert.Equal("12h34.5m", App.Sub(app, "degreera", "188.625"));
            Assert.Equal("+12\u00b034'56\"", App.Sub(app, "degreede", "12.5822222"));
            // The sign is kept even with zero whole degrees.
            Assert.Equal("-0\u00b030'00\"", App.Sub(app, "degreede", "-0.5"));
            Assert.Equal("123\u00b045'", App.Sub(app, "degreedhm", "123.75"));
        }
    }
}
