namespace LanroTra.Tests;

using AmiServer;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using MercatorUi;
using MercatorUi.MovableControls;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The settings load once per process, so every test shares these workstation parameters and the one AMI server,
/// and puts back what it changes.
/// </summary>
public class DialerTests
{
    private static readonly StringWriter ServerLog = new StringWriter();
    /// <summary>
    /// Port 0 makes the server take a free port, which the static constructor copies into the
    /// workstation parameters.
    /// </summary>
    private static readonly ManagerServer Server = new ManagerServer(0, "admin", "secret", ServerLog);

    static DialerTests()
    {
        // Run accepts connections for ever, so it gets a pool thread of its own and is never
        // awaited.
        Task.Run(Server.Run);
        Globals.IsMajuro = true;
        Globals.ParamPos["addresseIp"] = "127.0.0.1";
        Globals.ParamPos["port"] = Server.Port.ToString();
        Globals.ParamPos["login"] = "admin";
        Globals.ParamPos["password"] = "secret";
        Globals.ParamPos["channelRepInterne"] = "SIP/201";
        Globals.ParamPos["callerId"] = "Office";
        Globals.ParamPos["context"] = "internal";
        // Given in seconds: the dial test expects it sent as Timeout=5000.
        Globals.ParamPos["timeout"] = "5";
    }

    [Fact]
    public void DialButtonOriginatesTheDigitsThroughTheServer()
    {
        using var form = PhoneForm(out var textBoxTel);
        // The menu texts are in English because Globals.Langue is left at 0.
        Assert.Equal(new[] { "-", "Telephonic number dialing" }, textBoxTel.ContextMenu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
        Assert.NotNull(DialButton(textBoxTel).Image);
        // Taken before the click, so packets from earlier tests are not counted.
        var from = ServerLogLength();
        textBoxTel.Text = "+32 (0)2 123 45 67";
        DialButton(textBoxTel).PerformClick();
        var lines = WaitForLogoff(from).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "Login", "Originate", "Logoff" }, lines.Select(line => line.Split(':')[0]));
        // The bracketed 0 is dropped and every other digit is kept: "+32 (0)2 123 45 67" becomes
        // 3221234567. ActionID 2 holds only if the dial logs in on a new connection, whose counter
        // gives Login 1 and Originate 2.
        Assert.Equal("Originate: Channel=SIP/201, CallerID=Office, Context=internal, Exten=3221234567, Priority=1, Timeout=5000, ActionID=2", lines[1]);
    }

    [Fact]
    public void TextWithoutDigitsDialsNothing()
    {
        using var form = PhoneForm(out var textBoxTel);
        var from = ServerLogLength();
        textBoxTel.Text = "(0) - -";
        DialButton(textBoxTel).PerformClick();
        textBoxTel.Text = "201";
        DialButton(textBoxTel).PerformClick();
        // Only the dial of "201" may show an Exten, so the digitless text produced no Originate.
        var originates = Regex.Matches(WaitForLogoff(from), "^Originate.*Exten=([^,]*)", RegexOptions.Multiline);
        Assert.Equal(new[] { "201" }, originates.Cast<Match>().Select(match => match.Groups[1].Value));
    }

    [Fact]
    public void RefusedLoginShowsTheStopMessageAndSendsNoOriginate()
    {
        using var form = PhoneForm(out var textBoxTel);
        var standardError = Console.Error;
        var stop = new StringWriter();
        Console.SetError(stop);
        ClassAsteriskDialer.Password = "wrong";
        var from = ServerLogLength();
        textBoxTel.Text = "201";
        DialButton(textBoxTel).PerformClick();
        // No pumping here, so the worker's completion is still queued and the stop message cannot
        // have been written yet.
        var log = WaitForLogoff(from, pump: false);
        // The stop dialog belongs to the UI thread: it shows only once this thread pumps the worker's completion.
        var beforePump = stop.ToString();
        for (var deadline = DateTime.Now.AddSeconds(10); stop.ToString() == "" && DateTime.Now < deadline; Thread.Sleep(20)) Application.DoEvents();
        // Shared settings are put back before asserting, so a failed assertion cannot leave a
        // wrong password for the other tests.
        ClassAsteriskDialer.Password = "secret";
        Console.SetError(standardError);
        Assert.Equal("", beforePump);
        Assert.Equal("Authentication failed", stop.ToString().Trim());
        Assert.DoesNotContain("Originate", log);
    }

    [Fact]
    public void MenuEntryOpensTheSettingsThatOkStoresAndCancelLeaves()
    {
        using var form = PhoneForm(out var textBoxTel);
        string shownHost = null;
        WhenDialogOpens(dialog =>
        {
            shownHost = Field<IpAddressInput>(dialog, "ipAddressInputHost").Value;
            // The surrounding spaces must be trimmed on OK, as the next assertion checks.
            Field<TextBoxX>(dialog, "textBoxChannel").Text = "  SIP/305 ";
            Field<ButtonX>(dialog, "buttonOk").PerformClick();
        });
        textBoxTel.ContextMenu.MenuItems[1].PerformClick();
        Assert.Equal("127.0.0.1", shownHost);
        Assert.Equal("SIP/305", ClassAsteriskDialer.Channel);
        WhenDialogOpens(dialog =>
        {
            Field<TextBoxX>(dialog, "textBoxChannel").Text = "SIP/999";
            dialog.CancelButton.PerformClick();
        });
        textBoxTel.ContextMenu.MenuItems[1].PerformClick();
        Assert.Equal("SIP/305", ClassAsteriskDialer.Channel);
        ClassAsteriskDialer.Channel = "SIP/201";
    }

    [Fact]
    public void PortZeroAsksForTheSettingsAndDialsOnlyAfterOk()
    {
        using var form = PhoneForm(out var textBoxTel);
        var standardError = Console.Error;
        var stop = new StringWriter();
        Console.SetError(stop);
        // With port 0 the dial opens the settings first: Cancel dials nothing, and OK with the
        // server's port lets the second click dial exactly once.
        ClassAsteriskDialer.Port = 0;
        var from = ServerLogLength();
        textBoxTel.Text = "201";
        // Armed before the click, because the click blocks inside the modal dialog.
        WhenDialogOpens(dialog => dialog.CancelButton.PerformClick());
        DialButton(textBoxTel).PerformClick();
        WhenDialogOpens(dialog =>
        {
            Field<IntegerInput>(dialog, "integerInputPort").Value = Server.Port;
            Field<ButtonX>(dialog, "buttonOk").PerformClick();
        });
        DialButton(textBoxTel).PerformClick();
        var log = WaitForLogoff(from);
        Console.SetError(standardError);
        Assert.Single(Regex.Matches(log, "^Originate", RegexOptions.Multiline));
        Assert.Equal("", stop.ToString());
    }

    /// <summary>
    /// What the example does: one phone box prepared by the add-in, on a form that is shown.
    /// </summary>
    private static Form PhoneForm(out MovableTextBox textBoxTel)
    {
        var form = new Form();
        textBoxTel = new MovableTextBox();
        form.Controls.Add(textBoxTel);
        ClassAsteriskDialer.PrepareTextBox(textBoxTel);
        form.Show();
        return form;
    }

    /// <summary>
    /// TextBoxX adds its custom button hidden, so the one visible Button child is the dial button
    /// that PrepareTextBox has shown.
    /// </summary>
    private static Button DialButton(MovableTextBox textBoxTel) => textBoxTel.Controls.OfType<Button>().Single(button => button.Visible);

    /// <summary>
    /// Reads a private instance field of the dialog by name; a renamed field makes GetField return
    /// null and the call throw.
    /// </summary>
    private static T Field<T>(Params dialog, string name) => (T)typeof(Params).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);

    /// <summary>
    /// The dialog is modal, so a timer of its message loop acts on it once it shows.
    /// </summary>
    private static void WhenDialogOpens(Action<Params> act)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            var dialog = Application.OpenForms.OfType<Params>().FirstOrDefault(form => form.Visible);
            if (dialog == null) return;
            // Disposed before act, so the timer cannot fire again while act closes the dialog.
            timer.Dispose();
            act(dialog);
        };
        timer.Start();
    }

    private static int ServerLogLength()
    {
        // Same lock the server takes while printing, so a half-written line is never read.
        lock (ServerLog) return ServerLog.ToString().Length;
    }

    /// <summary>
    /// Pumps the form's messages, unless told not to, until the server has printed a Logoff after the given point of its log.
    /// </summary>
    private static string WaitForLogoff(int from, bool pump = true)
    {
        for (var deadline = DateTime.Now.AddSeconds(10); DateTime.Now < deadline; Thread.Sleep(20))
        {
            if (pump) Application.DoEvents();
            string log;
            // Substring from the earlier length ignores the Logoffs of previous tests.
            lock (ServerLog) log = ServerLog.ToString().Substring(from);
            if (log.Contains("Logoff:")) return log;
        }
        throw new TimeoutException("The server printed no Logoff.");
    }
}
