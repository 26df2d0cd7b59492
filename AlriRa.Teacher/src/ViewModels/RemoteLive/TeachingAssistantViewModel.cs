/*
 * Runs the assistant's view of a class. It enters the room as a non-main member and plays the
 * stream in the window's web page once a LiveStart command arrives. LiveEnd only clears the
 * playing flag, and closing asks for confirmation before leaving the group.
 */
using System;
using System.Windows;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Views.Teaching.Observe;
using AlriRa.Teacher.Views.Teaching.Remotely;
using Newtonsoft.Json;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 助教：观看直播（播放页），管理聊天、禁言与屏蔽。
    /// </summary>
    public sealed class TeachingAssistantViewModel : LiveRoomViewModel
    {
        private bool isShowLive;
        /// <summary>
        /// 是否在播放直播（开始直播时播放，下课或播放出错时停止）
        /// </summary>
        public bool IsShowLive
        {
            get { return isShowLive; }
            set
            {
                if (isShowLive == value) return;
                isShowLive = value;
                OnPropertyChanged(nameof(IsShowLive));
            }
        }

        public async void Loaded(Window win, LessonInfo lessonInfo)
        {
            await EnterAsync(win, lessonInfo, false).ConfigureAwait(true);
            // A LiveStart received while EnterAsync was still loading set the flag, so playback
            // starts here once CDNAddress is known.
            if (IsShowLive)
            {
                Play();
            }
        }

        /// <summary>
        /// 关闭前确认
        /// </summary>
        /// <returns>是否关闭</returns>
        public bool CloseWindow()
        {
            var msg = new MsgWindow(MsgType.Info, "是否退出助教教室？") { Owner = Window };
            msg.ShowDialog();
            if (msg.IsOk)
            {
                // Leave runs only on confirmation. Cancelling keeps the room joined.
                Leave();
            }
            return msg.IsOk;
        }

        protected override void OnCommand(LiveMessage message, StudentInfo sender)
        {
            if (message?.Code == CmdType.LiveStart)
            {
                IsShowLive = true;
                // 播放地址在进入直播间时取得；之前收到的（群公告）由 Loaded 播放。
                if (CDNAddress is not null)
                {
                    Play();
                }
            }
            else if (message?.Code == CmdType.LiveEnd)
            {
                IsShowLive = false;
            }
        }

        private void Play()
        {
            (Window as TeachingAssistantWindow)?.ExecuteScriptAsyncWhenPageLoaded($"window.load({JsonConvert.ToString(CDNAddress)});");
        }
    }
}
