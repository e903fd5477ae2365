/*
 * Exposes the resources embedded under the name "MxLanguage.Properties.Resources" as static
 * properties: each getter asks one shared ResourceManager, created on first use, for its key, so
 * the value comes from the current UI culture's resources, or the neutral ones when that culture
 * has no entry. A key with no entry in any of them yields null.
 */
namespace MxLanguage.Properties {
    /// <summary>
    ///   A strongly-typed resource class with the programs' window titles, column headers, cell texts and icon.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        /// <summary>
        /// Stays null until ResourceManager is first read; every property below goes through that
        /// getter.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created only once; its base name must match the embedded resource
                // name exactly, or the first lookup throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MxLanguage.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Drawing.Icon PC_Check_Tuning {
            get {
                // GetObject returns an untyped value: a missing key casts to a null Icon, while an
                // entry of another type throws InvalidCastException on the cast.
                object obj = ResourceManager.GetObject("PC_Check_Tuning");
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// Each getter below returns the string stored under the key that is the property's name,
        /// looked up on every read rather than cached, so a change of UI culture shows on the next
        /// read.
        /// </summary>
        public static string MxContentMenuManagerText {
            get {
                return ResourceManager.GetString("MxContentMenuManagerText");
            }
        }
        
        public static string StringExtension {
            get {
                return ResourceManager.GetString("StringExtension");
            }
        }
        
        public static string StringTypeOfApplication {
            get {
                return ResourceManager.GetString("StringTypeOfApplication");
            }
        }
        
        public static string StringContextMenuState {
            get {
                return ResourceManager.GetString("StringContextMenuState");
            }
        }
        
        public static string StringContain {
            get {
                return ResourceManager.GetString("StringContain");
            }
        }
        
        public static string StringNotContain {
            get {
                return ResourceManager.GetString("StringNotContain");
            }
        }
        
        public static string MxPagefileManagerText {
            get {
                return ResourceManager.GetString("MxPagefileManagerText");
            }
        }
        
        public static string StringDriveRoot {
            get {
                return ResourceManager.GetString("StringDriveRoot");
            }
        }
        
        public static string StringDriveLabel {
            get {
                return ResourceManager.GetString("StringDriveLabel");
            }
        }
        
        public static string StringSize {
            get {
                return ResourceManager.GetString("StringSize");
            }
        }
        
        public static string StringFreeSpace {
            get {
                return ResourceManager.GetString("StringFreeSpace");
            }
        }
        
        public static string StringAutomatic {
            get {
                return ResourceManager.GetString("StringAutomatic");
            }
        }
        
        /// <summary>
        /// Unit text for sizes shown in megabytes.
        /// </summary>
        public static string StringMegabyte {
            get {
                return ResourceManager.GetString("StringMegabyte");
            }
        }
        
        public static string MxWinAssocText {
            get {
                return ResourceManager.GetString("MxWinAssocText");
            }
        }
        
        public static string StringTargetOfApplication {
            get {
                return ResourceManager.GetString("StringTargetOfApplication");
            }
        }
    }
}
