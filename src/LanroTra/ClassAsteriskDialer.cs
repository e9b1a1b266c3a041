/*
 * Adds a dial button and a settings menu item to a telephone text box, and dials the typed number
 * through an Asterisk Manager Interface connection. The connection and call settings are static
 * fields that the static constructor fills once. A button click cleans the number and passes it to
 * Dial, which starts a DialWorker. On a background thread its DoWork logs in, sends an
 * OriginateAction, logs off and stores any failure message on the worker. RunWorkerCompleted then
 * reports errors on the UI thread, detaches the handlers and disposes the worker.
 */
namespace LanroTra;

using AsterNET.Manager;
using AsterNET.Manager.Action;
using AsterNET.Manager.Response;
using DevComponents.DotNetBar.Controls;
using DialerSupport;
using MercatorApi;
using MercatorUi;
using MercatorUi.MovableControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public static class ClassAsteriskDialer
{
    /// <summary>
    /// Shared settings: only the static constructor writes them, and CreateConnection and DoWork
    /// read them on the worker thread.
    /// </summary>
    internal static string Host;
    internal static int Port;
    internal static string Username;
    internal static string Password;
    internal static string Channel;
    internal static string CallerId;
    internal static string Context;
    internal static int TimeoutSeconds;
    internal static string RepresentativeData;

    static ClassAsteriskDialer()
    {
        // When Globals.IsMajuro is set, each setting comes from Globals.ParamPos, and a missing
        // key gives an empty string or 0; otherwise fixed values are used.
        if (Globals.IsMajuro)
        {
            Host = Globals.ParamPos.ContainsKey("addresseIp") ? Globals.ParamPos["addresseIp"] : "";
            // ButtonCustomClick treats a Port of 0 as unconfigured and opens the Params dialog
            // before dialing.
            Port = Globals.ParamPos.ContainsKey("port") ? int.Parse(Globals.ParamPos["port"]) : 0;
            Username = Globals.ParamPos.ContainsKey("login") ? Globals.ParamPos["login"] : "";
            Password = Globals.ParamPos.ContainsKey("password") ? Globals.ParamPos["password"] : "";
            Channel = Globals.ParamPos.ContainsKey("channelRepInterne") ? Globals.ParamPos["channelRepInterne"] : "";
            CallerId = Globals.ParamPos.ContainsKey("callerId") ? Globals.ParamPos["callerId"] : "";
            Context = Globals.ParamPos.ContainsKey("context") ? Globals.ParamPos["context"] : "";
            TimeoutSeconds = Globals.ParamPos.ContainsKey("timeout") ? int.Parse(Globals.ParamPos["timeout"]) : 0;
            RepresentativeData = Globals.RepData;
        }
        else
        {
            Host = "pbx-host.example";
            Port = 5038;
            Username = "<username>";
            Password = "<password>";
            Channel = "SIP/";
            CallerId = "MERCATOR";
            Context = "1002";
            TimeoutSeconds = 5;
            RepresentativeData = "͏͏͏͏DE123456789";
        }
    }

    /// <summary>
    /// Logs in and returns the open connection. On failure it stores the exception message on
    /// dialWorker, logs off and returns null, so DoWork skips the call.
    /// </summary>
    internal static ManagerConnection CreateConnection(DialWorker dialWorker)
    {
        var managerConnection = new ManagerConnection(Host, Port, Username, Password);
        try
        {
            managerConnection.Login();
            return managerConnection;
        }
        catch (Exception exception)
        {
            dialWorker.ErrorMessage = exception.Message;
            managerConnection.Logoff();
            return null;
        }
    }

    /// <summary>
    /// Adds a separator and a localized menu item that opens Params to the box's context menu, then
    /// shows the phone button and hooks its click; OnTextBoxDisposed later removes that hook.
    /// </summary>
    public static void PrepareTextBox(MovableTextBox textBoxTel)
    {
        textBoxTel.ButtonCustom.Image = ImageResources.tinyphone;
        var item = new MenuItem(_Divers.Iif_langue(Globals.Langue, "Telephonic number dialing", "Composition du numéro de téléphone", "Marcado del numero de teléfono"), MenuItemClick);
        textBoxTel.ContextMenu.MenuItems.AddRange(new MenuItem[]
                                                  {
                                                      new MenuItem("-")
                                                      , item
                                                  });
        textBoxTel.ButtonCustom.Visible = true;
        textBoxTel.ButtonCustomClick += ButtonCustomClick;
        textBoxTel.Disposed += OnTextBoxDisposed;
    }

    private static void MenuItemClick(object sender, EventArgs e)
    {
        using var frmPrm = new Params();
        frmPrm.ShowDialog();
    }

    private static void OnTextBoxDisposed(object sender, EventArgs e)
    {
        // Only a MovableTextBox sender carries the subscriptions that PrepareTextBox made.
        if (sender is not MovableTextBox textBoxTel)
            return;
        textBoxTel.Disposed -= OnTextBoxDisposed;
        textBoxTel.ButtonCustomClick -= ButtonCustomClick;
    }

    private static void ButtonCustomClick(object sender, EventArgs e)
    {
        if (Port == 0)
        {
            using var frmPrm = new Params();
            frmPrm.ShowDialog();
            // If the dialog closes with anything other than OK, no call is made.
            if (frmPrm.DialogResult != DialogResult.OK) return;
        }

        // The literal "(0)" is removed before Api.NumOnly, so that bracketed zero never reaches
        // the dialed number; an empty result means there is nothing to dial.
        string destNum = Api.NumOnly(((MovableTextBox)sender).Text.Trim().Replace("(0)", ""));
        if (destNum == "") return;

        Dial(destNum);
    }

    /// <summary>
    /// Each call gets its own worker, so dials can overlap; RunWorkerCompleted detaches the
    /// handlers attached here.
    /// </summary>
    public static void Dial(string destNum)
    {
        var backgroundWorker = new DialWorker();
        backgroundWorker.DoWork += DoWork;
        backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
        backgroundWorker.RunWorkerAsync(destNum);
    }

    private static void DoWork(object sender, DoWorkEventArgs e)
    {
        var dialWorker = (DialWorker)sender;
        var managerConnection = CreateConnection(dialWorker);
        if (managerConnection != null)
        {
            var originateAction = new OriginateAction();
            originateAction.Channel = Channel;
            originateAction.CallerId = CallerId;
            originateAction.Context = Context;
            // Once Channel answers, the cleaned number is the extension dialed within Context at
            // priority 1.
            originateAction.Exten = e.Argument.ToString();
            // Dial is public, so an empty number can arrive here; the session is then closed
            // without sending anything.
            if (originateAction.Exten == "")
            {
                managerConnection.Logoff();
                return;
            }
            originateAction.Priority = "1";
            // The originate timeout and the response wait are both in milliseconds, so a
            // TimeoutSeconds of 5 gives 5000.
            originateAction.Timeout = TimeoutSeconds * 1000;
            try
            {
                managerConnection.SendAction(originateAction, TimeoutSeconds * 1000);
            }
            catch (Exception exception)
            {
                // The failure is recorded rather than thrown, so the Logoff below still runs.
                dialWorker.ErrorMessage = exception.Message;
            }

            managerConnection.Logoff();
        }
    }

    private static void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        var dialWorker = (DialWorker)sender;
        // Removes the two handlers that Dial attached before this one-use worker is disposed at
        // the end.
        dialWorker.DoWork -= DoWork;
        dialWorker.RunWorkerCompleted -= RunWorkerCompleted;
        // This runs on the UI thread after DoWork has finished, so errors it recorded or threw are reported here.
        if (e.Error != null) Dialogs.Stop(e.Error.Message);
        // CreateConnection and DoWork store messages on the worker, and these are shown separately
        // from any exception that escaped DoWork.
        if (!string.IsNullOrEmpty(dialWorker.ErrorMessage)) Dialogs.Stop(dialWorker.ErrorMessage);
        dialWorker.Dispose();
    }
}
