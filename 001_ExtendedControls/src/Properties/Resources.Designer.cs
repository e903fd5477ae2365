namespace ExtendedControls.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the skin bitmaps and the skin font of Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ExtendedControls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] BelrinorCorpid_Regular {
            get {
                object obj = ResourceManager.GetObject("BelrinorCorpid_Regular", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RSIND_inhalte_trans_def {
            get {
                object obj = ResourceManager.GetObject("RSIND_inhalte_trans_def", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RSIND_inhalte_trans_dis {
            get {
                object obj = ResourceManager.GetObject("RSIND_inhalte_trans_dis", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RSIND_inhalte_trans_sel {
            get {
                object obj = ResourceManager.GetObject("RSIND_inhalte_trans_sel", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RSIND_inhalte_trans_hi {
            get {
                object obj = ResourceManager.GetObject("RSIND_inhalte_trans_hi", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
