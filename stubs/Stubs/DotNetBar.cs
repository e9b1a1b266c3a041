// Stands in for the DevComponents DotNetBar controls, which are not served here: plain Windows Forms controls with
// only the members that the add-in calls.
namespace DevComponents.DotNetBar
{
    using System.Windows.Forms;

    public enum eButtonColor { OrangeWithBackground }

    public enum eCornerType { Square }

    public enum eShortcut { None, F2 }

    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
    }

    public class LabelX : Label
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }
}

namespace DevComponents.DotNetBar.Controls
{
    using DevComponents.Editors;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A text box whose custom button sits at its right edge, hidden until ButtonCustom.Visible is set.
    /// </summary>
    public class TextBoxX : TextBox
    {
        public TextBoxX()
        {
            ButtonCustom.Button.Click += (sender, e) => ButtonCustomClick?.Invoke(this, e);
            Controls.Add(ButtonCustom.Button);
        }

        public ElementStyle Border { get; } = new ElementStyle();
        public ButtonSettings ButtonCustom { get; } = new ButtonSettings();
        public event EventHandler ButtonCustomClick;
    }
}

namespace DevComponents.Editors
{
    using DevComponents.DotNetBar;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ButtonSettings
    {
        internal readonly Button Button = new Button { Dock = DockStyle.Right, Width = 20, Visible = false, Cursor = Cursors.Default };
        private bool visible;

        public Image Image { get => Button.Image; set => Button.Image = value; }
        public bool Visible { get => visible; set => Button.Visible = visible = value; }
        public eShortcut Shortcut { get; set; }
    }

    /// <summary>
    /// Takes any text, so a host name as well as an address.
    /// </summary>
    public class IpAddressInput : TextBox, ISupportInitialize
    {
        public string Value { get => Text; set => Text = value; }
        public bool AutoOverwrite { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ButtonSettings ButtonFreeText { get; } = new ButtonSettings();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// Holds any int. NumericUpDown already is ISupportInitialize.
    /// </summary>
    public class IntegerInput : NumericUpDown
    {
        public IntegerInput()
        {
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
        }

        public new int Value { get => (int)base.Value; set => base.Value = value; }
        public bool ShowUpDown { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ButtonSettings ButtonFreeText { get; } = new ButtonSettings();
    }
}
