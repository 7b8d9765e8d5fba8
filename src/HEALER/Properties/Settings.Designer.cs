using System.Diagnostics;
using System.Configuration;
using System.CodeDom.Compiler;

namespace HEALER.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string E_ID
        {
            get
            {
                return ((string)(this["E_ID"]));
            }
            set
            {
                this["E_ID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string E_Pw
        {
            get
            {
                return ((string)(this["E_Pw"]));
            }
            set
            {
                this["E_Pw"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool isSave
        {
            get
            {
                return ((bool)(this["isSave"]));
            }
            set
            {
                this["isSave"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool isReal
        {
            get
            {
                return ((bool)(this["isReal"]));
            }
            set
            {
                this["isReal"] = value;
            }
        }
    }
}
