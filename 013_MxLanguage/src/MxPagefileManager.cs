namespace MxLanguage {
    /// <summary>
    ///   The texts of MxPagefileManager's main form, keyed "&lt;control name&gt;.&lt;Property&gt;" (see Localizer).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MxPagefileManager {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MxLanguage.MxPagefileManager", typeof(MxPagefileManager).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string _noPagefileRadioButton_Text {
            get {
                return ResourceManager.GetString("_noPagefileRadioButton.Text");
            }
        }
    }
}
