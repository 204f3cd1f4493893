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
        int next = 0;
        Exception failure = null;
        DateTime deadline = DateTime.Now.AddSeconds(30);
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            if (next >= steps.Length) return;
            try
            {
                if (DateTime.Now > deadline) throw new TimeoutException("step " + next + " did not come about");
                if (steps[next]()) next++;
            }
            catch (Exception ex)
            {
                failure = ex;
                next = steps.Length + 1;
                foreach (Form f in Open()) f.BeginInvoke((Action)f.Close);
            }
        };
        timer.Start();
        T result;
        try { result = show(); }
        finally { timer.Stop(); timer.Dispose(); }
        if (failure != null) throw new Exception("dialog step failed: " + failure.Message, failure);
        Assert.Equal(steps.Length, next);
        return result;
    }

    static Form[] Open() => Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();

    static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

    /// <summary>The open dialog of type F (null while none is shown).</summary>
    public static F Shown<F>() where F : Form => Open().OfType<F>().FirstOrDefault(f => f.IsHandleCreated);

    public static C Get<C>(Form f, string name) where C : Control => (C)f.Controls.Find(name, true).Single();

    public static bool Click(Form f, string button)
    {
        Button b = Get<Button>(f, button);
        f.BeginInvoke((Action)b.PerformClick);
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
        if (box == null) return false;
        seen.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
        box.BeginInvoke((Action)box.Close);
        return true;
    }

    /// <summary>True once no message box is open and the dialog is back, still open.</summary>
    public static bool StillOpen(Form f) => !Open().Any(IsMessageBox) && f.DialogResult == DialogResult.None && f.Visible;
}

[Collection("dialogs")]
public class SmallDialogsTests
{
    static int PasteMode(Func<Form, bool> choose)
    {
        return DialogPlayer.Run(() => new dialogPasteWithNets().Do(),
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
        int ok = DialogPlayer.Run(() => new OrderPlacedPopup().Do("Thank you!", "Order 1234 is placed."),
            () => DialogPlayer.Shown<OrderPlacedPopup>() is Form f && (shown = DialogPlayer.Get<Label>(f, "labelThank").Text + "|" + DialogPlayer.Get<TextBox>(f, "textMessage").Text) != null && DialogPlayer.Click(f, "buttonOK"));
        Assert.Equal(1, ok);
        Assert.Equal("Thank you!|Order 1234 is placed.", shown);
        Assert.Equal(0, DialogPlayer.Run(() => new OrderPlacedPopup().Do("Thanks", "text"),
            () => DialogPlayer.Shown<OrderPlacedPopup>() is Form f && DialogPlayer.Close(f)));
    }

    [Fact]
    public void TaxExemptAndPromptFormReturnTheChoice()
    {
        Assert.Equal(1, DialogPlayer.Run(() => new ConfirmTaxExempt().Do(),
            () => DialogPlayer.Shown<ConfirmTaxExempt>() is Form f && DialogPlayer.Click(f, "buttonOK")));
        Assert.Equal(0, DialogPlayer.Run(() => new ConfirmTaxExempt().Do(),
            () => DialogPlayer.Shown<ConfirmTaxExempt>() is Form f && DialogPlayer.Click(f, "buttonCancel")));

        string caption = null;
        Assert.Equal(1, DialogPlayer.Run(() => new TestForm().Do("Question", "Go on?"),
            () => DialogPlayer.Shown<TestForm>() is Form f && (caption = f.Text + "|" + DialogPlayer.Get<Label>(f, "labelPrompt").Text) != null && DialogPlayer.Click(f, "buttonOK")));
        Assert.Equal("Question|Go on?", caption);
        Assert.Equal(0, DialogPlayer.Run(() => new TestForm().Do("Question", "Go on?"),
            () => DialogPlayer.Shown<TestForm>() is Form f && DialogPlayer.Click(f, "buttonCancel")));
    }

    [Fact]
    public void RouterPassesRefusesANonNumberAndReturnsTheCount()
    {
        RouterExtraPasses dlg = null;
        var seen = new List<string>();
        string shownDefault = null;
        int passes = DialogPlayer.Run(() => new RouterExtraPasses().Do(3),
            () => (dlg = DialogPlayer.Shown<RouterExtraPasses>()) != null && (shownDefault = DialogPlayer.Get<TextBox>(dlg, "Passes").Text) != null,
            () => { DialogPlayer.Get<TextBox>(dlg, "Passes").Text = "two"; return DialogPlayer.Click(dlg, "buttonOK"); },
            () => DialogPlayer.CloseMessage(seen),
            () => DialogPlayer.StillOpen(dlg),
            () => { DialogPlayer.Get<TextBox>(dlg, "Passes").Text = "5"; return DialogPlayer.Click(dlg, "buttonOK"); });
        Assert.Equal("3", shownDefault);
        Assert.Equal(new[] { "Please enter a whole number of passes from 0 to 99" }, seen);
        Assert.Equal(5, passes);

        Assert.Equal(0, DialogPlayer.Run(() => new RouterExtraPasses().Do(3),
            () => DialogPlayer.Shown<RouterExtraPasses>() is Form f && DialogPlayer.Click(f, "buttonCancel")));
    }

    [Fact]
    public void DormeNexOrderWritesBackTheNotesOnlyWhenAccepted()
    {
        var order = new Dictionary<string, object> { ["ponumber"] = "PO-7", ["price"] = 12.5, ["comments"] = "c", ["panelnotes"] = "p" };
        string comments = "c", panelnotes = "p", price = null;
        bool placed = DialogPlayer.Run(() => DormeNexOrder.Go(order, ref comments, ref panelnotes),
            () => DialogPlayer.Shown<DormeNexOrder>() is Form f && (price = DialogPlayer.Get<Label>(f, "labelPrice").Text) != null,
            () =>
            {
                Form f = DialogPlayer.Shown<DormeNexOrder>();
                DialogPlayer.Get<TextBox>(f, "Comments").Text = "rush please";
                DialogPlayer.Get<TextBox>(f, "PanelNotes").Text = "2x3 panel";
                return DialogPlayer.Click(f, "buttonOK");
            });
        Assert.True(placed);
        Assert.Equal("Price: $12.50", price);
        Assert.Equal(("rush please", "2x3 panel"), (comments, panelnotes));

        bool again = DialogPlayer.Run(() => DormeNexOrder.Go(order, ref comments, ref panelnotes),
            () =>
            {
                if (!(DialogPlayer.Shown<DormeNexOrder>() is Form f)) return false;
                DialogPlayer.Get<TextBox>(f, "Comments").Text = "changed";
                return DialogPlayer.Click(f, "buttonCancel");
            });
        Assert.False(again);
        Assert.Equal("rush please", comments);
    }
}
