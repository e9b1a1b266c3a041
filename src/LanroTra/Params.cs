/*
 * Shows a fixed dialog that edits the static connection settings held on ClassAsteriskDialer:
 * host, port, username, password, channel, caller id, context and timeout. The constructor copies
 * the current static values into the editors, and the OK handler writes them back. When
 * Globals.IsMajuro is set, the OK handler also updates matching entries in Globals.ParamPos and
 * saves the listed keys through an SQL command on Globals.RepData. Cancel closes the dialog
 * without writing anything, because only ButtonOk_Click touches the statics.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DialerSupport;
using MercatorApi;
using MercatorUi;

namespace LanroTra
{
    public class Params : MercatorUi._BaseClasses.BaseForm
    {
        /// <summary>
        /// Hides Form.CancelButton with new, and InitializeComponent assigns this button to
        /// base.CancelButton, so the Escape key triggers it.
        /// </summary>
        internal new DevComponents.DotNetBar.ButtonX CancelButton;
        private DevComponents.DotNetBar.ButtonX buttonOk;
        private DevComponents.DotNetBar.LabelX labelHost;
        private DevComponents.DotNetBar.LabelX labelPort;
        private DevComponents.DotNetBar.LabelX labelPassword;
        private DevComponents.DotNetBar.LabelX labelChannel;
        private DevComponents.DotNetBar.LabelX labelCallerId;
        private DevComponents.DotNetBar.LabelX labelContext;
        private DevComponents.DotNetBar.LabelX labelTimeout;
        private DevComponents.DotNetBar.LabelX labelUsername;
        private DevComponents.Editors.IpAddressInput ipAddressInputHost;
        private DevComponents.Editors.IntegerInput integerInputPort;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxPassword;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxUsername;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxChannel;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxCallerId;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxContext;
        private DevComponents.Editors.IntegerInput integerInputTimeout;
        private IContainer components = null;

        public Params()
        {
            // Must run first, because the lines below write into controls that it creates; until
            // then those fields are null.
            this.InitializeComponent();
            this.CancelButton.Text = Api.Iif_langue(Globals.Langue, 1);
            this.Text = Api.Iif_langue(Globals.Langue, StringTable.Get(1439), StringTable.Get(1478), StringTable.Get(1511), StringTable.Get(1439));
            // The editors start from the current static settings, so reopening the dialog shows
            // whatever OK last saved.
            this.ipAddressInputHost.Value = ClassAsteriskDialer.Host;
            this.integerInputPort.Value = ClassAsteriskDialer.Port;
            this.textBoxUsername.Text = ClassAsteriskDialer.Username;
            this.textBoxPassword.Text = ClassAsteriskDialer.Password;
            this.textBoxChannel.Text = ClassAsteriskDialer.Channel;
            this.textBoxCallerId.Text = ClassAsteriskDialer.CallerId;
            this.textBoxContext.Text = ClassAsteriskDialer.Context;
            this.integerInputTimeout.Value = ClassAsteriskDialer.TimeoutSeconds;
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CancelButton = new DevComponents.DotNetBar.ButtonX();
            this.buttonOk = new DevComponents.DotNetBar.ButtonX();
            this.labelHost = new DevComponents.DotNetBar.LabelX();
            this.labelPort = new DevComponents.DotNetBar.LabelX();
            this.labelPassword = new DevComponents.DotNetBar.LabelX();
            this.labelChannel = new DevComponents.DotNetBar.LabelX();
            this.labelCallerId = new DevComponents.DotNetBar.LabelX();
            this.labelContext = new DevComponents.DotNetBar.LabelX();
            this.labelTimeout = new DevComponents.DotNetBar.LabelX();
            this.ipAddressInputHost = new DevComponents.Editors.IpAddressInput();
            this.integerInputPort = new DevComponents.Editors.IntegerInput();
            this.textBoxPassword = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelUsername = new DevComponents.DotNetBar.LabelX();
            this.textBoxUsername = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.textBoxChannel = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.textBoxCallerId = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.textBoxContext = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.integerInputTimeout = new DevComponents.Editors.IntegerInput();
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressInputHost)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInputPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInputTimeout)).BeginInit();
            this.SuspendLayout();
            this.CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(132, 258);
            this.CancelButton.Name = StringTable.Get(91);
            this.CancelButton.Size = new System.Drawing.Size(77, 24);
            this.CancelButton.TabIndex = 17;
            this.CancelButton.Text = StringTable.Get(116);
            this.buttonOk.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonOk.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonOk.Location = new System.Drawing.Point(51, 258);
            this.buttonOk.Name = StringTable.Get(131);
            this.buttonOk.Size = new System.Drawing.Size(77, 24);
            this.buttonOk.TabIndex = 16;
            this.buttonOk.Text = StringTable.Get(148);
            this.buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            this.labelHost.BackgroundStyle.Class = "";
            this.labelHost.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelHost.Location = new System.Drawing.Point(22, 12);
            this.labelHost.Name = StringTable.Get(153);
            this.labelHost.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelHost.Size = new System.Drawing.Size(75, 23);
            this.labelHost.TabIndex = 0;
            this.labelHost.Text = StringTable.Get(180);
            this.labelPort.BackgroundStyle.Class = "";
            this.labelPort.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPort.Location = new System.Drawing.Point(22, 41);
            this.labelPort.Name = StringTable.Get(203);
            this.labelPort.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelPort.Size = new System.Drawing.Size(75, 23);
            this.labelPort.TabIndex = 2;
            this.labelPort.Text = StringTable.Get(218);
            this.labelPassword.BackgroundStyle.Class = "";
            this.labelPassword.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPassword.Location = new System.Drawing.Point(22, 97);
            this.labelPassword.Name = StringTable.Get(227);
            this.labelPassword.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelPassword.Size = new System.Drawing.Size(75, 23);
            this.labelPassword.TabIndex = 6;
            this.labelPassword.Text = StringTable.Get(242);
            this.labelChannel.BackgroundStyle.Class = "";
            this.labelChannel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelChannel.Location = new System.Drawing.Point(22, 126);
            this.labelChannel.Name = StringTable.Get(259);
            this.labelChannel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelChannel.Size = new System.Drawing.Size(75, 23);
            this.labelChannel.TabIndex = 8;
            this.labelChannel.Text = StringTable.Get(274);
            this.labelCallerId.BackgroundStyle.Class = "";
            this.labelCallerId.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCallerId.Location = new System.Drawing.Point(22, 155);
            this.labelCallerId.Name = StringTable.Get(289);
            this.labelCallerId.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelCallerId.Size = new System.Drawing.Size(75, 23);
            this.labelCallerId.TabIndex = 10;
            this.labelCallerId.Text = StringTable.Get(304);
            this.labelContext.BackgroundStyle.Class = "";
            this.labelContext.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelContext.Location = new System.Drawing.Point(22, 184);
            this.labelContext.Name = StringTable.Get(323);
            this.labelContext.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelContext.Size = new System.Drawing.Size(75, 23);
            this.labelContext.TabIndex = 12;
            this.labelContext.Text = StringTable.Get(338);
            this.labelTimeout.BackgroundStyle.Class = "";
            this.labelTimeout.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelTimeout.Location = new System.Drawing.Point(22, 213);
            this.labelTimeout.Name = StringTable.Get(353);
            this.labelTimeout.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelTimeout.Size = new System.Drawing.Size(75, 23);
            this.labelTimeout.TabIndex = 14;
            this.labelTimeout.Text = StringTable.Get(368);
            this.ipAddressInputHost.AutoOverwrite = true;
            this.ipAddressInputHost.BackgroundStyle.Class = StringTable.Get(385);
            this.ipAddressInputHost.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ipAddressInputHost.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.ipAddressInputHost.ButtonFreeText.Visible = true;
            this.ipAddressInputHost.Location = new System.Drawing.Point(115, 12);
            this.ipAddressInputHost.Name = StringTable.Get(432);
            this.ipAddressInputHost.Size = new System.Drawing.Size(121, 20);
            this.ipAddressInputHost.TabIndex = 1;
            this.integerInputPort.BackgroundStyle.Class = StringTable.Get(385);
            this.integerInputPort.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.integerInputPort.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.integerInputPort.Location = new System.Drawing.Point(115, 41);
            this.integerInputPort.Name = StringTable.Get(447);
            this.integerInputPort.ShowUpDown = true;
            this.integerInputPort.Size = new System.Drawing.Size(61, 20);
            this.integerInputPort.TabIndex = 3;
            this.textBoxPassword.Border.Class = StringTable.Get(456);
            this.textBoxPassword.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.textBoxPassword.Location = new System.Drawing.Point(115, 100);
            this.textBoxPassword.Name = StringTable.Get(483);
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(100, 20);
            this.textBoxPassword.TabIndex = 7;
            this.labelUsername.BackgroundStyle.Class = "";
            this.labelUsername.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelUsername.Location = new System.Drawing.Point(22, 68);
            this.labelUsername.Name = StringTable.Get(500);
            this.labelUsername.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelUsername.Size = new System.Drawing.Size(75, 23);
            this.labelUsername.TabIndex = 4;
            this.labelUsername.Text = StringTable.Get(515);
            this.textBoxUsername.Border.Class = StringTable.Get(456);
            this.textBoxUsername.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.textBoxUsername.Location = new System.Drawing.Point(115, 71);
            this.textBoxUsername.Name = StringTable.Get(526);
            this.textBoxUsername.Size = new System.Drawing.Size(100, 20);
            this.textBoxUsername.TabIndex = 5;
            this.textBoxChannel.Border.Class = StringTable.Get(456);
            this.textBoxChannel.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.textBoxChannel.Location = new System.Drawing.Point(115, 129);
            this.textBoxChannel.Name = StringTable.Get(535);
            this.textBoxChannel.Size = new System.Drawing.Size(100, 20);
            this.textBoxChannel.TabIndex = 9;
            this.textBoxCallerId.Border.Class = StringTable.Get(456);
            this.textBoxCallerId.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.textBoxCallerId.Location = new System.Drawing.Point(115, 155);
            this.textBoxCallerId.Name = StringTable.Get(550);
            this.textBoxCallerId.Size = new System.Drawing.Size(100, 20);
            this.textBoxCallerId.TabIndex = 11;
            this.textBoxContext.Border.Class = StringTable.Get(456);
            this.textBoxContext.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.textBoxContext.Location = new System.Drawing.Point(115, 184);
            this.textBoxContext.Name = StringTable.Get(567);
            this.textBoxContext.Size = new System.Drawing.Size(100, 20);
            this.textBoxContext.TabIndex = 13;
            this.integerInputTimeout.BackgroundStyle.Class = StringTable.Get(385);
            this.integerInputTimeout.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.integerInputTimeout.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.integerInputTimeout.Location = new System.Drawing.Point(115, 216);
            this.integerInputTimeout.Name = StringTable.Get(582);
            this.integerInputTimeout.ShowUpDown = true;
            this.integerInputTimeout.Size = new System.Drawing.Size(44, 20);
            this.integerInputTimeout.TabIndex = 15;
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.CancelButton;
            this.ClientSize = new System.Drawing.Size(259, 294);
            this.ControlBox = false;
            this.Controls.Add(this.integerInputTimeout);
            this.Controls.Add(this.textBoxContext);
            this.Controls.Add(this.textBoxCallerId);
            this.Controls.Add(this.textBoxChannel);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.integerInputPort);
            this.Controls.Add(this.ipAddressInputHost);
            this.Controls.Add(this.labelTimeout);
            this.Controls.Add(this.labelContext);
            this.Controls.Add(this.labelCallerId);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.labelHost);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.buttonOk);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = StringTable.Get(597);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = StringTable.Get(597);
            this.Load += new System.EventHandler(this.Params_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressInputHost)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInputPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInputTimeout)).EndInit();
            this.ResumeLayout(false);
        }

        private void Params_Load(object sender, System.EventArgs e)
        {
            // Puts keyboard focus on the host editor when the form first loads, so typing starts
            // there.
            this.ipAddressInputHost.Focus();
        }

        private void ButtonOk_Click(object sender, System.EventArgs e)
        {
            // The statics are written before the IsMajuro block, because that block reads the new
            // values back from ClassAsteriskDialer.
            ClassAsteriskDialer.Host = this.ipAddressInputHost.Value;
            ClassAsteriskDialer.Port = this.integerInputPort.Value;
            // Text fields are trimmed before storing, so "  abc " is saved as "abc"; the numeric
            // editors are copied as they are.
            ClassAsteriskDialer.Username = this.textBoxUsername.Text.Trim();
            ClassAsteriskDialer.Password = this.textBoxPassword.Text.Trim();
            ClassAsteriskDialer.Channel = this.textBoxChannel.Text.Trim();
            ClassAsteriskDialer.CallerId = this.textBoxCallerId.Text.Trim();
            ClassAsteriskDialer.Context = this.textBoxContext.Text.Trim();
            ClassAsteriskDialer.TimeoutSeconds = this.integerInputTimeout.Value;
            if (Globals.IsMajuro)
            {
                // Only keys already present in ParamPos are updated, and missing keys are never
                // added. The loop below sends only keys present in ParamPos, so a missing key is
                // never sent.
                if (Globals.ParamPos.ContainsKey(StringTable.Get(610))) Globals.ParamPos[StringTable.Get(610)] = ClassAsteriskDialer.Host;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(631))) Globals.ParamPos[StringTable.Get(631)] = ClassAsteriskDialer.Port.ToString();
                if (Globals.ParamPos.ContainsKey(StringTable.Get(652))) Globals.ParamPos[StringTable.Get(652)] = ClassAsteriskDialer.Username;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(673))) Globals.ParamPos[StringTable.Get(673)] = ClassAsteriskDialer.Password;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(692))) Globals.ParamPos[StringTable.Get(692)] = ClassAsteriskDialer.Channel;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(713))) Globals.ParamPos[StringTable.Get(713)] = ClassAsteriskDialer.CallerId;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(734))) Globals.ParamPos[StringTable.Get(734)] = ClassAsteriskDialer.Context;
                if (Globals.ParamPos.ContainsKey(StringTable.Get(755))) Globals.ParamPos[StringTable.Get(755)] = ClassAsteriskDialer.TimeoutSeconds.ToString();
                // A single command is reused for every key. It runs one SqlExec per key found in
                // the comma-separated list, so a key listed twice is executed twice.
                using (var command = new System.Data.SqlClient.SqlCommand(StringTable.Get(772)))
                {
                    foreach (var key in StringTable.Get(1232).Split(','))
                    {
                        if (Globals.ParamPos.ContainsKey(key))
                        {
                            // Clearing first keeps exactly three parameters on each execution
                            // instead of accumulating them from earlier keys.
                            command.Parameters.Clear();
                            command.Parameters.AddWithValue(StringTable.Get(1402), key).SqlDbType = SqlDbType.Char;
                            command.Parameters.AddWithValue(StringTable.Get(1413), MercatorUi.Forms.Param.ParamOptionsForm.ParamPosStem()).SqlDbType = SqlDbType.Char;
                            // The value is always a string here, because Port and TimeoutSeconds
                            // were converted with ToString when stored in ParamPos.
                            command.Parameters.AddWithValue(StringTable.Get(1424), Globals.ParamPos[key]).SqlDbType = SqlDbType.Char;
                            Api.SqlExec(Globals.RepData, command);
                        }
                    }
                }
            }
            // Reached only if every SqlExec above returned without throwing. If one throws, the
            // statics are already changed but the dialog stays open.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
