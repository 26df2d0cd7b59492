namespace AlriRa.Student.Models.LoginRegister {
    /// <summary>
    /// 登录窗口显示的界面。PasswordLogin is the first member, so a login window that starts
    /// without auto-login shows the password form.
    /// </summary>
    public enum UserOperationType {
        PasswordLogin,
        Loading,
        Register,
        ForgotPassword,
        UserProtocol,
        SettingPassword,
    }
}
