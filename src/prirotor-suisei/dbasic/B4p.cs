/*
 * Holds the program's shared state and its entry point: the control fields, the lookup tables, the
 * culture and the num/str pair that the string-based methods use to pass numbers. Main builds the
 * object, whose constructor sets Other and AppPath before calling initialize(). Main then calls
 * __main_app_start and only after that runs the WinForms message loop on mainForm.
 */
namespace Dbasic
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;

    using Dbasic.EnhancedControls;

    // The rest of the program's class: what Main.cs's initialize() fills, and the start.
    public partial class b4p
    {
        /// <summary>
        /// Delegate shapes by number of string arguments; each one returns a string.
        /// </summary>
        public delegate string del0();
        public delegate string del1(string a);
        public delegate string del2(string a, string b);
        public delegate string del3(string a, string b, string c);

        public Hashtable htSubs = new Hashtable();
        /// <summary>
        /// Maps control names to controls; __main_panelmove looks controls up by their field names,
        /// such as "__main_panriseset".
        /// </summary>
        public Hashtable htControls = new Hashtable();
        public Other Other;
        /// <summary>
        /// Every conversion and format in the class uses this invariant culture, so numbers use '.'
        /// whatever the system culture is.
        /// </summary>
        public static CultureInfo cul = CultureInfo.InvariantCulture;
        public CEnhancedForm mainForm;
        public string AppPath;

        private CEnhancedButton __main_buttdum, __main_buttgetzt;
        private CEnhancedForm __main_frmabout, __main_frmdescription, __main_frmephem, __main_frmforecast, __main_frmimage,
            __main_frmmain, __main_frmorbit, __main_frmselectcomet, __main_frmsetting, __main_frmsunearth;
        private CEnhancedImageButton __main_butgetdss, __main_buttcometpos, __main_buttcomorb, __main_buttrade, __main_butttoggledata,
            __main_imagebutton115, __main_imagebutton119, __main_imagebutton149, __main_imagebutton150,
            __main_imagebutton154, __main_imgbuttalt, __main_imgbuttaz, __main_imgbuttclock,
            __main_imgbuttcoords, __main_imgbuttecliptic, __main_imgbuttephem, __main_imgbuttfhead,
            __main_imgbuttforecast, __main_imgbuttmainhead, __main_imgbuttnextrise, __main_imgbuttnextset,
            __main_imgbuttnexttransit, __main_imgbuttpa, __main_imgbuttselect, __main_imgbuttselectcity,
            __main_imgbuttsid, __main_imgbuttsubhead;
        private CEnhancedLabel __main_lababout, __main_label168, __main_label169, __main_label170, __main_label173,
            __main_labriseset, __main_labupdate, __main_prgbar;
        private CEnhancedListBox __main_lstephem;
        private CEnhancedMenu __main_mnuabout, __main_mnubacklight, __main_mnucharts, __main_mnucurrent, __main_mnudata,
            __main_mnudataupdate, __main_mnudescription, __main_mnudss, __main_mnuelements, __main_mnuephem,
            __main_mnuexit, __main_mnufile, __main_mnuforecast, __main_mnugauges, __main_mnugsky,
            __main_mnuhelp, __main_mnuminimize, __main_mnumoon, __main_mnuodometer, __main_mnuoverlay,
            __main_mnuplotorbit, __main_mnuregister, __main_mnuselectcomet, __main_mnusep1, __main_mnusep2,
            __main_mnusep3, __main_mnusep4, __main_mnusetting, __main_mnusystem, __main_mnuupdate;
        private CEnhancedPanel __main_panriseset, __main_panupdate;
        private CEnhancedTable __main_tblcity, __main_tblf, __main_tblobj;
        private CEnhancedTextBox __main_txtalt, __main_txtdesc, __main_txtlat, __main_txtlong, __main_txtzt;
        private CEnhancedTimer __main_timerclocks, __main_timercomp, __main_timerreg, __main_timersid;
        /// <summary>
        /// The Moon phase images, indexed 0..7 by __main_getmoondata.
        /// </summary>
        private ArrayList __main_ilphases;

        public b4p()
        {
            this.Other = new Other();
            // The folder of the running assembly; the KML files are written there.
            this.AppPath = Path.GetDirectoryName(typeof(b4p).Assembly.Location);
            this.initialize();
        }

        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            b4p app = new b4p();
            app.__main_app_start();
            Application.Run(app.mainForm);
        }

        private static double num(string text)
        {
            // double.Parse throws FormatException on text that is not a number.
            return double.Parse(text, cul);
        }

        private static string str(double value)
        {
            // "R" is the round-trip format, so num(str(x)) gives back x.
            return value.ToString("R", cul);
        }
    }
}
