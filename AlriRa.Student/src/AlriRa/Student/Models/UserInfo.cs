/*
 * Holds the signed-in student's profile as process-wide static auto-properties with no logic
 * behind them. Every value starts as null and changes only when a caller assigns it. Nothing here
 * checks or persists the values, so a new process starts with all of them null again, and any
 * reader sees whatever was set last.
 */
namespace AlriRa.Student.Models {
    /// <summary>
    /// 设备登录时保存用到的信息。
    /// </summary>
    public static class UserInfo {

        #region

        /// <summary>
        /// 学生姓名。
        /// </summary>
        public static string StudentName {
            get; set;
        }

        #endregion

        #region

        /// <summary>
        /// 取得或设置学生的省份。
        /// </summary>
        public static string StudentProvince {
            // Province, city and town are set one by one, and nothing here keeps them consistent
            // with each other. Changing the province leaves the old city and town in place until a
            // caller replaces them too.
            get; set;
        }

        /// <summary>
        /// 取得或设置学生的城市。
        /// </summary>
        public static string StudentCity {
            get; set;
        }

        /// <summary>
        /// 取得或设置学生的乡镇。
        /// </summary>
        public static string StudentTown {
            get; set;
        }

        #endregion

        #region

        /// <summary>
        /// 学生学科。
        /// </summary>
        public static string StudentingSubjects {
            get; set;
        }

        #endregion

        #region

        /// <summary>
        /// 学生简介。
        /// </summary>
        public static string StudentIntroduce {
            get; set;
        }

        #endregion

        #region

        /// <summary>
        /// 手机号码。
        /// </summary>
        public static string StudentPhoneNumber {
            get; set;
        }

        #endregion

        #region

        /// <summary>
        /// 电子邮件。
        /// </summary>
        public static string StudentEmail {
            get; set;
        }

        #endregion
        #region

        /// <summary>
        /// 取得或设置学生的头像地址。
        /// </summary>
        public static string StudentAvatarUrl {
            get; set;
        }

        #endregion
        #region

        /// <summary>
        /// 昵称。
        /// </summary>
        public static string StudentNickName {
            get; set;
        }

        #endregion
        #region

        /// <summary>
        /// 性别。
        /// </summary>
        public static string StudentGender {
            get; set;
        }

        #endregion
        #region

        /// <summary>
        /// 是否同意用户协议
        /// </summary>
        public static string IsAgreeUserProtocol {
            // This is stored as text rather than a bool, so its meaning depends on the exact
            // string callers write. Like the other properties, it defaults to null.
            get;
            set;
        }

        #endregion
    }
}
