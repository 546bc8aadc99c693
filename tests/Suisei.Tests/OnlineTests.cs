using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    // A listener on 127.0.0.1 that answers every request with one status and body, and keeps the last path asked for.
    public sealed class Listener : IDisposable
    {
        private readonly HttpListener http = new HttpListener();
        public readonly string Url;
        public string LastPath;

        /// <summary>
        /// Every request gets the same status and body.
        /// </summary>
        public Listener(int status, byte[] body)
        {
            // Port 0 makes the system pick a free port, which is released again before
            // HttpListener binds it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            this.Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            this.http.Prefixes.Add(this.Url);
            this.http.Start();
            // A background thread, so the loop never keeps the test process alive.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, and that is the only way
                    // the loop ends.
                    try { context = this.http.GetContext(); } catch (Exception) { return; }
                    // Written on the listener thread and read by the test only after the app's
                    // request has completed.
                    this.LastPath = context.Request.Url.PathAndQuery;
                    context.Response.StatusCode = status;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.http.Close();
        }
    }

    public class OnlineTests
    {
        private static string Update(b4p app)
        {
            return App.Get<CEnhancedLabel>(app, "labupdate").Text;
        }

        [Fact]
        public void TheCometUpdateLoadsTheServedCometsAndKeepsTheSelectionValid()
        {
            // The saved index 4 is outside the two served comets, so the update must reset the
            // selection to 0.
            b4p app = App.Start("comet=4\n");
            string[] lines = App.File(app, "comets.txt").Split('\n');
            using (Listener server = new Listener(200, Encoding.ASCII.GetBytes(lines[1] + "\n" + lines[2] + "\n")))
            {
                app.var__main_cometurl = server.Url + "Soft00Cmt.txt";
                App.Sub(app, "mnudataupdate_click");
            }
            Assert.Equal(2, App.Get<CEnhancedTable>(app, "tblobj").RowCount);
            Assert.Equal(0, app.var__main_comet);
            Assert.Equal("2P/Encke", App.Get<CEnhancedImageButton>(app, "imgbuttmainhead").Text);
            Assert.Equal("2 comets loaded", Update(app));
        }

        [Fact]
        public void AFailedUpdateKeepsTheOldCometFile()
        {
            b4p app = App.Start();
            string before = App.File(app, "comets.txt");
            // A 404 with an empty body must leave comets.txt untouched and put the status code in
            // the message.
            using (Listener server = new Listener(404, new byte[0]))
            {
                app.var__main_cometurl = server.Url + "Soft00Cmt.txt";
                App.Sub(app, "mnudataupdate_click");
            }
            Assert.Equal(before, App.File(app, "comets.txt"));
            Assert.StartsWith("Download failed", Update(app));
            Assert.Contains("404", Update(app));
        }

        [Fact]
        public void TheCabIsSavedWithTheServedSize()
        {
            b4p app = App.Start();
            // 30000 zero bytes; the saved file and the message must both report that size.
            using (Listener server = new Listener(200, new byte[30000]))
            {
                app.var__main_caburl = server.Url + "Suisei.cab";
                App.Sub(app, "mnuupdate_click");
            }
            Assert.Equal(30000, new FileInfo(Path.Combine(app.AppPath, "Suisei.cab")).Length);
            Assert.Equal("Suisei.cab saved, 30000 bytes", Update(app));
        }

        [Fact]
        public void TheDssRequestCarriesTheCometsPositionAndItsImageIsDrawn()
        {
            b4p app = App.Start();
            MemoryStream gif = new MemoryStream();
            // An 8x8 red GIF, small enough that the view must scale it to cover the sampled pixel.
            using (Bitmap red = new Bitmap(8, 8))
            {
                Graphics.FromImage(red).Clear(Color.Red);
                red.Save(gif, ImageFormat.Gif);
            }
            string path;
            using (Listener server = new Listener(200, gif.ToArray()))
            {
                app.var__main_dssurl = server.Url + "dss";
                App.Sub(app, "mnudss_click");
                App.Sub(app, "butgetdss_click");
                path = server.LastPath;
            }
            // RA and dec travel in the query with five decimals, formatted with b4p.cul.
            Assert.Contains("r=" + app.var__main_ra.ToString("0.00000", b4p.cul) + "&d=" + app.var__main_dec.ToString("0.00000", b4p.cul), path);
            Assert.True(File.Exists(Path.Combine(app.AppPath, "dss.gif")));
            Bitmap view = (Bitmap)App.Get<CEnhancedForm>(app, "frmimage").BackgroundImage;
            // Compared with the decoded GIF rather than Color.Red, since GIF encoding maps colours
            // onto a palette.
            Assert.Equal(new Bitmap(gif).GetPixel(0, 0), view.GetPixel(60, 80));
            // A lime pixel at (120,128) can only come from the app drawing over the red image.
            Assert.Equal(Color.Lime.ToArgb(), view.GetPixel(120, 128).ToArgb());
        }
    }
}
