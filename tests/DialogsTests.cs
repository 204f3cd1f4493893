/*
 * Tests for the board specs dialog and the progress window, and for the HTTP request helper and
 * link opener run against WebServices on port 18090. DialogDriver drives a modal dialog from
 * WinForms timers on the test thread. One timer closes each message box and records its caption
 * and text. Another runs the test's steps once the form is visible, then closes the form so the
 * blocking Do call returns, and keeps any exception for Rethrow. DialogsWebTests restarts the
 * listener for each test and stops it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using CYREDEX;
using Newtonsoft.Json.Linq;
using Xunit;

// The dialogs run on the test's thread with their own message loop and the message boxes they
// show are answered by a timer: these tests run alone.
[CollectionDefinition("dialogs", DisableParallelization = true)]
public class DialogsCollection { }

/// <summary>
/// Every test in this collection shares the single static listener in WebServices on one fixed
/// port, so they must not overlap.
/// </summary>
[CollectionDefinition("web stand-in on 18090", DisableParallelization = true)]
public class WebStandIn18090 { }

/// <summary>Drives a modal dialog from a WinForms timer while its Do(...) runs; closes and records the message boxes it shows.</summary>
sealed class DialogDriver : IDisposable
{
    /// <summary>
    /// Each entry reads "caption: text", in the order the boxes were closed.
    /// </summary>
    public readonly List<string> Messages = new List<string>();
    /// <summary>
    /// A WinForms timer ticks through the message loop of the thread that created it, so it fires
    /// while the modal dialog's own loop runs inside Do.
    /// </summary>
    readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 100 };

    public DialogDriver()
    {
        watcher.Tick += (s, e) =>
        {
            // The open forms are copied first because closing a form changes
            // Application.OpenForms, and changing a collection while enumerating it throws.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (DialogPlayer.IsMessageBox(f) && f.Visible && !f.InvokeRequired)
                {
                    Messages.Add(f.Text + ": " + DialogPlayer.MessageText(f));
                    f.Close();
                }
        };
        watcher.Start();
    }

    /// <summary>What the steps threw; rethrown by Rethrow once the dialog has returned.</summary>
    Exception error;

    /// <summary>
    /// ExceptionDispatchInfo rethrows with the steps' original stack trace instead of one starting
    /// here.
    /// </summary>
    public void Rethrow()
    {
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>Runs steps once the form is shown.</summary>
    public void WhenShown(Form form, Action steps)
    {
        // This timer is separate from the watcher so the steps wait for this form while message
        // boxes are still handled.
        var timer = new System.Windows.Forms.Timer { Interval = 150 };
        timer.Tick += (s, e) =>
        {
            // Before the form is shown the tick returns and the timer keeps polling every 150 ms.
            if (!form.Visible) return;
            // Stopping before the steps keeps a nested loop, such as a message box the steps open,
            // from running them a second time.
            timer.Stop();
            // A caught failure is kept, and the finally block still closes the form, so a failing
            // step cannot leave Do blocked and the test hung.
            try { steps(); }
            catch (Exception x) { error = x; }
            finally { if (form.Visible) form.Close(); }
        };
        timer.Start();
    }

    /// <summary>The repository's root, from this source file's place.</summary>
    public static string Root([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

    /// <summary>
    /// Without this the watcher would keep closing message boxes during later tests.
    /// </summary>
    public void Dispose() => watcher.Dispose();
}

/// <summary>J20 new board specs dialog with the host's callback, J22 progress window.</summary>
[Collection("dialogs")]
public class DialogsTests
{
    /// <summary>
    /// The sample is two directories above this file, read once and given both to the dialog and to
    /// its host callback.
    /// </summary>
    static readonly string SampleJson = File.ReadAllText(Path.Combine(DialogDriver.Root(), "stubs", "Host", "samples", "board-specs.json"));

    /// <summary>
    /// The steps run inside the dialog. The host records what the dialog asked of it, and the
    /// messages are the boxes that were closed. The result is the JSON string Do writes back.
    /// </summary>
    static JObject RunBoardSpecs(Action<NewBoardSpecsDialog> steps, out BoardSpecsCallback host, out List<string> messages)
    {
        host = new BoardSpecsCallback(SampleJson);
        var dialog = new NewBoardSpecsDialog();
        string result = "";
        using (var driver = new DialogDriver())
        {
            driver.WhenShown(dialog, () => steps(dialog));
            // Do blocks until the form closes; host.Answer is the callback the dialog uses for
            // conversions and previews.
            dialog.Do(SampleJson, ref result, new IntPtr(1), host.Answer);
            messages = driver.Messages;
            // Rethrow comes before parsing, so a failed step is reported rather than a parse error
            // on an empty result.
            driver.Rethrow();
        }
        return JObject.Parse(result);
    }

    /// <summary>
    /// Items are matched by their displayed text. A name not in the list gives IndexOf −1, which
    /// clears the selection.
    /// </summary>
    static void Select(ComboBox combo, string name) =>
        combo.SelectedIndex = combo.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(name);

    [Fact]
    public void BoardSpecsReturnChosenSizesLayersColoursAndFinishInNativeUnits()
    {
        var result = RunBoardSpecs(d =>
        {
            DialogPlayer.Get<TextBox>(d, "BoardWidth").Text = "3";
            DialogPlayer.Get<TextBox>(d, "BoardHeight").Text = "2";
            Select(DialogPlayer.Get<ComboBox>(d, "NumberOfLayers"), "4");
            Assert.True(DialogPlayer.Get<Panel>(d, "panelFourLayer").Visible);
            DialogPlayer.Get<TextBox>(d, "FourLayerClearance").Text = "0.01";
            Select(DialogPlayer.Get<ComboBox>(d, "SolderMaskColor"), "Blue");
            Select(DialogPlayer.Get<ComboBox>(d, "SilkScreenColor"), "Black");
            Select(DialogPlayer.Get<ComboBox>(d, "FinishingCombo"), "ENIG (gold)");
            // Panel routing asks for the panel layout; an empty box reads "" behind its placeholder.
            Select(DialogPlayer.Get<ComboBox>(d, "Routing"), "Panel, V-scoring");
            var across = DialogPlayer.Get<TextBox>(d, "PanelHorizontally");
            Assert.True(across.Visible);
            Assert.Equal("", across.Text);
            // This click with an empty panel count is refused, giving the single message checked
            // below, and the dialog stays open.
            DialogPlayer.Get<Button>(d, "StartButton").PerformClick();
            across.Text = "2";
            DialogPlayer.Get<TextBox>(d, "PanelVertically").Text = "3";
            // Switching units converts the entered sizes through the host.
            DialogPlayer.Get<RadioButton>(d, "Unit_MM").Checked = true;
            // 3 entered before the switch becomes 3 × 25.4 = 76.2 mm, and 0.01 becomes 0.254.
            Assert.Equal("76.2", DialogPlayer.Get<TextBox>(d, "BoardWidth").Text);
            Assert.Equal("0.254", DialogPlayer.Get<TextBox>(d, "FourLayerClearance").Text);
            DialogPlayer.Get<Button>(d, "StartButton").PerformClick();
        }, out var host, out var messages);

        Assert.Equal(new[] { "Panel Layout - Horizontally: Please enter a correct number of boards in panel." }, messages);
        Assert.Equal(1, (int)result["Success"]);
        Assert.Equal(1, (int)result["Routing"]);
        Assert.Equal(2, (int)result["PanelHorizontally"]);
        Assert.Equal(3, (int)result["PanelVertically"]);
        // Native units are 100 per millimetre here: 76.2 mm gives 7620, 50.8 mm gives 5080 and
        // 0.254 mm gives 25.4.
        Assert.Equal(7620, (double)result["BoardWidth"], 6);
        Assert.Equal(5080, (double)result["BoardHeight"], 6);
        Assert.Equal(25.4, (double)result["InnerLayerClearance"], 6);
        Assert.Equal(4, (int)result["NumberOfLayers"]);
        Assert.Equal(1.6, (double)result["MaterialThickness"], 6);
        Assert.Equal(1, (int)result["SolderMaskColor"]);
        Assert.Equal(2, (int)result["SilkScreenColor"]);
        Assert.Equal(3, (int)result["SolderMask"]);
        Assert.Equal(2, (int)result["Finish"]);
        Assert.Equal("mm", (string)result["Unit"]);
        // The preview is asked again for each colour or finish change.
        Assert.True(host.Requests.Count(r => r == "image") >= 3);
    }

    [Fact]
    public void BoardSpecsRefuseIncompatibleChoicesAndBadValues()
    {
        var result = RunBoardSpecs(d =>
        {
            var finish = DialogPlayer.Get<ComboBox>(d, "FinishingCombo");
            // A flexible board takes no HASL and no green mask: the dialog picks compatible ones.
            Select(DialogPlayer.Get<ComboBox>(d, "MaterialType"), "Flexible (polyimide)");
            // Picking the flexible material replaces the finish, mask colour and thickness with
            // ones it allows.
            Assert.Equal("ENIG (gold)", finish.Text);
            Assert.Equal("Yellow", DialogPlayer.Get<ComboBox>(d, "SolderMaskColor").Text);
            Assert.Equal("0.11 mm", DialogPlayer.Get<ComboBox>(d, "MaterialThickness").Text);
            // Choosing HASL again is undone at once.
            Select(finish, "HASL");
            Assert.Equal("ENIG (gold)", finish.Text);

            var ok = DialogPlayer.Get<Button>(d, "StartButton");
            var width = DialogPlayer.Get<TextBox>(d, "BoardWidth");
            // These three values give the first three messages in order: not a number, too high,
            // too low.
            width.Text = "abc";
            ok.PerformClick();
            width.Text = "30";
            ok.PerformClick();
            width.Text = "0.1";
            ok.PerformClick();
            width.Text = "3";
            // With a valid width, a design count of 0 is refused and gives the fourth message.
            DialogPlayer.Get<TextBox>(d, "textboxDifferentDesigns").Text = "0";
            ok.PerformClick();
            // The dialog still being visible shows the refused click did not close it.
            Assert.True(d.Visible);
            DialogPlayer.Get<TextBox>(d, "textboxDifferentDesigns").Text = "2";
            ok.PerformClick();
        }, out var host, out var messages);

        Assert.Equal(new[]
        {
            "Board Width: Please enter a correct number",
            "Board Width: Value is too high",
            "Board Width: Value is too low",
            "Board Height: Different Design must be a number between 1 and 50.",
        }, messages);
        Assert.Equal(1, (int)result["Success"]);
        Assert.Equal(8, (int)result["MaterialType"]);
        Assert.Equal(2, (int)result["Finish"]);
        Assert.Equal(4, (int)result["SolderMaskColor"]);
        Assert.Equal(0.11, (double)result["MaterialThickness"], 6);
        Assert.Equal(2, (int)result["DifferentDesign"]);

        // The thickness set is the first tag's own name, whatever tags follow it.
        using (var dialog = new NewBoardSpecsDialog())
            Assert.Equal("alu", dialog.GetMaterialThicknessSetName(new DlgUtils.ComboBoxItem<uint>("Aluminum base", 2, 22, "#alu #thickset(alu) #layers(1 2)")));
    }

    [Fact]
    public void ProgressWindowShowsAddedLinesAndClosesOnlyByItsButton()
    {
        // The window is shown non-modally, so these calls take effect directly on the test thread.
        using (var w = new WaitWindow())
        {
            w.Show();
            w.SetTitle("Order");
            w.SetText("Uploading");
            w.Add("Waiting for the fab");
            w.Add("Done 50%");
            // SetLastLine replaces the last added line, so "Done 50%" is gone from the memo.
            w.SetLastLine("Done 100%");
            var memo = DialogPlayer.Get<TextBox>(w, "textboxMemo");
            Assert.Equal(new[] { "Uploading", "Waiting for the fab", "Done 100%" }, memo.Lines);
            Assert.Equal("Order", w.Text);

            // Closing by code is ignored: the window stays visible.
            w.Close();
            Assert.True(w.Visible);
            var cts = new CancellationTokenSource();
            w.SetCancelToken(cts);
            var button = DialogPlayer.Get<Button>(w, "buttonClose");
            // With a token set, the button only requests cancellation and leaves the window open.
            button.PerformClick();
            Assert.True(cts.IsCancellationRequested);
            Assert.True(w.Visible);
            // Once the token is cleared and the button enabled again, a click closes the window.
            w.SetCancelToken(null);
            button.Enabled = true;
            button.PerformClick();
            Assert.False(w.Visible);
        }
    }
}

/// <summary>J5 web utilities against the IP-information stand-in, and the link opener.</summary>
[Collection("web stand-in on 18090")]
public unsafe class DialogsWebTests : IDisposable
{
    /// <summary>
    /// post carries the body or form entries and json carries the request options. The native
    /// result is converted back to a string.
    /// </summary>
    static string Http(string url, string post = "", string json = "") =>
        Native.Take(Module1.MhttpRequest(Native.Ansi(url), Native.Ansi(post), Native.Ansi(json)));

    const string Base = "http://127.0.0.1:18090/ipinfo/";

    /// <summary>
    /// xUnit builds a new instance for each test, so each test stops any listener left running and
    /// starts a fresh one, since Start does nothing while one is serving.
    /// </summary>
    public DialogsWebTests()
    {
        WebServices.Stop();
        WebServices.Start(18090);
    }

    public void Dispose() => WebServices.Stop();

    [Fact]
    public void HttpRequestGetsAndPostsAndReportsErrors()
    {
        // GetUserInfoFromIP asks the service (IpInfoUrl) about the caller itself.
        var me = JObject.Parse(Native.Take(Module1.MGetUserInfoFromIP()));
        Assert.Equal("success", (string)me["status"]);
        Assert.Equal("127.0.0.1", (string)me["query"]);

        Assert.Equal("Canada", (string)JObject.Parse(Http(Base + "json/192.0.2.7"))["country"]);

        // PostRawData sends the array itself as the JSON body. The route reads a plain string or
        // an object's "query".
        var batch = JArray.Parse(Http(Base + "batch", "[\"198.51.100.1\", {\"query\": \"10.1.2.3\"}]",
            "{\"PostRawData\": 1, \"RawDataContentType\": \"application/json\", \"Headers\": [{\"Name\": \"X-Test\", \"Value\": \"1\"}]}"));
        Assert.Equal("Germany", (string)batch[0]["country"]);
        Assert.Equal("private range", (string)batch[1]["message"]);

        // Without PostRawData the entries go as a multipart form, which the batch route refuses.
        Assert.StartsWith("***ERROR: 400 BadRequest", Http(Base + "batch", "[{\"Name\": \"q\", \"Value\": \"1.2.3.4\"}]"));
        // The json route answers only GET, so a POST to it falls through to 404.
        Assert.StartsWith("***ERROR: 404 NotFound", Http(Base + "json/", "x", "{\"PostRawData\": 1}"));

        // The host calls from its window thread: a post with headers must not wait for that thread.
        string fromWindow = null;
        // The STA thread has a window synchronization context but pumps no messages, so anything
        // posted back to it would never run. The 20-second Join catches that.
        var ui = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            fromWindow = Http(Base + "batch", "[\"203.0.113.9\"]", "{\"PostRawData\": 1, \"Headers\": [{\"Name\": \"X-Test\", \"Value\": \"1\"}]}");
        }) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Assert.True(ui.Join(20000), "httpRequest deadlocked on the window thread");
        Assert.Equal("Japan", (string)JArray.Parse(fromWindow)[0]["country"]);

        // A file sent in a multipart form is closed once it is sent, so it can be changed again.
        string file = Path.Combine(Path.GetTempPath(), "w4-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, "board");
        // The batch route cannot parse a multipart body as a JSON array, so it answers 400.
        Assert.StartsWith("***ERROR: 400 BadRequest", Http(Base + "batch", "[{\"Name\": \"f\", \"File\": \"" + file + "\"}]"));
        // Writing and deleting the file only succeed once the request has let go of it.
        File.WriteAllText(file, "changed");
        File.Delete(file);
    }

    [Fact]
    public void LinksOpenInTheDefaultBrowser()
    {
        // The stand-in browser is registered as the default one, in a registry of this test's own
        // (HKCR in MONO_REGISTRY_PATH; the user's UserChoice values are put back afterwards).
        string log = Path.Combine(Path.GetTempPath(), "opened-" + Guid.NewGuid().ToString("N") + ".txt");
        // An existing registry path is kept. Otherwise a new empty one under the temp directory is
        // used.
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "d1-registry-" + Guid.NewGuid().ToString("N")));
        const string choice = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        // The current http ProgID is saved so it can be put back in the finally block.
        object before = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(choice)?.GetValue("ProgID");
        Environment.SetEnvironmentVariable("URL_OPENER_LOG", log);
        try
        {
            DefaultBrowser.Register(Path.Combine(DialogDriver.Root(), "stubs", "opener", "browser.exe"));
            Module1.MOpenLink(Native.Ansi("https://www.example.com/help?a=1&b=2"));
            // Polls up to 50 × 100 ms = 5 s for the first link to reach the log.
            for (int i = 0; i < 50 && !File.Exists(log); i++) Thread.Sleep(100);
            // J17's certificate mode opens its page the same way, without the dialog.
            Module1.MConfirmTaxExempt(true);
            // Waits the same way until the second line appears.
            for (int i = 0; i < 50 && File.ReadAllLines(log).Length < 2; i++) Thread.Sleep(100);
            Assert.Equal(new[] { "https://www.example.com/help?a=1&b=2", "https://www.boardhelp.example/tax-exempt-certificate" }, File.ReadAllLines(log));
        }
        finally
        {
            // The saved http value is written back for both protocols. With no saved value the
            // ProgID is removed, and a missing value causes no error.
            foreach (string protocol in new[] { "http", "https" })
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(choice.Replace(@"\http\", @"\" + protocol + @"\")))
                    if (before == null) key.DeleteValue("ProgID", false); else key.SetValue("ProgID", before);
            Environment.SetEnvironmentVariable("URL_OPENER_LOG", null);
            File.Delete(log);
        }
    }
}
