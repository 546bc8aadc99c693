/*
 * Drives the settings, comet-picker and description screens by calling the app's named subs
 * through the App helper, then checks the form controls, the public var__main_ fields and the text
 * of suisei.ini. Each test starts its own app with App.Start, whose optional string seeds the
 * saved settings, as "comet=4" does. Persistence is proved either by reading the ini text or by
 * booting a second b4p on the same AppPath and running app_start, so a value only passes if it
 * reached the file.
 */
using System;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ASelectedCityIsSavedAndReadBackByANewStart()
        {
            b4p app = App.Start();
            App.Sub(app, "mnusetting_click");
            CEnhancedTable cities = App.Get<CEnhancedTable>(app, "tblcity");
            // The city table has nine rows, and row 2 is chosen so that its coordinates can be
            // recognised after the restart.
            Assert.Equal(9, cities.RowCount);
            cities.Rows[2].Selected = true;
            App.Sub(app, "imgbuttselectcity_click");
            App.Sub(app, "frmsetting_close");
            // This new instance shares only AppPath with the first one, so it can get the city
            // only from what frmsetting_close wrote to disk.
            b4p again = new b4p();
            again.AppPath = app.AppPath;
            App.Sub(again, "app_start");
            // The order is longitude, latitude, timezone, altitude: row 2 gives 14.4378, 50.0755,
            // offset 1 and altitude 235.
            Assert.Equal(new[] { 14.4378, 50.0755, 1, 235 },
                new[] { again.var__main_longitude, again.var__main_latitude, again.var__main_timezone, again.var__main_altitude });
        }

        [Fact]
        public void ABoxWithoutANumberKeepsItsSetting()
        {
            b4p app = App.Start();
            App.Sub(app, "mnusetting_click");
            App.Sub(app, "imgbuttselectcity_click");
            Assert.Equal("0", App.Get<CEnhancedTextBox>(app, "txtlong").Text);
            App.Get<CEnhancedTextBox>(app, "txtlong").Text = "2.5";
            // An empty latitude and a non-numeric altitude are both rejected, so those fields keep
            // their earlier value of 50 while the valid 2.5 replaces the longitude.
            App.Get<CEnhancedTextBox>(app, "txtlat").Text = "";
            App.Get<CEnhancedTextBox>(app, "txtalt").Text = "high";
            // buttgetzt takes the time zone from the machine, so the expected value is the local
            // UTC offset in hours, for example 5.5 for UTC+5:30.
            App.Sub(app, "buttgetzt_click");
            App.Sub(app, "frmsetting_close");
            Assert.Equal(new[] { 2.5, 50, TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours, 50 },
                new[] { app.var__main_longitude, app.var__main_latitude, app.var__main_timezone, app.var__main_altitude });
            Assert.Contains("longitude=2.5", App.File(app, "suisei.ini"));
        }

        [Fact]
        public void ATappedCometBecomesTheSelectedOne()
        {
            b4p app = App.Start();
            App.Sub(app, "imgbuttmainhead_click");
            CEnhancedTable comets = App.Get<CEnhancedTable>(app, "tblobj");
            Assert.Equal(5, comets.RowCount);
            Assert.Equal("2P/Encke", comets.Cell("Name", 1));
            // The rise/set text is captured first so the test can show it was recomputed for the
            // new comet.
            string before = App.Get<CEnhancedLabel>(app, "labriseset").Text;
            // The arguments are the column name and the row index as a string, and row 3 is the
            // comet whose name must then appear in the header.
            App.Sub(app, "tblobj_selectionchanged", "Name", "3");
            Assert.Equal("C/2020 F3 (NEOWISE)", App.Get<CEnhancedImageButton>(app, "imgbuttmainhead").Text);
            Assert.NotEqual(before, App.Get<CEnhancedLabel>(app, "labriseset").Text);
            // Choosing a comet also hides the picker form and stores the index in suisei.ini.
            Assert.False(App.Get<CEnhancedForm>(app, "frmselectcomet").Visible);
            Assert.Contains("comet=3", App.File(app, "suisei.ini"));
        }

        [Fact]
        public void ElementsDescriptionAndHelpShowInTheDescriptionForm()
        {
            // comet=4 preselects the comet whose q is 0.391425, the same values StartTests reads
            // from row 4.
            b4p app = App.Start("comet=4\n");
            CEnhancedImageButton header = App.Get<CEnhancedImageButton>(app, "imagebutton154");
            CEnhancedTextBox text = App.Get<CEnhancedTextBox>(app, "txtdesc");
            App.Sub(app, "mnuelements_click");
            Assert.Equal("Elements", header.Text);
            Assert.Contains("q: 0.391425 AU", text.Text);
            App.Sub(app, "mnudescription_click");
            Assert.Equal("Description", header.Text);
            Assert.Contains("Orbit: hyperbolic", text.Text);
            // The galactic longitude is recomputed with the same galactic sub from the current RA
            // and Dec and is formatted with b4p.cul to two decimals, so both the maths and the
            // formatting must match the form.
            Assert.Contains("Galactic l: " + App.Num(App.Sub(app, "galactic", App.Str(app.var__main_ra), App.Str(app.var__main_dec), "l")).ToString("0.00", b4p.cul), text.Text);
            // Row 0 has a periodic orbit, so its description gains a period and a next perihelion,
            // unlike the hyperbolic orbit above.
            App.Sub(app, "tblobj_selectionchanged", "Name", "0");
            App.Sub(app, "mnudescription_click");
            Assert.Contains("Period: 75.", text.Text);
            Assert.Contains("Next perihelion: 2061-", text.Text);
            App.Sub(app, "mnuhelp_click");
            Assert.Equal("Help", header.Text);
            Assert.StartsWith("Suisei shows where", text.Text);
            // A keypress in the focused description box moves focus to buttdum, which keeps the
            // text from being edited.
            text.Focus();
            App.Sub(app, "txtdesc_keypress", "x");
            Assert.True(App.Get<CEnhancedButton>(app, "buttdum").Focused);
        }
    }
}
