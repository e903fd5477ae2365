/*
 * Exposes the images, icons, a byte array and a string embedded in the assembly under the base
 * name Skin.Properties.Resources, each through a static read-only property. Every property goes
 * through the ResourceManager getter, which builds one manager on first use and stores it in a
 * static field, then asks it for a fixed key together with the culture held in resourceCulture.
 * Setting Culture therefore changes the result of every later lookup in the class, while leaving
 * it null lets the manager use the thread's current UI culture. No call order is required, since
 * the first property read creates the manager.
 */
namespace Skin.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        /// <summary>
        /// Stays null until the first read of ResourceManager; after that the same instance serves
        /// every property below.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default; a null culture is passed straight to GetObject and GetString, which
        /// then resolve against the current thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and the class holds no instance state, so code outside this
        /// assembly reaches the resources only through the static members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Reference comparison runs on every access and bypasses any overloaded equality;
                // only an access that finds the field null creates a manager.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest name of the embedded resources and the
                    // assembly is the one declaring Resources; a mismatch does not fail here but
                    // makes later lookups throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Skin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Once the field is set, calls skip construction and hand back the stored
                // instance.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null until something assigns a culture; the getter applies no fallback
                // of its own.
                return resourceCulture;
            }
            set {
                // Any value, including null, is stored without checks and used by the next
                // property read; objects callers already obtained are not reloaded.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Button_default, Button_disabled, Button_highlited and Button_selected form one set of
        /// four state images; the property name and the string key are written separately, so
        /// renaming one without the other breaks the lookup.
        /// </summary>
        public static global::System.Drawing.Bitmap Button_default {
            get {
                // GetObject walks the culture chain from resourceCulture toward the neutral
                // resources, for example de-AT, then de, then the neutral set, and returns null
                // when no set holds the key.
                object obj = ResourceManager.GetObject("Button_default", resourceCulture);
                // A null result casts to a null Bitmap without error, while a stored object of
                // another type throws InvalidCastException here.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Button_disabled {
            get {
                object obj = ResourceManager.GetObject("Button_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// The key must keep this exact spelling, because the lookup compares it character for
        /// character with the resource name.
        /// </summary>
        public static global::System.Drawing.Bitmap Button_highlited {
            get {
                object obj = ResourceManager.GetObject("Button_highlited", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Button_selected {
            get {
                object obj = ResourceManager.GetObject("Button_selected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// The CheckBox, CloseButton and ComboBox groups below repeat the default, disabled,
        /// highlited and selected pattern, each getter doing one lookup per read with no caching of
        /// its own.
        /// </summary>
        public static global::System.Drawing.Bitmap CheckBox_default {
            get {
                object obj = ResourceManager.GetObject("CheckBox_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CheckBox_disabled {
            get {
                object obj = ResourceManager.GetObject("CheckBox_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CheckBox_highlited {
            get {
                object obj = ResourceManager.GetObject("CheckBox_highlited", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CheckBox_selected {
            get {
                object obj = ResourceManager.GetObject("CheckBox_selected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CloseButton_default {
            get {
                object obj = ResourceManager.GetObject("CloseButton_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CloseButton_disabled {
            get {
                object obj = ResourceManager.GetObject("CloseButton_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CloseButton_highlited {
            get {
                object obj = ResourceManager.GetObject("CloseButton_highlited", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CloseButton_selected {
            get {
                object obj = ResourceManager.GetObject("CloseButton_selected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ComboBox_default {
            get {
                object obj = ResourceManager.GetObject("ComboBox_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ComboBox_disabled {
            get {
                object obj = ResourceManager.GetObject("ComboBox_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ComboBox_highlited {
            get {
                object obj = ResourceManager.GetObject("ComboBox_highlited", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ComboBox_selected {
            get {
                object obj = ResourceManager.GetObject("ComboBox_selected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// A single image with no state variants, fetched with the same lookup and cast as the
        /// groups above.
        /// </summary>
        public static global::System.Drawing.Bitmap CPCCheckCtrlPatience {
            get {
                object obj = ResourceManager.GetObject("CPCCheckCtrlPatience", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// The einst_ set uses the suffixes def, dis, hi and sel; code choosing an image by state
        /// must use these exact keys rather than the longer suffixes of the other groups.
        /// </summary>
        public static global::System.Drawing.Bitmap einst_def {
            get {
                object obj = ResourceManager.GetObject("einst_def", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap einst_dis {
            get {
                object obj = ResourceManager.GetObject("einst_dis", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap einst_hi {
            get {
                object obj = ResourceManager.GetObject("einst_hi", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap einst_sel {
            get {
                object obj = ResourceManager.GetObject("einst_sel", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// The Icons_ keys differ in case, icons_ok being all lowercase; since the manager's lookup
        /// is case-sensitive by default, each key has to be kept exactly as written.
        /// </summary>
        public static global::System.Drawing.Bitmap Icons_Error {
            get {
                object obj = ResourceManager.GetObject("Icons_Error", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Icons_Frage {
            get {
                object obj = ResourceManager.GetObject("Icons_Frage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Icons_Info {
            get {
                object obj = ResourceManager.GetObject("Icons_Info", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap icons_ok {
            get {
                object obj = ResourceManager.GetObject("icons_ok", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Icons_warning {
            get {
                object obj = ResourceManager.GetObject("Icons_warning", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// IconSettings offers only default and disabled, and InfoButton only default and
        /// highlited, so these two have no property for their remaining states.
        /// </summary>
        public static global::System.Drawing.Bitmap IconSettings_default {
            get {
                object obj = ResourceManager.GetObject("IconSettings_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap IconSettings_disabled {
            get {
                object obj = ResourceManager.GetObject("IconSettings_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap InfoButton_default {
            get {
                object obj = ResourceManager.GetObject("InfoButton_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap InfoButton_highlited {
            get {
                object obj = ResourceManager.GetObject("InfoButton_highlited", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Lights has only the default image.
        /// </summary>
        public static global::System.Drawing.Bitmap Lights_default {
            get {
                object obj = ResourceManager.GetObject("Lights_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Unlike the images, this entry is returned as raw bytes, so the resource must be stored
        /// as a byte array; no decoding happens here.
        /// </summary>
        public static byte[] BelrinorCorpid_Regular {
            get {
                object obj = ResourceManager.GetObject("BelrinorCorpid_Regular", resourceCulture);
                // A null from GetObject gives a null array, and any other stored type makes the
                // cast throw.
                return ((byte[])(obj));
            }
        }

        /// <summary>
        /// The mini_ images use the same def, dis, hi and sel suffixes as the einst_ set.
        /// </summary>
        public static global::System.Drawing.Bitmap mini_def {
            get {
                object obj = ResourceManager.GetObject("mini_def", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap mini_dis {
            get {
                object obj = ResourceManager.GetObject("mini_dis", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap mini_hi {
            get {
                object obj = ResourceManager.GetObject("mini_hi", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap mini_sel {
            get {
                object obj = ResourceManager.GetObject("mini_sel", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// A single image with no state variants, read the same way as the others.
        /// </summary>
        public static global::System.Drawing.Bitmap MxTray {
            get {
                object obj = ResourceManager.GetObject("MxTray", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The only text entry: GetString returns the string for the resolved culture, null when
        /// the key is absent, and throws InvalidOperationException if the stored value is not a
        /// string.
        /// </summary>
        public static string Skinning {
            get {
                return ResourceManager.GetString("Skinning", resourceCulture);
            }
        }

        /// <summary>
        /// TextboxBackground provides only default and disabled.
        /// </summary>
        public static global::System.Drawing.Bitmap TextboxBackground_default {
            get {
                object obj = ResourceManager.GetObject("TextboxBackground_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap TextboxBackground_disabled {
            get {
                object obj = ResourceManager.GetObject("TextboxBackground_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// tray_bkg has no state suffix, while the four tray_ state images spell that state as
        /// highlighted, unlike the highlited keys above, so the spelling depends on the group.
        /// </summary>
        public static global::System.Drawing.Bitmap tray_bkg {
            get {
                object obj = ResourceManager.GetObject("tray_bkg", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap tray_default {
            get {
                object obj = ResourceManager.GetObject("tray_default", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap tray_disabled {
            get {
                object obj = ResourceManager.GetObject("tray_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap tray_highlighted {
            get {
                object obj = ResourceManager.GetObject("tray_highlighted", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap tray_selected {
            get {
                object obj = ResourceManager.GetObject("tray_selected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// These last three entries are cast to Icon rather than Bitmap, so each must be stored as
        /// an icon resource; a Bitmap stored under these keys would fail the cast.
        /// </summary>
        public static global::System.Drawing.Icon TrayIcon {
            get {
                object obj = ResourceManager.GetObject("TrayIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Icon TrayIcon_Hint {
            get {
                object obj = ResourceManager.GetObject("TrayIcon_Hint", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        /// Like every getter here, this calls GetObject again on each access through the shared
        /// manager and resourceCulture.
        /// </summary>
        public static global::System.Drawing.Icon TrayIcon_Turbo {
            get {
                object obj = ResourceManager.GetObject("TrayIcon_Turbo", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
    }
}
