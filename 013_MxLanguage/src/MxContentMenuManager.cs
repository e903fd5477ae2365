namespace MxLanguage {
    /// <summary>
    ///   The texts of MxContentMenuManager's main form, keyed "&lt;control name&gt;.&lt;Property&gt;" (see Localizer).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MxContentMenuManager {
    }
}
