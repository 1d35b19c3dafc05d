/*
 * Drives the whole tray program over HTTP on localhost port 81. The static constructor starts one
 * background STA thread, which takes start requests from a queue. For each request it builds the
 * application context, hands back its private tray icon through a TaskCompletionSource, runs the
 * message loop, and signals when the loop ends. Each Send sets the reader list, starts a fresh
 * program, makes one request, then clicks Exit.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace TasktrayMiddlewareCartaoCidadao.Tests
{
    // Each test starts the program on port 81, so they run one after another in this one class, and all on
    // one thread of their own, as Mono's Windows Forms keeps to the thread of its first message loop.
    public class AssinadorTests
    {
        /// <summary>
        /// Folder the program must leave empty. Directory.GetFiles throws if it is missing, so the
        /// checks below also require that the program creates it.
        /// </summary>
        const string Folder = "C:\\TesteAssPdf";
        /// <summary>
        /// Start requests consumed by the UI thread; each one is completed with the tray icon of
        /// the program built for it.
        /// </summary>
        static readonly BlockingCollection<TaskCompletionSource<NotifyIcon>> starts = new BlockingCollection<TaskCompletionSource<NotifyIcon>>();
        /// <summary>
        /// Set once per program after Application.Run returns. As an AutoResetEvent, each Exit
        /// consumes exactly one signal.
        /// </summary>
        static readonly AutoResetEvent ended = new AutoResetEvent(false);
        /// <summary>
        /// Context of the UI thread, read after each program is built; Exit runs the menu click
        /// through it.
        /// </summary>
        static SynchronizationContext ui;

        static AssinadorTests()
        {
            var thread = new Thread(() =>
            {
                foreach (var started in starts.GetConsumingEnumerable())
                {
                    var program = new AssinadorApplicationContext();
                    ui = SynchronizationContext.Current;
                    // Reads the private field trayIcon by reflection. If that field is renamed,
                    // GetField returns null, this line throws on the UI thread, and Start waits
                    // forever.
                    started.SetResult((NotifyIcon)typeof(AssinadorApplicationContext)
                        .GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program));
                    Application.Run(program);
                    ended.Set();
                }
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment, as Main gets from STAThread.
            // IsBackground lets the test process exit while this thread waits on the queue.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        // Runs the program as its Main does, and answers its tray icon.
        static NotifyIcon Start()
        {
            var started = new TaskCompletionSource<NotifyIcon>();
            starts.Add(started);
            return started.Task.Result;
        }

        // Clicks the menu's "Exit" on the program's thread, as a user would, and waits for the program to end.
        static void Exit(NotifyIcon trayIcon)
        {
            ui.Send(_ => trayIcon.ContextMenu.MenuItems.Cast<MenuItem>().Single(item => item.Text == "Exit").PerformClick(), null);
            // The ten-second limit makes a program that ignores Exit fail the test instead of
            // hanging it.
            Assert.True(ended.WaitOne(10000));
        }

        static async Task<HttpResponseMessage> Send(HttpMethod method, string path, string readers = "", string body = null)
        {
            // Set before Start, so the program started next sees this reader list; the default
            // empty string means no readers.
            Environment.SetEnvironmentVariable("PTEID_READERS", readers);
            var trayIcon = Start();
            try
            {
                using (var http = new HttpClient())
                {
                    var request = new HttpRequestMessage(method, "http://localhost:81/" + path);
                    if (body != null)
                        request.Content = new StringContent(body, Encoding.ASCII, "application/pdf");
                    return await http.SendAsync(request);
                }
            }
            finally
            {
                // Ends the program even when the request throws, so port 81 is free for the next
                // test.
                Exit(trayIcon);
            }
        }

        static async Task<string> Body(Task<HttpResponseMessage> response)
        {
            return await (await response).Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task StartsServingAndExitFromTheMenuEndsIt()
        {
            var trayIcon = Start();
            using (var http = new HttpClient())
            {
                Assert.True(trayIcon.Visible);
                Assert.True((await http.GetAsync("http://localhost:81/TestAssinador")).IsSuccessStatusCode);
                Exit(trayIcon);
                Assert.False(trayIcon.Visible);
                // After Exit nothing listens on the port, so the request must fail outright rather
                // than return an error status.
                await Assert.ThrowsAnyAsync<Exception>(() => http.GetAsync("http://localhost:81/TestAssinador"));
            }
        }

        [Fact]
        public async Task TestAssinadorReportsEachReaderAndTheCardHolder()
        {
            // "TITULAR;" splits on ';' into "TITULAR" and an empty entry. That makes two readers:
            // a card in reader 0 and none in reader 1, matching the three expected lines.
            string answer = await Body(Send(HttpMethod.Get, "TestAssinador", "TITULAR;"));
            Assert.Contains("Iniciação OK; 2 leitor(es) encontrado(s)", answer);
            Assert.Contains("Cartão encontrado no leitor 0; Dados encontrado no cartão, Nome: TITULAR", answer);
            Assert.Contains("Cartão não encontrado no leitor 1", answer);
        }

        [Fact]
        public async Task SignFileAnswersTheSignedPdfAndKeepsNoCopy()
        {
            string pdf = "%PDF-1.4\n%%EOF\n";
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true); // as on a machine where the folder was never made
            // The expected body is the posted PDF with one signature line appended for the holder
            // TITULAR.
            Assert.Equal(pdf + "%Signed by TITULAR\n", await Body(Send(HttpMethod.Post, "SignFile?filename=a.pdf", "TITULAR", pdf)));
            Assert.Empty(Directory.GetFiles(Folder));
        }

        [Fact]
        public async Task SignFileAnswersNoFileForANameThatIsNotPdfOrABodyThatIsNot()
        {
            // A .txt name, and a body not starting with "%PDF-", must each get no signed file
            // back. The second check also makes sure the posted text is not echoed.
            Assert.DoesNotContain("%PDF", await Body(Send(HttpMethod.Post, "SignFile?filename=a.txt", "TITULAR", "%PDF-1.4\n")));
            Assert.DoesNotContain("not a pdf", await Body(Send(HttpMethod.Post, "SignFile?filename=b.pdf", "TITULAR", "not a pdf")));
            Assert.Empty(Directory.GetFiles(Folder));
        }

        [Fact]
        public async Task OptionsAnswersThePreflightWithTheCorsHeaders()
        {
            // Sent with no body and no readers. The preflight must answer 200 with exactly one
            // value for each of the three headers.
            var response = await Send(HttpMethod.Options, "SignFile");
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("GET, POST, OPTIONS", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
            Assert.Equal("Content-Type", response.Headers.GetValues("Access-Control-Allow-Headers").Single());
        }
    }
}
