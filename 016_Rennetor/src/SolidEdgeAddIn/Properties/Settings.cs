/*
 * Holds the add-in's one user-scoped setting, a flag that defaults to false, and hands out one
 * shared instance through Default. Reads and writes go through the ApplicationSettingsBase
 * indexer, keyed by the property name.
 */
namespace SolidEdgeAddIn.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Created once per AppDomain. The Synchronized wrapper makes access to the settings store
        /// thread-safe, so every caller shares the same values.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool SaveParameterListInSEFile {
            get {
                // The cast assumes the stored value is a bool; until a value is saved, the default
                // string "False" is what gets read.
                return ((bool)(this["SaveParameterListInSEFile"]));
            }
            set {
                this["SaveParameterListInSEFile"] = value;
            }
        }
    }
}
