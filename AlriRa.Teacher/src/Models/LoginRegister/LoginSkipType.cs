/*
 * Login and registration flow targets; Loading is value zero, so it is the default.
 */
namespace AlriRa.Teacher.Models.LoginRegister
{
    public enum LoginSkipType
    {
        Loading,
        Register,
        UserProtocol,
        PasswordLogin,
        ForgotPassword,
        TeacherProtocol,
        ChooseSchool,
    }
}
