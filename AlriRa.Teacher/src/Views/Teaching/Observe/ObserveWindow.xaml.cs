using System;
using System.Threading.Tasks;
using AlriRa.Communal;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Net.Http;
using AlriRa.Windows.Controls;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriRa.Teacher.Views.Teaching.Observe
{
    /// <summary>
    /// 旁听教室：只观看直播（播放页）。
    /// </summary>
    public sealed partial class ObserveWindow : TeachingWindow
    {
        /// <summary>
        /// 直播播放页：载入后以 window.load(播放地址) 播放
        /// </summary>
        public static string PlayerAddress => $"{AppSettings.Teacher}/#/livePlayer";

        public ObserveWindow(LessonInfo lessonInfo) : base(lessonInfo)
        {
            InitializeComponent();
            // The request runs on Loaded, so the window appears before the address arrives.
            Loaded += async (sender, e) =>
            {
                var cdn = await App.Gateway.PostAsync<string>(URLs.Live.GetCDNAddress, new { lessonId = LessonInfo.LessonID }).ConfigureAwait(true);
                if (cdn.IsSuccess && cdn.Data is string address)
                {
                    // The true argument runs the script only on the first page load, not again
                    // after a reload.
                    chromium.ExecuteScriptAsyncWhenPageLoaded($"window.load({JsonConvert.ToString(address)});", true);
                }
                else
                {
                    Toast.Show(cdn.Message);
                }
            };
        }

        /// <summary>
        /// 是否为本人主讲的课节（远程授课）
        /// </summary>
        public static async Task<bool> CheckIdentity(string lessonId)
        {
            // The two requests run one after the other. Either failing makes the result false.
            var lesson = await App.Gateway.GetAsync<JObject>(URLs.Course.QueryLessonDetailById + $"?lessonId={lessonId}&showTestings=0&showResources=0").ConfigureAwait(true);
            var user = await App.Gateway.GetAsync<TRTCInfo>(URLs.Live.GetUserSig).ConfigureAwait(true);
            // A missing teacherId gives false. The IDs are compared ordinally, so case matters
            // here.
            return lesson.IsSuccess && user.IsSuccess && lesson.Data?.Value<string>("teacherId") is string teacherId && teacherId == user.Data?.UserId;
        }

        /// <summary>
        /// 是否为该学堂的教务（助教）
        /// </summary>
        public static async Task<bool> CheckEdu(string schoolId)
        {
            var role = await App.Gateway.GetAsync<string>(URLs.Course.QueryIdentityBySchoolId + $"?schoolId={schoolId}").ConfigureAwait(true);
            // The role is matched case-insensitively. A failed request, or any other role, gives
            // false.
            return role.IsSuccess && string.Equals(role.Data, "EDU", StringComparison.OrdinalIgnoreCase);
        }
    }
}
