// Stand-in for the vendor SDK wrapper: the windows that screen capture can share.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Rain.LiveSDK
{
    internal static class DisplayWindows
    {
        /// <summary>
        /// The process's open forms (the stand-in cannot see other programs' windows).
        /// </summary>
        internal static List<Form> Open()
        {
            var forms = new List<Form>();
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    forms.Add(form);
                }
            }
            catch (InvalidOperationException) { }
            return forms;
        }
    }
}
