/*
 * Drives the Windows Forms program's main form inside this process. Its private control fields are
 * read by reflection, and its user settings through the generated Settings class. All form work
 * goes through OnUiThread, which queues an action to the single STA thread started by
 * StartUiThread, blocks until the action has run and rethrows any failure. The lodgement service
 * runs in this same process, so tests that redirect Console.Out can read what it logs. Submit
 * follows Fill: pick an endpoint, click Submit, then pump messages until the output box has text.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests.Programs
{
    /// <summary>
    /// Drives the Windows Forms program's own form (001) on a UI thread of its own, against the
    /// lodgement service stand-in (the tests' App.config holds the program's endpoints).
    /// </summary>
    public class GuiTests : TestBase
    {
        /// <summary>
        /// Reading ConsoleProgram.Root runs that class's initializers, which start the service
        /// these tests submit to.
        /// </summary>
        private static readonly string Sample = Path.Combine(ConsoleProgram.Root, "stubs/SampleInput");

        private static ApplicationSettingsBase Settings
        {
            // This is the program's Settings.Default, reached by reflection. Tests write and
            // reload it to see what the form stores and reads.
            get { return (ApplicationSettingsBase)typeof(TALLENIA.ALF.GUI.ClientProcessor).Assembly.GetType("TALLENIA.ALF.GUI.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>
        /// Mono's Windows Forms keep to the first thread that shows a window, so every test runs
        /// its body on one UI thread.
        /// </summary>
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        /// <summary>
        /// The consuming loop runs queued actions one at a time, in order, for the whole test run.
        /// It is a background thread, so it never holds the process open.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        private static void OnUiThread(Action body)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The exception is caught on the UI thread so that thread lives on for later tests,
            // and is carried back here.
            UiWork.Add(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.WaitOne();
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, so xUnit
            // reports the assertion that failed inside the body.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static Form OpenForm()
        {
            Form form = new TALLENIA.ALF.GUI.frmALFGUI();
            // DoEvents lets the messages queued by showing the form be handled before a test reads
            // its fields.
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static TextBox Text(Form form, string name)
        {
            return Control<TextBox>(form, name);
        }

        private static void Fill(Form form, string inputXml)
        {
            // Fill sets all six inputs to a complete submission. Tests change single fields
            // afterwards.
            Text(form, "txtKeystore").Text = Path.Combine(Sample, "keystore.xml");
            Text(form, "txtXMLFile").Text = inputXml;
            Text(form, "txtSignedFile").Text = NewPath("signed.xml");
            Text(form, "txtEmail").Text = "jane.citizen@example.com";
            Text(form, "txtABRP").Text = "sample1";
            Text(form, "txtPassword").Text = TestKeyStores.PasswordText;
        }

        /// <returns>the output box's text once the submission has ended</returns>
        private static string Submit(Form form, int endpoint)
        {
            Control<ComboBox>(form, "cmbEndpoint").SelectedIndex = endpoint;
            Control<Button>(form, "btnSubmit").PerformClick();
            TextBox output = Text(form, "txtOutput");
            // Submitting finishes later, so messages are pumped until the output box gets text, up
            // to 600 times at 50 ms, about 30 s. On timeout the empty text is returned.
            for (int i = 0; i < 600 && output.Text.Length == 0; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return output.Text;
        }

        [Fact]
        public void StartShowsSavedDefaults()
        {
            Settings["Keystore"] = "saved-keystore.xml";
            Settings["Email"] = "saved@example.com";
            // Save writes the values out and Reload rereads them, so the new form starts from what
            // was stored rather than from values held in memory.
            Settings.Save();
            Settings.Reload();

            OnUiThread(() =>
            {
                Form form = OpenForm();
                Assert.Equal("saved-keystore.xml", Text(form, "txtKeystore").Text);
                Assert.Equal("saved@example.com", Text(form, "txtEmail").Text);
                form.Close();
            });
        }

        [Fact]
        public void SaveAsDefault()
        {
            OnUiThread(() =>
            {
                Form form = OpenForm();
                Fill(form, "lodgement-to-keep.xml");
                Control<Button>(form, "btnSaveAsDefault").PerformClick();
                form.Close();
            });
            // Reload on the test thread reads what the click stored. The password setting must not
            // hold the typed text, yet the next form must show that text again.
            Settings.Reload();
            Assert.NotEqual(TestKeyStores.PasswordText, Settings["Password"]);

            OnUiThread(() =>
            {
                Form form = OpenForm();
                Assert.Equal("lodgement-to-keep.xml", Text(form, "txtXMLFile").Text);
                Assert.Equal("sample1", Text(form, "txtABRP").Text);
                Assert.Equal(TestKeyStores.PasswordText, Text(form, "txtPassword").Text);
                form.Close();
            });
        }

        [Fact]
        public void BadFieldsAreMarkedAndNothingIsSubmitted()
        {
            OnUiThread(() =>
            {
                Form form = OpenForm();
                // Every listed field is emptied and the email gets a bad value. The combo box is
                // left as a new form sets it, and it must be marked too.
                foreach (string name in new[] { "txtKeystore", "txtXMLFile", "txtSignedFile", "txtABRP", "txtPassword" })
                {
                    Text(form, name).Text = "";
                }
                Text(form, "txtEmail").Text = "not an email";
                Control<Button>(form, "btnSubmit").PerformClick();
                Application.DoEvents();

                ErrorProvider errors = Control<ErrorProvider>(form, "errorProvider1");
                foreach (string name in new[] { "cmbEndpoint", "txtEmail", "txtKeystore", "txtXMLFile", "txtSignedFile", "txtABRP", "txtPassword" })
                {
                    Assert.NotEqual("", errors.GetError(Control<Control>(form, name)));
                }
                // A hidden loader and an empty output box show that no submission started.
                Assert.False(Control<PictureBox>(form, "picLoader").Visible);
                Assert.Equal("", Text(form, "txtOutput").Text);
                form.Close();
            });
        }

        [Fact]
        public void SubmitToEachEndpoint()
        {
            string[] paths = { "/GUI/ALFService", "/GUI/CALVETO", "/GUI/AntennaService", "/GUI/SiteReference", "/GUI/PTS900StationRegistration" };
            TextWriter console = Console.Out;
            StringWriter service = new StringWriter();
            // The in-process service logs each lodgement to Console.Out from its own threads,
            // hence the synchronized writer.
            Console.SetOut(TextWriter.Synchronized(service));
            try
            {
                OnUiThread(() =>
                {
                    Form form = OpenForm();
                    Fill(form, Path.Combine(Sample, "lodgement.xml"));
                    // Combo box index i must be the endpoint whose path is paths[i].
                    for (int i = 0; i < paths.Length; i++)
                    {
                        string output = Submit(form, i);
                        Assert.EndsWith(" successfully submitted.", output);
                        Assert.Contains("Lodgement at " + paths[i] + " from jane.citizen@example.com", service.ToString());
                        // The output text begins with the 36-character correlation id, which the
                        // service must have logged too.
                        Assert.Contains("correlation id " + output.Substring(0, 36), service.ToString());
                    }
                    form.Close();
                });
            }
            finally
            {
                // Console.Out is restored even when an assertion fails, since later tests share
                // it.
                Console.SetOut(console);
            }
        }

        [Fact]
        public void ClientMadeForAnEndpointSendsThere()
        {
            TextWriter console = Console.Out;
            StringWriter service = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(service));
            try
            {
                // This is one endpoint's client class with another endpoint's address. The service
                // log checked below must show that the request arrived at that address.
                using (var proxy = new TALLENIA.ALF.GUI.CALVETO.ALFServiceClient("ALFService1", "http://127.0.0.1:" + ConsoleProgram.ServicePort + "/GUI/SiteReference"))
                {
                    // An empty email makes the service refuse the lodgement.
                    var request = new TALLENIA.ALF.GUI.CALVETO.SubmitLodgementRequest { EmailAddress = "", Payload = File.ReadAllBytes(Path.Combine(Sample, "lodgement.xml")) };
                    // the stand-in answers a fault in the SiteReference namespace, which this client cannot read
                    Assert.ThrowsAny<Exception>(() => proxy.SubmitLodgement(request));
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Lodgement at /GUI/SiteReference refused: The email address is empty.", service.ToString());
        }

        [Fact]
        public void ErrorsShowTheirMessage()
        {
            string signedAlready = NewPath("signed-already.xml");
            // The input already carries an empty Signature element and is written to a fresh path.
            File.WriteAllText(signedAlready, "<Lodgement><Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\" /></Lodgement>");

            OnUiThread(() =>
            {
                Form form = OpenForm();
                Fill(form, Path.Combine(Sample, "lodgement.xml"));
                // Both failures use endpoint index 1. Fill runs again before the second, which
                // puts the right password back.
                Text(form, "txtPassword").Text = "Wrong1pass";
                Assert.Contains("An error occurred with the password used to get the AusKey from the certificate store.", Submit(form, 1));

                Fill(form, signedAlready);
                string fault = Submit(form, 1);
                Assert.Contains("An error occurred while trying to invoke the service.", fault);
                Assert.Contains("The payload must hold one XML signature.", fault);
                form.Close();
            });
        }
    }
}
