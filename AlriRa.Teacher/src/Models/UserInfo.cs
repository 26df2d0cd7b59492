/*
 * Holds one teacher's profile as process-wide static string properties with public setters, so any
 * code can read or overwrite them and only one set of values exists at a time. Nothing initializes
 * or validates them, so each is null until assigned, and even the protocol-agreement flags are
 * strings rather than booleans.
 */
namespace AlriRa.Teacher.Models
{
    public static class UserInfo
    {
        public static string TeacherName { get; set; }

        public static string TeacherProvince { get; set; }

        public static string TeacherCity { get; set; }

        public static string TeacherTown { get; set; }

        public static string TeacherIntroduce { get; set; }

        public static string TeacherPhoneNumber { get; set; }

        public static string TeacherEmail { get; set; }

        public static string TeacherAvatarUrl { get; set; }

        public static string TeacherNickName { get; set; }

        public static string TeacherGender { get; set; }

        public static string TeacherSchool { get; set; }

        /// <summary>
        /// 是否同意老师协议
        /// </summary>
        public static string IsAgreeTeacherProtocol { get; set; }

        /// <summary>
        /// 是否同意用户协议
        /// </summary>
        public static string IsAgreeUserProtocol { get; set; }
    }
}
