/*
 * Drives the OrderBillingInfo dialog through DialogPlayer as a user would. Each test hands Billing
 * a chain of steps, each taking the shown dialog. DialogPlayer.Run opens the dialog on the sample
 * order, and the JSON that Do writes back through its ref argument is parsed for the asserts.
 * Steps join their actions with &&, so every helper and assignment inside them yields true; Type
 * returns false when its work is not yet done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CYREDEX;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>J21: the order billing dialog, driven as a user would, on the host's sample order.</summary>
[Collection("dialogs")]
public class BillingTests
{
    static readonly string Sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "billing", "billing.json"));

    static JObject Billing(params Func<OrderBillingInfo, bool>[] steps)
    {
        string json = "";
        OrderBillingInfo dlg = null;
        // The first step stores the shown dialog in dlg, which the later lambdas capture, so every
        // later step works on the same form; this step is true only once DialogPlayer.Shown finds
        // the dialog.
        var play = new List<Func<bool>> { () => (dlg = DialogPlayer.Shown<OrderBillingInfo>()) != null };
        // foreach gives each lambda its own copy of step, so the chain runs the given steps in
        // order rather than the last one repeatedly.
        foreach (var step in steps) play.Add(() => step(dlg));
        DialogPlayer.Run(() => new OrderBillingInfo().Do(Sample, ref json), play.ToArray());
        return JObject.Parse(json);
    }

    static bool Set(Form f, string box, string text)
    {
        DialogPlayer.Get<Control>(f, box).Text = text;
        return true;
    }

    [Fact]
    public void SubmitReturnsTheEnteredOrder()
    {
        // The assignment to Checked evaluates to true, which lets it stand in the chain between
        // the box edits and the click.
        JObject r = Billing(f =>
            Set(f, "Year", "31") && Set(f, "City", "Newark")
            && (DialogPlayer.Get<CheckBox>(f, "AgreeToTermsOfUse").Checked = true)
            && DialogPlayer.Click(f, "buttonSubmit"));

        // Card number and state are never typed: they come from the sample order. The year typed
        // as 31 comes back as 2031, and editing City marks the address as changed.
        Assert.Equal(1, (int)r["Success"]);
        Assert.Equal(1, (int)r["PaymentByCC"]);
        Assert.Equal("4111 1111 1111 1111", (string)r["CardNumber"]);
        Assert.Equal("2031", (string)r["Year"]);
        Assert.Equal("Newark", (string)r["City"]);
        Assert.Equal("NJ", (string)r["State"]);
        Assert.Equal(1, (int)r["AgreeToTerms"]);
        Assert.True((bool)r["AddressChanged"]);
    }

    /// <summary>Types text at the caret of the named box once it has the focus, as a user's keys do.</summary>
    static bool Type(Form f, string box, string text)
    {
        TextBox b = DialogPlayer.Get<TextBox>(f, box);
        // This call only moves the focus and reports false, so the typing waits for a later call,
        // once the box reports the focus.
        if (!b.Focused) { b.Focus(); return false; }
        // With the caret at the end and nothing selected, SelectedText appends, so any existing
        // text stays and is extended.
        b.Select(b.TextLength, 0);
        b.SelectedText = text;
        return true;
    }

    [Fact]
    public void TypingIntoAnEmptyBoxReplacesItsPlaceholder()
    {
        // Email is focused by Submit's message, the others as a click would; Comments is left once empty.
        var seen = new List<string>();
        Color commentsLeftEmpty = Color.Empty;
        JObject r = Billing(
            f => Set(f, "Email", "") && (DialogPlayer.Get<CheckBox>(f, "AgreeToTermsOfUse").Checked = true) && DialogPlayer.Click(f, "buttonSubmit"),
            f => DialogPlayer.CloseMessage(seen),
            f => DialogPlayer.StillOpen(f) && Type(f, "Email", "ada@example.org"),
            f => Type(f, "Comments", ""),
            f => Type(f, "PurchaseOrderNumber", "PO-555") && (commentsLeftEmpty = DialogPlayer.Get<TextBox>(f, "Comments").ForeColor) != Color.Empty,
            f => Type(f, "Comments", "Blue please") && DialogPlayer.Click(f, "buttonSubmit"));

        Assert.Equal(new[] { "Plase enter your email address" }, seen);
        Assert.Equal(Color.Gray, commentsLeftEmpty);
        Assert.Equal("ada@example.org", (string)r["Email"]);
        Assert.Equal("PO-555", (string)r["PurchaseOrderNumber"]);
        Assert.Equal("Blue please", (string)r["Comments"]);
    }

    [Fact]
    public void BadEntriesKeepItOpen()
    {
        var seen = new List<string>();
        JObject r = Billing(
            f => (DialogPlayer.Get<CheckBox>(f, "AgreeToTermsOfUse").Checked = true) && Set(f, "City", "") && DialogPlayer.Click(f, "buttonSubmit"),
            f => DialogPlayer.CloseMessage(seen),
            f => DialogPlayer.StillOpen(f),
            f => Set(f, "City", "Trenton") && Set(f, "CardNumber", "4111 1111 1111 1112") && DialogPlayer.Click(f, "buttonSubmit"),
            f => DialogPlayer.CloseMessage(seen),
            f => DialogPlayer.StillOpen(f),
            f => Set(f, "CardNumber", "4111 1111 1111 1111") && Set(f, "Month", "1") && Set(f, "Year", "2020") && DialogPlayer.Click(f, "buttonSubmit"),
            f => DialogPlayer.CloseMessage(seen),
            f => DialogPlayer.StillOpen(f),
            f => DialogPlayer.Close(f));

        // Each refused Submit shows one message and keeps the form open. The second card number
        // differs from the accepted one only in its last digit, and month 1 of 2020 counts as
        // expired.
        Assert.Equal(new[] { "Plase enter your city", "Plase enter a correct credit card number", "Your credit card has expired" }, seen);
        Assert.Equal(0, (int)r["Success"]);
    }
}
