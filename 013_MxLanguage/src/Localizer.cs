namespace MxLanguage
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Applies the texts of a holder (e.g. MxLanguage.MxWinAssoc) to a program's form. The
    /// holder's keys are "&lt;control name&gt;.&lt;Property&gt;"; a control without a key keeps
    /// what it has.
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// Applies the holder's resources in the current UI culture to every control of the form,
        /// nested ones included, by their names.
        /// </summary>
        public static void ApplyResources(Form form, Type holder)
        {
            ApplyResources(new ComponentResourceManager(holder), form.Controls);
        }

        private static void ApplyResources(ComponentResourceManager resources, Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                resources.ApplyResources(control, control.Name);
                ApplyResources(resources, control.Controls);
            }
        }
    }
}
