/*
 * Plays a user on the modal WinForms dialogs that Module1 calls open on the test thread.
 * DialogPlayer.Run starts a WinForms timer and then calls show. The dialog's modal loop pumps the
 * timer, whose ticks run the scripted steps in order. Steps find the dialog by type, reach
 * controls by name and act through posted clicks and closes. Run rethrows any step failure and
 * asserts that every step ran, and the tests then check what the Module1 call returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CYREDEX;
using Xunit;

/// <summary>
/// Plays a user on a modal dialog: a timer on the dialog's thread runs the steps in order, each
/// retried on every tick until it returns true. Clicks are posted so a message box they open
/// runs its own loop outside the tick.
/// </summary>
internal static class DialogPlayer
{
    public static T Run<T>(Func<T> show, params Func<bool>[] steps)
    {
        // next and failure are shared by the tick handler and Run. Both run on this thread, so no
        // locking is needed.
        int next = 0;
        Exception failure = null;
        // A single 30-second deadline covers the whole script, not each step.
        DateTime deadline = DateTime.Now.AddSeconds(30);
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Once every step has run, or a failure has pushed next past the end, ticks do nothing
            // until show returns.
            if (next >= steps.Length) return;
            try
            {
                if (DateTime.Now > deadline) throw new TimeoutException("step " + next + " did not come about");
                if (steps[next]()) next++;
            }
            catch (Exception ex)
            {
                failure = ex;
                // Pushing next past the end stops all later steps. Closing every visible form then
                // ends the modal loop, so show returns and the failure can be rethrown instead of
                // the test hanging.
                next = steps.Length + 1;
                foreach (Form f in Open()) f.BeginInvoke((Action)f.Close);
            }
        };
        timer.Start();
        T result;
        // show blocks inside the dialog's modal loop, which is what lets the timer tick. The timer
        // is stopped and disposed even if show throws.
        try { result = show(); }
        finally { timer.Stop(); timer.Dispose(); }
        if (failure != null) throw new Exception("dialog step failed: " + failure.Message, failure);
        // Fails when the dialog closed before the script finished.
        Assert.Equal(steps.Length, next);
        return result;
    }

    /// <summary>
    /// Hidden forms are left out, so a dialog that has been closed but not yet collected is not
    /// found again.
    /// </summary>
    static Form[] Open() => Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();

    /// <summary>
    /// Message boxes are recognised by their runtime type name.
    /// </summary>
    public static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

    /// <summary>The text a message box shows.</summary>
    public static string MessageText(Form box) => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);

    /// <summary>The open dialog of type F (null while none is shown).</summary>
    public static F Shown<F>() where F : Form => Open().OfType<F>().FirstOrDefault(f => f.IsHandleCreated);

    /// <summary>
    /// Find also searches nested containers. Single throws if the name is missing or repeated, and
    /// inside a step that throw becomes the recorded failure.
    /// </summary>
    public static C Get<C>(Form f, string name) where C : Control => (C)f.Controls.Find(name, true).Single();

    public static bool Click(Form f, string button)
    {
        Button b = Get<Button>(f, button);
        // The click is posted rather than made directly, so PerformClick runs after the tick
        // returns. A message box it opens then runs its own loop while the timer keeps ticking.
        f.BeginInvoke((Action)b.PerformClick);
        // Always true, so a click step is done on its first tick.
        return true;
    }

    public static bool Close(Form f)
    {
        f.BeginInvoke((Action)f.Close);
        return true;
    }

    /// <summary>Closes the open message box and adds its text to seen; false while none is open.</summary>
    public static bool CloseMessage(List<string> seen)
    {
        Form box = Open().FirstOrDefault(IsMessageBox);
        // Returning false makes the step retry on later ticks until a message box appears.
        if (box == null) return false;
        seen.Add(MessageText(box));
        box.BeginInvoke((Action)box.Close);
        return true;
    }

    /// <summary>True once no message box is open and the dialog is back, still open.</summary>
    public static bool StillOpen(Form f) => !Open().Any(IsMessageBox) && f.DialogResult == DialogResult.None && f.Visible;
}

/// <summary>
/// Tests in the same xUnit collection run one after another.
/// </summary>
[Collection("dialogs")]
public unsafe class SmallDialogsTests
{
    static int PasteMode(Func<Form, bool> choose)
    {
        // The call returns 1 after OK with the default choice, 2 after OK with radioWithoutNets
        // checked, and 0 after Cancel.
        return DialogPlayer.Run(() => Module1.MGetPasteWithNetsMode(),
            () => DialogPlayer.Shown<dialogPasteWithNets>() is Form f && choose(f));
    }

    [Fact]
    public void PasteWithNetsReturnsTheChosenMode()
    {
        Assert.Equal(1, PasteMode(f => DialogPlayer.Click(f, "buttonOK")));
        Assert.Equal(2, PasteMode(f => { DialogPlayer.Get<RadioButton>(f, "radioWithoutNets").Checked = true; return DialogPlayer.Click(f, "buttonOK"); }));
        Assert.Equal(0, PasteMode(f => DialogPlayer.Click(f, "buttonCancel")));
    }

    [Fact]
    public void OrderPlacedPopupShowsItsTextAndReturnsTheChoice()
    {
        string shown = null;
        // The assignment inside the condition records the label and text box before the click.
        // Comparing a concatenated string with null is always true, so it only orders the steps.
        int ok = DialogPlayer.Run(() => Module1.MOrderPlacedPopup(Native.Ansi("Thank you!"), Native.Ansi("Order 1234 is placed.")),
            () => DialogPlayer.Shown<OrderPlacedPopup>() is Form f && (shown = DialogPlayer.Get<Label>(f, "labelThank").Text + "|" + DialogPlayer.Get<TextBox>(f, "textMessage").Text) != null && DialogPlayer.Click(f, "buttonOK"));
        Assert.Equal(1, ok);
        Assert.Equal("Thank you!|Order 1234 is placed.", shown);
        // Closing the window instead of pressing a button gives 0.
        Assert.Equal(0, DialogPlayer.Run(() => Module1.MOrderPlacedPopup(Native.Ansi("Thanks"), Native.Ansi("text")),
            () => DialogPlayer.Shown<OrderPlacedPopup>() is Form f && DialogPlayer.Close(f)));
    }

    /// <summary>
    /// MConfirmTaxExempt returns nothing, so it is wrapped to give Run a value.
    /// </summary>
    [Fact]
    public void TaxExemptAndPromptFormReturnTheChoice()
    {
        // The bridge shows the confirmation and returns once it is answered.
        DialogPlayer.Run(() => { Module1.MConfirmTaxExempt(false); return 0; },
            () => DialogPlayer.Shown<ConfirmTaxExempt>() is Form f && DialogPlayer.Click(f, "buttonOK"));

        string caption = null;
        Assert.Equal(1, DialogPlayer.Run(() => Module1.MTestForm(Native.Ansi("Question"), Native.Ansi("Go on?")),
            () => DialogPlayer.Shown<TestForm>() is Form f && (caption = f.Text + "|" + DialogPlayer.Get<Label>(f, "labelPrompt").Text) != null && DialogPlayer.Click(f, "buttonOK")));
        Assert.Equal("Question|Go on?", caption);
        Assert.Equal(0, DialogPlayer.Run(() => Module1.MTestForm(Native.Ansi("Question"), Native.Ansi("Go on?")),
            () => DialogPlayer.Shown<TestForm>() is Form f && DialogPlayer.Click(f, "buttonCancel")));
    }

    [Fact]
    public void RouterPassesRefusesANonNumberAndReturnsTheCount()
    {
        RouterExtraPasses dlg = null;
        var seen = new List<string>();
        string shownDefault = null;
        // Steps in order: read the default text, enter a non-number and press OK, close the
        // message box and record its text, wait until the dialog is back and still open, then
        // enter 5 and press OK.
        int passes = DialogPlayer.Run(() => Module1.MGetNumOfExtraPassesForRouterDialog(3),
            () => (dlg = DialogPlayer.Shown<RouterExtraPasses>()) != null && (shownDefault = DialogPlayer.Get<TextBox>(dlg, "Passes").Text) != null,
            () => { DialogPlayer.Get<TextBox>(dlg, "Passes").Text = "two"; return DialogPlayer.Click(dlg, "buttonOK"); },
            () => DialogPlayer.CloseMessage(seen),
            () => DialogPlayer.StillOpen(dlg),
            () => { DialogPlayer.Get<TextBox>(dlg, "Passes").Text = "5"; return DialogPlayer.Click(dlg, "buttonOK"); });
        Assert.Equal("3", shownDefault);
        Assert.Equal(new[] { "Please enter a whole number of passes from 0 to 99" }, seen);
        Assert.Equal(5, passes);

        // Cancel gives 0 whatever the default was.
        Assert.Equal(0, DialogPlayer.Run(() => Module1.MGetNumOfExtraPassesForRouterDialog(3),
            () => DialogPlayer.Shown<RouterExtraPasses>() is Form f && DialogPlayer.Click(f, "buttonCancel")));
    }
}
