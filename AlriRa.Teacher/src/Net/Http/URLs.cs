/*
 * Builds the absolute endpoint URLs for the teacher client's HTTP calls. Each nested class groups
 * the endpoints of one backend service: it joins AppSettings.API with a service segment into a
 * private static readonly base address, and every public property appends a fixed route to that
 * base. Because the base is a static readonly field, AppSettings.API is read once, when that
 * nested class is first initialized. The properties are expression-bodied, so each access builds a
 * new string from the stored base. No separator is inserted before the service segment, so
 * AppSettings.API has to end with one.
 */
using AlriRa.Communal;

namespace AlriRa.Teacher.Net.Http
{
    /// <summary>
    /// Holds no state of its own; only the nested classes carry base addresses, and each of those
    /// is initialized independently of the others.
    /// </summary>
    public static class URLs
    {
        /// <summary>
        /// Registration, login, password, captcha and QR-code endpoints, all rooted at the
        /// "fz-sso-provider" segment.
        /// </summary>
        public static class SSO
        {
            /// <summary>
            /// Evaluated on the first use of SSO. If AppSettings.API were null, the concatenation
            /// would still succeed and yield just the segment, because C# string concatenation
            /// treats null as empty.
            /// </summary>
            private static readonly string baseAddress = AppSettings.API + "fz-sso-provider";

            public static string Register => baseAddress + "/sso/register/register";

            public static string ResetPassword => baseAddress + "/user/auth/resetPwd";

            public static string SettingPassword => baseAddress + "/user/auth/initPwd";

            public static string ForgotPassword => baseAddress + "/user/auth/forgetPwd";

            public static string GetAppID => baseAddress + "/captcha/getAppId";

            public static string SlidingVerify => baseAddress + "/captcha/verify";

            public static string GetRoles => baseAddress + "/user/role/getRoles";

            public static string SendCaptcha => baseAddress + "/captcha/send";

            public static string VerifyPassword => baseAddress + "/user/auth/verifyPwd";

            public static string CheckCaptcha => baseAddress + "/captcha/check";

            public static string ChangePassword => baseAddress + "/user/auth/changePwd";

            public static string PasswordLogin => baseAddress + "/sso/login/pwdLogin";

            public static string AutoLogin => baseAddress + "/sso/login/autoLogin";

            public static string ScanContent => baseAddress + "/qrcode/generate";

            public static string ScanStatus => baseAddress + "/qrcode/status";

            public static string VerifyCodeLogin => baseAddress + "/sso/login/captchaLogin";

            /// <summary>
            /// The trailing "/1" is part of the fixed route, unlike the getAreaList routes in User,
            /// which end with a bare slash for the caller to complete.
            /// </summary>
            public static string QueryLatestVersion => baseAddress + "/version/latest/1";
        }

        /// <summary>
        /// School and lesson endpoints rooted at "fz-course-provider". This base is built
        /// separately from SSO's, so using one class never initializes the other.
        /// </summary>
        public static class Course
        {
            private static readonly string baseAddress = AppSettings.API + "fz-course-provider";

            public static string CreateSchool => baseAddress + "/school/add";

            public static string GetSchools => baseAddress + "/school/user/mySchoolList";

            public static string HasOwnSchools => baseAddress + "/school/user/hasOwnSchools";

            public static string QueryLessonDetailById => baseAddress + "/course/lesson/detail";

            public static string QueryIdentityBySchoolId => baseAddress + "/school/user/myRole";

            public static string TeachingStatusRollBack => baseAddress + "/course/lesson/teachingStatusRollBack";
        }

        public static class Tag
        {
            /// <summary>
            /// This field has no access modifier, which in C# defaults to private, so it behaves
            /// like the explicitly private bases in the other classes.
            /// </summary>
            static readonly string baseAddress = AppSettings.API + "fz-tag-provider";

            public static string AllSubjects => baseAddress + "/stage/subject/list";

            public static string GetGrades => baseAddress + "/stage/grade/list";

            public static string SetTeachingSubjects => baseAddress + "/user/subject/setTeachingSubjects";
        }

        /// <summary>
        /// Profile, protocol and area endpoints rooted at "fz-user-provider".
        /// </summary>
        public static class User
        {
            static readonly string baseAddress = AppSettings.API + "fz-user-provider";

            /// <summary>
            /// 获取教师协议
            /// </summary>
            public static string GetTeacherProtocol => baseAddress + "/protocol/getTeacherProtocol";

            /// <summary>
            /// 获取用户平台协议
            /// </summary>
            public static string GetUserProtocol => baseAddress + "/protocol/getUserProtocol";

            /// <summary>
            /// 同意教师协议
            /// </summary>
            public static string AgreeTeacherProtocol => baseAddress + "/user/info/agreeTeacherProtocol";

            /// <summary>
            /// 同意教师平台协议
            /// </summary>
            public static string AgreeUserProtocol => baseAddress + "/user/info/agreeUserProtocol";

            /// <summary>
            /// Yields the same string as SetReallyName below; the two properties differ only in
            /// name.
            /// </summary>
            public static string SetTeacherName => baseAddress + "/user/info/setName";

            public static string SetAvatarUrl => baseAddress + "/user/info/setAvatarUrl";

            public static string SetTeacherInfo => baseAddress + "/user/info/setBrief";

            /// <summary>
            /// Same getAreaList prefix as GetLevelCities and GetCountryCities, but with "0" already
            /// appended as the area segment.
            /// </summary>
            public static string GetProvinces => baseAddress + "/user/info/getAreaList/0";

            /// <summary>
            /// Ends with a slash so that an area identifier can be concatenated directly. For
            /// example, appending "42" gives ".../user/info/getAreaList/42".
            /// </summary>
            public static string GetLevelCities => baseAddress + "/user/info/getAreaList/";

            /// <summary>
            /// Returns exactly the same string as GetLevelCities; only the property name differs.
            /// </summary>
            public static string GetCountryCities => baseAddress + "/user/info/getAreaList/";

            public static string SetArea => baseAddress + "/user/info/setAddress";

            public static string SetSchoolName => baseAddress + "/user/info/setSchool";

            /// <summary>
            /// 设置学生基础信息(初始化)
            /// </summary>
            public static string SetBaseInfo => baseAddress + "/user/info/setBaseInfo";

            /// <summary>
            /// 获取学生基础信息
            /// </summary>
            public static string GetBaseInfo => baseAddress + "/user/info/baseInfo";

            /// <summary>
            /// 设置用户昵称, nickName
            /// </summary>
            public static string SetNickName => baseAddress + "/user/info/setNickname";

            /// <summary>
            /// 设置用户性别，gender(GENDER_MAN,GENDER_WOMAN),用户性别'GENDER_MAN'：男生、'GENDER_WOMAN'：女生、'GENDER_SECRET'：保密
            /// </summary>
            public static string SetGender => baseAddress + "/user/info/setGender";

            /// <summary>
            /// 设置用户姓名, name
            /// </summary>
            public static string SetReallyName => baseAddress + "/user/info/setName";

            /// <summary>
            /// 更换手机号
            /// </summary>
            public static string ChangePhone => baseAddress + "/user/info/changeCellphone";
        }

        /// <summary>
        /// Live-room endpoints rooted at "fz-live-provider". All routes here share the "/live"
        /// prefix except GenerateReport, which sits under "/course".
        /// </summary>
        public static class Live
        {
            private static readonly string baseAddress = AppSettings.API + "fz-live-provider";

            /// <summary>
            /// 获取摄像头视频清晰度
            /// </summary>
            public static string GetVideoRate => baseAddress + "/live/queryRate";

            /// <summary>
            /// The path is used verbatim, including the capital letters in "IssueKey".
            /// </summary>
            public static string GetUserSig => baseAddress + "/live/IssueKey";

            public static string GenerateReport => baseAddress + "/course/genReport";

            // 发起签到
            public static string LaunchSignIn => baseAddress + "/live/launchSign";

            // 结束签到
            public static string EndSignIn => baseAddress + "/live/endSign";

            // 取消签到
            public static string CancelSignIn => baseAddress + "/live/cancelSign";

            // 查询签到信息
            public static string QuerySignInfo => baseAddress + "/live/querySignInfo";

            // 发起抢答
            public static string LaunchHands => baseAddress + "/live/launchHands";

            // 取消抢答
            public static string CancelHands => baseAddress + "/live/unhands";

            // 查询抢答信息
            public static string QueryHandsInfo => baseAddress + "/live/queryHands";

            // 随机点名
            public static string RandomCall => baseAddress + "/live/rollcall";

            // 获取学生列表
            public static string GetStudentList => baseAddress + "/live/studentList";

            // 初始化直播房间
            public static string InitLiveRoom => baseAddress + "/live/initRoom";

            // 开始录制
            public static string StartLiveRecord => baseAddress + "/live/startRecord";

            // 查询录制信息
            public static string QueryLiveRecord => baseAddress + "/live/queryRecord";

            // 删除录制
            public static string DeleteLiveRecord => baseAddress + "/live/delRecord";

            // 踢出直播间
            public static string KickOutRoom => baseAddress + "/live/kickoutRoom";

            // 恢复直播间被踢成员
            public static string ResroreRoom => baseAddress + "/live/restoreRoom";

            // 查询直播间被踢成员
            public static string QueryKickOutList => baseAddress + "/live/kickoutList";

            // 禁言单人
            public static string MuteOne => baseAddress + "/live/mute";

            // 查询直播间禁言列表
            public static string GetMuteList => baseAddress + "/live/muteList";

            /// <summary>
            /// 获取推流地址
            /// </summary>
            public static string GetCDNAddress => baseAddress + "/live/liveCDN";
        }

        /// <summary>
        /// Exercise file endpoints rooted at "fz-exercises-provider". Record, Preview,
        /// UploadResource and GetFileTempUrl share the "/exercises/v1/cos" prefix, while
        /// GetTempCredentials uses "/exercises/cos" without a version segment.
        /// </summary>
        public static class Exercises
        {
            private static readonly string baseAddress = AppSettings.API + "fz-exercises-provider";

            public static string Record => baseAddress + "/exercises/v1/cos/record";

            public static string Preview => baseAddress + "/exercises/v1/cos/previewFile";

            /// <summary>
            /// 上传资源
            /// </summary>
            public static string UploadResource => baseAddress + "/exercises/v1/cos/upload";

            /// <summary>
            /// 根据Cos Object key获取图片临时地址
            /// </summary>
            public static string GetFileTempUrl => baseAddress + "/exercises/v1/cos/getFileTempUrl";

            /// <summary>
            /// 获取授臨時秘鑰
            /// </summary>
            public static string GetTempCredentials => baseAddress + "/exercises/cos/tmpCredentials";
        }

        /// <summary>
        /// Holds a single endpoint. As in the other classes, its base is fixed the first time this
        /// class is used.
        /// </summary>
        public static class Students
        {
            private static readonly string baseAddress = AppSettings.API + "fz-student-provider";

            /// <summary>
            /// 查询课程下的所有学生
            /// </summary>
            public static string QueryStudentByLessonId => baseAddress + "/student/lesson/queryStudentByLessonId";
        }
    }
}
