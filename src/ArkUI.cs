using System;
using System.Web.UI;

namespace GalvoRix
{
    /// <summary>
    /// Shows messages inside GalvoRix parts.
    /// </summary>
    public class ArkUI
    {
        public static readonly ArkUI Instance = new ArkUI();

        /// <summary>
        /// Shows the exception's message, as markup, as the only content of the control.
        /// </summary>
        public void PrintException(Control control, Exception e)
        {
            control.Controls.Clear();
            control.Controls.Add(new LiteralControl(e.Message));
        }
    }
}
