// Plays the host application's part, and no more: each argument key=value becomes a workstation parameter and
// turns that mode on, then a form shows one phone box prepared by the add-in.
namespace Example;

using LanroTra;
using MercatorUi;
using MercatorUi.MovableControls;
using System;
using System.Windows.Forms;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        foreach (var argument in args)
        {
            var pair = argument.Split(new[] { '=' }, 2);
            Globals.ParamPos[pair[0]] = pair.Length > 1 ? pair[1] : "";
            Globals.IsMajuro = true;
        }
        var form = new Form { Text = "Phone" };
        var textBoxTel = new MovableTextBox { Left = 12, Top = 12, Width = 220 };
        form.Controls.Add(textBoxTel);
        ClassAsteriskDialer.PrepareTextBox(textBoxTel);
        Application.Run(form);
    }
}
