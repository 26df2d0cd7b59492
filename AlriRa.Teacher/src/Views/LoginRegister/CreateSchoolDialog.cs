/*
 * A dialog that collects a school's name, description, optional logo image and selected grade
 * tags, then creates the school through the app gateway. The constructor starts loading the stage
 * and grade tree. OK first uploads the logo, using temporary storage credentials, and then posts
 * the creation request. On success it stores the returned school ID in an application setting and
 * closes with a true result. Cancel either closes normally or shuts down the app, depending on an
 * AppContext switch.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlriRa.Net.Http;
using AlriRa.QCloud.COS;
using AlriRa.Teacher.Models.QCloud.COS;
using AlriRa.Teacher.Net.Http;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using Microsoft.Win32;

using Status = AlriRa.Windows.DialogStatus;

namespace AlriRa.Teacher.Views.LoginRegister
{
    /// <summary>
    /// 提供创建学堂后初始化学堂的对话框。
    /// </summary>
    public sealed partial class CreateSchoolDialog : DialogBase
    {
        private string schoolName;
        /// <summary>
        /// 获取或设置学堂名称。
        /// </summary>
        /// <value>一个字符串，用于指定学堂名称。</value>
        public string SchoolName
        {
            get => schoolName;
            set
            {
                // The ordinal equality check is what ends the re-entry caused by the trimming in
                // OnSchoolNameChanged; without it the setter would recurse forever.
                if (string.Equals(schoolName, value, StringComparison.Ordinal))
                {
                    return;
                }

                schoolName = value;
                // Trims by calling the setter again. Setting "  A " stores "  A ", then the nested
                // call stores "A" and raises the change. Its own nested call sees "A" equal to "A"
                // and returns, so listeners are notified twice with "A".
                OnSchoolNameChanged();
                OnPropertyChanged(nameof(SchoolName));
            }
        }

        private string description;
        /// <summary>
        /// 获取或设置学堂的简介。
        /// </summary>
        /// <value>一个字符串，用于描述学堂的简介。</value>
        public string Description
        {
            get => description;
            set
            {
                if (string.Equals(description, value, StringComparison.Ordinal))
                {
                    return;
                }

                description = value;
                // Trims the text the same way SchoolName does, including the second nested set and
                // the double notification.
                OnDescriptionChanged();
                OnPropertyChanged(nameof(Description));
            }
        }

        private string logoFile;
        /// <summary>
        /// 获取学堂 Logo 图片文件的路径。
        /// </summary>
        /// <value>
        /// 一个字符串，用于指定学堂 Logo 图片文件的路径，支持的图片格式有：jpg、png、gif 和 bmp。
        /// </value>
        public string LogoFile
        {
            get => logoFile;
            private set
            {
                if (string.Equals(logoFile, value, StringComparison.Ordinal))
                {
                    return;
                }

                logoFile = value;
                OnPropertyChanged(nameof(LogoFile));
            }
        }

        private ReadOnlyCollection<Models.LoginRegister.Stage> stages;
        /// <summary>
        /// 学堂阶段。
        /// </summary>
        public ReadOnlyCollection<Models.LoginRegister.Stage> Stages
        {
            get => stages;
            private set
            {
                // ReadOnlyCollection keeps reference equality, so only the same instance is
                // skipped; a freshly loaded collection always raises the change.
                if (object.Equals(Stages, value))
                {
                    return;
                }

                stages = value;
                OnPropertyChanged(nameof(Stages));
            }
        }

        /// <summary>
        /// 打开一个文件对话框，用于选择学堂 Logo 图片文件。
        /// </summary>
        public ICommand Open => new RelayCommand(OnOpen, CanOpen);

        /// <summary>
        /// 重新装载可选的学堂阶段。
        /// </summary>
        public ICommand Refresh => new RelayCommand(OnRefresh);


        /// <summary>
        /// 初始化 <see cref="CreateSchoolDialog"/> 的新实例。
        /// </summary>
        /// <param name="owner">创建对话框的窗口。</param>
        public CreateSchoolDialog(Window owner = null) : base(DialogType.OKCancel, true)
        {
            this.InitializeComponent();

            // OnRefresh is async void, so construction continues once its first await starts;
            // Stages arrives later, or the status is set to Faulted.
            this.OnRefresh();

            this.Owner = owner;
            // Binding the dialog to itself lets the XAML bind directly to SchoolName, Description,
            // LogoFile, Stages and the commands.
            this.DataContext = this;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void OnSchoolNameChanged() => this.SchoolName = this.SchoolName.Trim();

        private void OnDescriptionChanged() => this.Description = this.Description.Trim();

        private void OnIsBusyingChanged() => (this.OK as RelayCommand).RaiseCanExecuteChanged();

        /// <inheritdoc/>
        protected async override void OnOK()
        {
            // The loading indicator is disposed when the method ends, which is after the awaited
            // upload and the creation request complete.
            using var indicator = this.LoadIndicator();

            // The logo upload is awaited while the anonymous request body is built, before
            // PostAsync runs. A failed or skipped upload gives a null logo, and the school is
            // still created. ConfigureAwait(true) returns to the UI thread so DialogResult and
            // Toast can be used.
            var response = await App.Gateway
                .PostAsync<string>(URLs.Course.CreateSchool, new
                {
                    name = this.SchoolName,
                    logo = await this.UploadLogoAsync().ConfigureAwait(true),
                    summary = this.Description,
                    tagList = this.GetTagIDs()
                }).ConfigureAwait(true);

            if (response)
            {
                if (null != response.Data)
                {
                    // The school ID is stored only when data comes back, but the dialog closes
                    // with a true result either way.
                    Application.Current.Set("User.Selected.School.ID", response.Data);
                }

                this.DialogResult = true;
                return;
            }

            Toast.Show(response.Message);
        }

        /// <inheritdoc/>
        protected override bool CanOK() => !string.IsNullOrWhiteSpace(this.SchoolName) && base.CanOK();

        /// <inheritdoc/>
        protected override void OnCancel()
        {
            // Plain cancel happens only when the switch exists and is true. If it is missing or
            // false, auto-login is switched off and saved, and the process exits with code 0.
            if (AppContext.TryGetSwitch("User.Login.Inactivate", out var exists) && exists)
            {
                base.OnCancel();
            }
            else
            {
                Properties.Settings.Default.IsAutoLogin = false;
                Properties.Settings.Default.Save(nameof(Properties.Settings.Default.IsAutoLogin));
                Environment.Exit(0);
            }
        }

        private void OnOpen()
        {
            // DereferenceLinks = false makes a chosen shortcut report its own path, so the FileOk
            // check can see the shortcut extension and reject it.
            var openFileDialog = new OpenFileDialog
            {
                AddExtension = true, CheckFileExists = true, CheckPathExists = true, DereferenceLinks = false,
                Title = "选择 Logo - 示例教学",
                Filter = "图片|*.jpg;*.jpeg;*.png;*.gif;*.bmp",
                Multiselect = false
            };

            openFileDialog.FileOk += this.OpenFileDialog_FileOk;

            if (true == openFileDialog.ShowDialog(this))
            {
                openFileDialog.FileOk -= this.OpenFileDialog_FileOk;

                this.LogoFile = openFileDialog.FileName;
            }
        }

        private bool CanOpen() => !this.IsBusying;

        private void OpenFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is OpenFileDialog openFileDialog)
            {
                var fileName = openFileDialog.FileName;

                // Matches the extension against the pipe-delimited list, ignoring case. A name
                // with no extension gives an empty string, which Contains also matches, so that
                // name is rejected too.
                if ("|.lnk|.url|.website|".Contains(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase))
                {
                    Toast.Show("请勿选择快捷方式 (.lnk) 或 Internet 快捷方式 (.url)！");
                    // Cancelling FileOk keeps the file dialog open so the user can choose again.
                    e.Cancel = true;
                    return;
                }

                // The limit is 1,048,576 bytes; a file of exactly that size is accepted.
                if (new FileInfo(fileName).Length > 1024 * 1024)
                {
                    Toast.Show("所选图片最大不能超过 1 MB，请重新选择...");
                    e.Cancel = true;
                    return;
                }
            }
        }

        private async void OnRefresh()
        {
            using var indicator = this.LoadIndicator();

            var response = await App.Gateway.GetAsync<ReadOnlyCollection<Models.LoginRegister.Stage>>(URLs.Tag.GetGrades).ConfigureAwait(true);

            if (response)
            {
                this.Stages = response.Data;
            }
            else
            {
                // On failure only the dialog status changes, and Stages keeps its previous value.
                this.Status = Status.Faulted;
            }
        }

        private async Task<string> UploadLogoAsync()
        {
            // With no logo chosen the result is null, and the school is created without one.
            if (string.IsNullOrEmpty(this.LogoFile))
            {
                return default;
            }

            if (!File.Exists(this.LogoFile))
            {
                Toast.Show("所选的学堂 Logo 文件已被删除或移动...");
                return default;
            }

            // Temporary credentials are requested for one fixed bucket name and the logo's file
            // extension.
            var sessionCredential = await App.Gateway
                .PostAsync<SessionCredential>(URLs.Exercises.GetTempCredentials, new SessionCredentialParameter("fz-course-provider", Path.GetExtension(this.LogoFile)))
                    .ConfigureAwait(false);

            try
            {
                // Both a success flag and a non-null credential payload are required before
                // uploading; anything else falls through to the failure toast.
                if (sessionCredential.IsSuccess && sessionCredential.Data is SessionCredential value)
                {
                    var uploadTask = new UploadTask(value, this.LogoFile);

                    var uploadResult = await uploadTask.StartAsync().ConfigureAwait(false);

                    // Only HTTP 200 counts as uploaded; any other code falls through to the
                    // failure toast below.
                    if (200 == uploadResult.httpCode)
                    {
                        return uploadTask.Url;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the upload are logged and then reported through the same failure
                // toast.
                Logger.Log<Logger.Default>.Error("上传学堂 Logo 时产生异常：", ex);
            }

            Toast.Show("学堂 Logo 上传失败，请稍后重试...");
            return default;
        }

        private string GetTagIDs()
        {
            // If stages have not loaded, or failed to load, no tag string is sent (null).
            if (this.Stages is ReadOnlyCollection<Models.LoginRegister.Stage> stages)
            {
                StringBuilder builder = new StringBuilder();

                foreach (var stage in stages)
                {
                    foreach (var grade in stage.Children)
                    {
                        if (grade.IsSelected)
                        {
                            // Builds a comma-separated list of selected grade IDs. For example,
                            // tags 3 and 7 give "3,7,", which is trimmed to "3,7". With nothing
                            // selected the result is an empty string, not null.
                            builder.AppendFormat(null, "{0},", grade.TagID);
                        }
                    }
                }

                return builder.ToString().TrimEnd(',');
            }

            return default;
        }
    }
}
