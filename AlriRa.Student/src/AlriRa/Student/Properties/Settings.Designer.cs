using System;
using System.Configuration;
using System.IO;

namespace AlriRa.Student.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("设置或获取设备 ID。")]
        public string ID {
            get {
                return ((string)(this["ID"]));
            }
            set {
                this["ID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("获取或设置用于身份验证的令牌。")]
        public string Token {
            get {
                return ((string)(this["Token"]));
            }
            set {
                this["Token"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("获取或设置用户名。")]
        public string UserName {
            get {
                return ((string)(this["UserName"]));
            }
            set {
                this["UserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.SettingsDescriptionAttribute("获取或设置是否自动登录。")]
        public bool IsAutoLogin {
            get {
                return ((bool)(this["IsAutoLogin"]));
            }
            set {
                this["IsAutoLogin"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("获取或设置资料下载目录。")]
        public string Downloads {
            get {
                return ((string)(this["Downloads"]));
            }
            set {
                this["Downloads"] = value;
            }
        }

        internal void Initialize() {
            this.UpgradeOnce();

            if (!Guid.TryParse(ID, out _)) {
                ID = string.Format("{0:D}", Guid.NewGuid());
                this.Save("ID");
            }

            if (string.IsNullOrEmpty(Downloads)) {
                Downloads = Create(IO.KnownFolder.Get(IO.KnownFolder.Downloads));
                this.Save("Downloads");
            }
        }

        internal string EnsureDownloads()
            => Create(Downloads);

        protected override void OnSettingChanging(object sender, System.Configuration.SettingChangingEventArgs e) {
            if (e.NewValue == this[e.SettingName])
                e.Cancel = true;
            base.OnSettingChanging(sender, e);
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "Token")
                AuthorizationProvider.Invalidate(Token);
            base.OnPropertyChanged(sender, e);
        }

        private static string Create(string directory) {
            try {
                if (string.IsNullOrEmpty(directory))
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

                if (!Directory.Exists(directory))
                    _ = Directory.CreateDirectory(directory);
            }
            catch (Exception ex) {
                Logger.Log<Logger.Default>.Info("创建文件夹“" + directory + "”时产生异常：", ex);
            }

            return directory;
        }
    }
}
