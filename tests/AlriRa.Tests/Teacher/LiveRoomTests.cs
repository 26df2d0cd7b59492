/*
 * Drives the Teacher's live-room IM handling without the native SDK. Each test sets the room id,
 * attaches handlers to LiveIMManager's static events and calls Create. It then pushes hand-built
 * JSON through TIManager's non-public callbacks by reflection, polls with Until, and calls Release
 * and detaches in a finally block before asserting on what was queued. One item per test comes
 * from room2 and must be dropped.
 */
using System.Collections.Concurrent;
using BindingFlags = System.Reflection.BindingFlags;
using AlriRa.QCloud.TIM;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.ViewModels.RemoteLive;
using Newtonsoft.Json;

namespace AlriRa.Tests.Teacher;

/// <summary>
/// The remote class's IM traffic as the Teacher's LiveIMManager reads it. The native IM SDK is
/// absent: the tests hand TIManager's native callbacks the JSON the SDK delivers. The view models
/// fed by these events (the sign-in list, the answer statistics) derive from ViewModelBase, whose
/// dispatcher is WPF's, so they do not run here.
/// </summary>
public class LiveRoomTests
{
    /// <summary>
    /// Looks the callback up by name among TIManager's non-public static methods and invokes it
    /// with the serialised JSON and IntPtr.Zero. A wrong name makes GetMethod return null, and the
    /// Invoke then throws, failing the test.
    /// </summary>
    private static void Native(string callback, object json) =>
        typeof(TIManager).GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { JsonConvert.SerializeObject(json), IntPtr.Zero });

    /// <summary>A group message whose text is a LiveMessage, serialised as LiveIMManager.SendMsgAsync does.</summary>
    private static object GroupMessage(string room, string sender, string name, LiveMessage message) => new[]
    {
        new Dictionary<string, object>
        {
            // The payload is an array holding one message. The fixed server time is what the chat
            // assertion converts back to HH:mm:ss, and the face URL is the nick name plus .png, so
            // 小明 is expected with 小明.png.
            ["message_conv_id"] = room,
            ["message_conv_type"] = (int)ConvType.Group,
            ["message_server_time"] = 1_700_000_000,
            ["message_sender_profile"] = new Dictionary<string, object> { ["user_profile_identifier"] = sender, ["user_profile_nick_name"] = name, ["user_profile_face_url"] = name + ".png" },
            ["message_elem_array"] = new[] { new Dictionary<string, object> { ["elem_type"] = 0, ["text_elem_content"] = JsonConvert.SerializeObject(message) } },
        },
    };

    private static async Task Until(Func<bool> done)
    {
        // Polls at most 100 times, 50 ms apart, so about five seconds. If the counts never match,
        // it returns anyway, and the assertions afterwards report what did arrive.
        for (int i = 0; i < 100 && !done(); i++)
        {
            await Task.Delay(50);
        }
        // Late strays (another room's message) would arrive within this time.
        await Task.Delay(200);
    }

    [Fact]
    public async Task Students_sign_ins_answers_and_chat_of_this_room_reach_the_teacher_with_their_senders()
    {
        DataManager.Instance.roomId = "room1";
        // Concurrent queues, since the handlers may be raised off the test's thread while Until
        // reads the counts.
        var commands = new ConcurrentQueue<Tuple<LiveMessage, StudentInfo>>();
        var chat = new ConcurrentQueue<Tuple<LiveMessage, MemberInfo>>();
        EventHandler<Tuple<LiveMessage, StudentInfo>> onCommand = (_, e) => commands.Enqueue(e);
        EventHandler<Tuple<LiveMessage, MemberInfo>> onChat = (_, e) => chat.Enqueue(e);
        // Handlers are attached before Create so nothing raised once the manager runs is missed.
        // The events are static, which is why the finally block must detach them.
        LiveIMManager.RecvCmdMsgEvent += onCommand;
        LiveIMManager.RecvNewMsgEvent += onChat;
        LiveIMManager.Create(isJoin: true);
        try
        {
            // Type 2 messages are expected on RecvCmdMsgEvent with the sender as a StudentInfo,
            // and Type 1 on RecvNewMsgEvent with a MemberInfo. Code 41 carries a serialised
            // AnswerDetail as its text.
            Native("RecvNewMsg_Callback", GroupMessage("room1", "s1", "小明", new LiveMessage { Type = 2, Code = (byte)InsType.SignedIn }));
            Native("RecvNewMsg_Callback", GroupMessage("room1", "s2", "小红", new LiveMessage { Type = 2, Code = 41, Text = JsonConvert.SerializeObject(new AnswerDetail { SelectedAnswers = new[] { "A", "C" } }) }));
            // Same sign-in but in room2 while roomId is room1, so it must reach neither handler.
            Native("RecvNewMsg_Callback", GroupMessage("room2", "s3", "小刚", new LiveMessage { Type = 2, Code = (byte)InsType.SignedIn }));
            Native("RecvNewMsg_Callback", GroupMessage("room1", "s1", "小明", new LiveMessage { Type = 1, Name = "小明", Text = "老师好" }));
            await Until(() => commands.Count == 2 && chat.Count == 1);
        }
        finally
        {
            // Release and the detaching run even if a callback throws, so no handler of this test
            // stays on the static events for the next one.
            LiveIMManager.Release();
            LiveIMManager.RecvCmdMsgEvent -= onCommand;
            LiveIMManager.RecvNewMsgEvent -= onChat;
        }

        // SignInViewModel moves the sender to the signed-in list on this code.
        var signIn = Assert.Single(commands, c => c.Item1.Code == (byte)InsType.SignedIn);
        Assert.Equal(("s1", "小明", "小明.png"), (signIn.Item2.Id, signIn.Item2.Name, signIn.Item2.ImageUrl));
        // AnswerCardViewModel reads code 41's text as the answer and takes the sender as the student.
        var answer = Assert.Single(commands, c => c.Item1.Code == 41);
        Assert.Equal("s2", answer.Item2.Id);
        // Deserialize reverses the JsonConvert serialisation done when the message was built,
        // giving back both selected answers.
        Assert.Equal(new[] { "A", "C" }, LiveIMManager.Deserialize<AnswerDetail>(answer.Item1.Text).SelectedAnswers);
        MemberInfo said = Assert.Single(chat).Item2;
        Assert.Equal(("s1", "小明", "老师好"), (said.MemberId, said.MemberName, said.Message));
        // The expected value is computed the same way, as local clock time, so the test holds in
        // any time zone.
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1_700_000_000).LocalDateTime.ToString("HH:mm:ss"), said.SendTime);
        Assert.DoesNotContain(commands, c => c.Item2.Id == "s3");
    }

    [Fact]
    public async Task Members_joining_and_leaving_this_room_are_added_to_and_removed_from_the_member_list()
    {
        DataManager.Instance.roomId = "room1";
        var added = new ConcurrentQueue<MemberInfo>();
        var removed = new ConcurrentQueue<string>();
        EventHandler<MemberInfo> onAdd = (_, e) => added.Enqueue(e);
        EventHandler<string> onRemove = (_, e) => removed.Enqueue(e);
        LiveIMManager.AddMemberEvent += onAdd;
        LiveIMManager.RemoveMemberEvent += onRemove;
        LiveIMManager.Create(isJoin: true);
        try
        {
            // Tip type 1 is expected to raise AddMemberEvent with the id plus the nick name and
            // face URL from op_user_info. Type 2 raises RemoveMemberEvent with the id alone, and
            // the room2 join must raise nothing.
            Native("GroupTipsEvent_Callback", new[]
            {
                new Dictionary<string, object> { ["group_tips_elem_group_id"] = "room1", ["group_tips_elem_tip_type"] = 1, ["group_tips_elem_op_group_memberinfo"] = new { group_member_info_identifier = "s1" }, ["group_tips_elem_op_user_info"] = new { user_profile_nick_name = "小明", user_profile_face_url = "a.png" } },
                new Dictionary<string, object> { ["group_tips_elem_group_id"] = "room1", ["group_tips_elem_tip_type"] = 2, ["group_tips_elem_op_group_memberinfo"] = new { group_member_info_identifier = "s2" } },
                new Dictionary<string, object> { ["group_tips_elem_group_id"] = "room2", ["group_tips_elem_tip_type"] = 1, ["group_tips_elem_op_group_memberinfo"] = new { group_member_info_identifier = "s3" } },
            });
            await Until(() => added.Count == 1 && removed.Count == 1);
        }
        finally
        {
            LiveIMManager.Release();
            LiveIMManager.AddMemberEvent -= onAdd;
            LiveIMManager.RemoveMemberEvent -= onRemove;
        }

        MemberInfo member = Assert.Single(added);
        Assert.Equal(("s1", "小明", "a.png"), (member.MemberId, member.MemberName, member.ImageAddress));
        Assert.Equal("s2", Assert.Single(removed));
    }
}
