/*
 * Builds absolute endpoint addresses for the backend's service modules. Each nested class holds
 * one private base address, made once by appending a provider name to AppSettings.API. Its
 * read-only properties append a fixed route to that base. A property is evaluated on every access,
 * so each read yields a new string, while the base stays fixed for the life of the process.
 * Callers pick a property and send their request there; nothing here sends any request.
 */
namespace AlriRa.Student.Net.Http {
    /// <summary>
    /// Nested classes group routes by the provider that serves them. To add an endpoint, add a
    /// property to the class whose base address matches its service, and don't repeat the provider
    /// name in the route.
    /// </summary>
    public static class URLs {
        /// <summary>
        /// 融合 SSO 模块地址的大合集。
        /// </summary>
        public static class SSO {
            /// <summary>
            /// 设置账户信息。
            /// </summary>
            public static string Register
                => string.Concat(baseAddress, "/sso/register/register");

            /// <summary>
            /// 设置密码的地址。
            /// </summary>
            public static string SettingPassword
                => string.Concat(baseAddress, "/user/auth/initPwd");

            /// <summary>
            /// 找回密码的地址。
            /// </summary>
            public static string ForgotPassword
                => string.Concat(baseAddress, "/user/auth/forgetPwd");

            /// <summary>
            /// 重置密码的地址。
            /// </summary>
            public static string ResetPassword
                => string.Concat(baseAddress, "/user/auth/resetPwd");

            /// <summary>
            /// 获取应用ID的地址。
            /// </summary>
            public static string GetAppID
                => string.Concat(baseAddress, "/captcha/getAppId");

            /// <summary>
            /// 滑动验证的地址
            /// </summary>
            public static string SlidingVerify
                => string.Concat(baseAddress, "/captcha/verify");

            /// <summary>
            /// 获取验证身份角色的地址。
            /// </summary>
            public static string GetRoles
                => string.Concat(baseAddress, "/user/role/getRoles");

            /// <summary>
            /// 下发验证码的地址。
            /// </summary>
            public static string SendCaptcha
                => string.Concat(baseAddress, "/captcha/send");

            /// <summary>
            /// 验证密码的地址。
            /// </summary>
            public static string VerifyPassword
                => string.Concat(baseAddress, "/user/auth/verifyPwd");

            /// <summary>
            /// 检查验证码的地址。
            /// </summary>
            public static string CheckCaptcha
                => string.Concat(baseAddress, "/captcha/check");

            /// <summary>
            /// 修改密码的地址。
            /// </summary>
            public static string ChangePassword
                => string.Concat(baseAddress, "/user/auth/changePwd");

            /// <summary>
            /// 密码登录的地址。
            /// </summary>
            public static string PasswordLogin
                => string.Concat(baseAddress, "/sso/login/pwdLogin");

            /// <summary>
            /// 自动登录的地址。
            /// </summary>
            public static string AutoLogin
                => string.Concat(baseAddress, "/sso/login/autoLogin");

            /// <summary>
            /// 获取扫描内容的地址。
            /// </summary>
            public static string ScanContent
                => string.Concat(baseAddress, "/qrcode/generate");

            /// <summary>
            /// 检查扫描状态的地址。
            /// </summary>
            public static string ScanStatus
                => string.Concat(baseAddress, "/qrcode/status");

            /// <summary>
            /// 验证码登录的地址。
            /// </summary>
            public static string VerifyCodeLogin
                => string.Concat(baseAddress, "/sso/login/captchaLogin");

            /// <summary>
            /// Unlike the other SSO routes, this one ends in a fixed numeric segment, so it is
            /// complete as returned and callers append nothing. Any other value has to be written
            /// into this route.
            /// </summary>
            public static string QueryLatestVersion
                => string.Concat(baseAddress, "/version/latest/3");

            /// <summary>
            /// The static initializer computes this once, before any property in the class first
            /// reads it, so placing it after the properties does not matter. No separator is
            /// inserted. If AppSettings.API ends with a slash, the result is that value followed by
            /// "fz-sso-provider", and each route then adds its own leading slash. If
            /// AppSettings.API changes at run time, this field keeps the value it had at first use.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-sso-provider");
        }

        /// <summary>
        /// 融合 教学资料 模块地址的大合集。
        /// </summary>
        public static class Course {
            /// <summary>
            /// 获取教室内的随机昵称的地址。
            /// </summary>
            public static string GetPersonInfo
                => string.Concat(baseAddress, "/course/lesson/getPersonInfo");

            /// <summary>
            /// 根据课程标识获取课程资料的地址。
            /// </summary>
            public static string QueryLessonDetailById
                => string.Concat(baseAddress, "/course/lesson/detail");
            
            /// <summary>
            /// Built the same way as the SSO base and fixed at first use of this class.
            /// QueryLessonDetailById has no identifier in its path, so the lesson id has to go in
            /// the request some other way.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-course-provider");
        }

        /// <summary>
        /// 融合 标签 模块地址的大合集。
        /// </summary>
        public static class Tag {
            /// <summary>
            /// 获取全部科目的地址。
            /// </summary>
            public static string AllSubjects
                => string.Concat(baseAddress, "/grade/subject/list");

            /// <summary>
            /// 设置学习科目的地址。
            /// </summary>
            public static string SetConcernedSubjects
                => string.Concat(baseAddress, "/user/subject/setLearningSubjects");

            /// <summary>
            /// 获取学习科目的地址。
            /// </summary>
            public static string GetConcernedSubjects
                => string.Concat(baseAddress, "/user/subject/getLearningSubjects");

            /// <summary>
            /// 设置任教科目的地址。
            /// </summary>
            public static string SetTeachingSubjects
                => string.Concat(baseAddress, "/user/subject/setTeachingSubjects");

            /// <summary>
            /// Base for the tag provider. The set and get learning-subject routes differ only in
            /// their last segment, and SetTeachingSubjects sits beside them. All subject routes
            /// here share this one base, so they all change together if the provider name changes.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-tag-provider");
        }

        /// <summary>
        /// 融合 用户管理 模块地址的大合集。
        /// </summary>
        public static class User {
            /// <summary>
            /// 获取教师服务协议的地址。
            /// </summary>
            public static string GetTeacherProtocol
                => string.Concat(baseAddress, "/protocol/getTeacherProtocol");

            /// <summary>
            /// 获取学生服务协议的地址。
            /// </summary>
            public static string GetUserProtocol
                => string.Concat(baseAddress, "/protocol/getUserProtocol");

            /// <summary>
            /// 同意教师服务协议的地址。
            /// </summary>
            public static string AgreeTeacherProtocol
                => string.Concat(baseAddress, "/user/info/agreeTeacherProtocol");

            /// <summary>
            /// 同意学生服务协议的地址。
            /// </summary>
            public static string AgreeUserProtocol
                => string.Concat(baseAddress, "/user/info/agreeUserProtocol");

            /// <summary>
            /// 上报教师用户名字的地址。
            /// </summary>
            public static string SetTeacherName
                => string.Concat(baseAddress, "/user/info/setName");

            /// <summary>
            /// 设置教师头像地址的地址。
            /// </summary>
            public static string SetAvatarUrl
                => string.Concat(baseAddress, "/user/info/setAvatarUrl");

            /// <summary>
            /// 上报教师简介信息的地址。
            /// </summary>
            public static string SetTeacherInfo
                => string.Concat(baseAddress, "/user/info/setBrief");

            /// <summary>
            /// 获取所有省份的地址。
            /// </summary>
            public static string GetProvinces
                => string.Concat(baseAddress, "/user/info/getAreaList/0");

            /// <summary>
            /// 获取层级地址的地址。
            /// </summary>
            public static string GetLevelCities
                => string.Concat(baseAddress, "/user/info/getAreaList/");

            /// <summary>
            /// 上报教师区域信息的地址。
            /// </summary>
            public static string SetArea
                => string.Concat(baseAddress, "/user/info/setAddress");

            /// <summary>
            /// 设置用户基本信息地址的地址。
            /// </summary>
            public static string SetBaseInfo
                => string.Concat(baseAddress, "/user/info/setBaseInfo");
            
            /// <summary>
            /// 获取用户基本信息地址的地址。
            /// </summary>
            public static string GetBaseInfo
                => string.Concat(baseAddress, "/user/info/baseInfo");
            
            /// <summary>
            /// 设置教师昵称的地址。
            /// </summary>
            public static string SetNickName
                => string.Concat(baseAddress, "/user/info/setNickname");

            /// <summary>
            /// 设置教师性别的地址。
            /// </summary>
            public static string SetGender
                => string.Concat(baseAddress, "/user/info/setGender");

            /// <summary>
            /// 修改教师真实姓名的地址。
            /// </summary>
            public static string SetReallyName
                => string.Concat(baseAddress, "/user/info/setName");

            /// <summary>
            /// 修改教师手机号的地址。
            /// </summary>
            public static string ChangePhone
                => string.Concat(baseAddress, "/user/info/changeCellphone");

            /// <summary>
            /// Base for the user provider. GetLevelCities ends with a slash so a caller can append
            /// the parent area's identifier. Appending 0 gives the same address as GetProvinces,
            /// which is that route with 0 already filled in. SetTeacherName and SetReallyName
            /// resolve to the same route, so both reach one endpoint.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-user-provider");
        }

        /// <summary>
        /// 融合 直播 模块地址的大合集。
        /// </summary>
        public static class Live {
            /// <summary>
            /// 进教室地址的地址。
            /// </summary>
            public static string EnterRoom
                => string.Concat(baseAddress, "/live/enterRoom");

            /// <summary>
            /// 退教室地址的地址。
            /// </summary>
            public static string ExitRoom
                => string.Concat(baseAddress, "/live/exitRoom");

            /// <summary>
            /// 获取身份签名的地址。
            /// </summary>
            public static string GetUserSig
                => string.Concat(baseAddress, "/live/IssueKey");

            /// <summary>
            /// 学生签到的地址。
            /// </summary>
            public static string StudentSignIn
                => string.Concat(baseAddress, "/live/signIn");

            /// <summary>
            /// 举手操作的地址。
            /// </summary>
            public static string StudentHand
                => string.Concat(baseAddress, "/live/hands");

            /// <summary>
            /// 学生列表的地址。
            /// </summary>
            public static string GetStudentList
                => string.Concat(baseAddress, "/live/studentList");

            /// <summary>
            /// 课程信息的地址
            /// </summary>
            public static string QueryRecord
                => string.Concat(baseAddress, "/live/queryRecord");

            /// <summary>
            /// 获取播放地址的地址。
            /// </summary>
            public static string GetCDNAddress
                => string.Concat(baseAddress, "/live/liveCDN");

            /// <summary>
            /// 禁言名单的地址。
            /// </summary>
            public static string GetMuteList
                => string.Concat(baseAddress, "/live/muteList");

            /// <summary>
            /// Base for the live provider. Every route here begins with /live, so a full address
            /// reads AppSettings.API, then "fz-live-provider", then "/live/" and the action, for
            /// example ".../fz-live-provider/live/enterRoom".
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-live-provider");
        }

        /// <summary>
        /// 融合 作业 模块地址的大合集。
        /// </summary>
        public static class Exercises {
            /// <summary>
            /// 上传作业的方法。
            /// </summary>
            public static string UploadResource
                => string.Concat(baseAddress, "/exercises/v1/cos/upload");

            /// <summary>
            /// 获取预览地址的方法。
            /// </summary>
            public static string GetFileTempUrl
                => string.Concat(baseAddress, "/exercises/v1/cos/getFileTempUrl");

            /// <summary>
            /// 获取临时会话密钥的方法。
            /// </summary>
            public static string GetTempCredentials
                => string.Concat(baseAddress, "/exercises/cos/tmpCredentials");

            /// <summary>
            /// Base for the exercises provider. The upload and preview routes carry a /v1 segment
            /// but the temporary-credential route does not, so keep each route's segment as it is
            /// when editing.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-exercises-provider");
        }

        /// <summary>
        /// 融合 学生管理 模块地址的大合集。
        /// </summary>
        public static class Students {
            /// <summary>
            /// 查看班级内所有学生的地址。
            /// </summary>
            public static string QueryStudentByLessonId
                => string.Concat(baseAddress, "/student/lesson/queryStudentByLessonId");

            /// <summary>
            /// Base for the student provider, built the same way and fixed at first use of this
            /// class. Its only route is complete and has no identifier in its path.
            /// </summary>
            private static readonly string baseAddress
                = string.Concat(AppSettings.API, "fz-student-provider");
        }
    }
}
