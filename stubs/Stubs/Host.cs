// Stands in for the host business application that loads the add-in: plain versions of the host members that
// the add-in calls. Dialogs go to standard error and SQL to standard output; there is no database.
namespace MercatorApi
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;

    public static class Api
    {
        public static string NumOnly(string text) => new string(text.Where(c => c >= '0' && c <= '9').ToArray());

        /// <summary>
        /// The text for that language, the first where there is none.
        /// </summary>
        public static string Iif_langue(int langue, params string[] texts) => langue >= 0 && langue < texts.Length ? texts[langue] : texts[0];

        /// <summary>
        /// The host's standard caption n, which this stand-in does not hold.
        /// </summary>
        public static string Iif_langue(int langue, int n) => "[caption " + n + "]";

        public static void SqlExec(string repData, SqlCommand command)
        {
            Console.WriteLine(command.CommandText + " " + string.Join(" ", command.Parameters.Cast<SqlParameter>().Select(parameter => parameter.ParameterName + "=" + parameter.Value)));
        }
    }
}

namespace MercatorUi
{
    using MercatorApi;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public static class Globals
    {
        public static int Langue;
        public static bool IsMajuro;
        public static Dictionary<string, string> ParamPos = new Dictionary<string, string>();
        public static string RepData;
    }

    public static class _Divers
    {
        public static string Iif_langue(int langue, params string[] texts) => Api.Iif_langue(langue, texts);
    }

    public static class Dialogs
    {
        /// <summary>
        /// The host shows a stop dialog.
        /// </summary>
        public static void Stop(string message) => Console.Error.WriteLine(message);
    }

    public static class ImageResources
    {
        /// <summary>
        /// A blank placeholder.
        /// </summary>
        public static Image tinyphone => new Bitmap(16, 16);
    }
}

namespace MercatorUi._BaseClasses
{
    using System.Windows.Forms;

    public class BaseForm : Form
    {
    }
}

namespace MercatorUi.Forms.Param
{
    using System;

    public static class ParamOptionsForm
    {
        /// <summary>
        /// This workstation's name.
        /// </summary>
        public static string ParamPosStem() => Environment.MachineName;
    }
}

namespace MercatorUi.MovableControls
{
    using DevComponents.DotNetBar.Controls;
    using System.Windows.Forms;

    public class MovableTextBox : TextBoxX
    {
        public MovableTextBox()
        {
            ContextMenu = new ContextMenu();
        }
    }
}
