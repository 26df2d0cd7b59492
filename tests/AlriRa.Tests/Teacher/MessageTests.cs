/*
 * Checks how the Teacher's notice pages turn IM messages into MessageDataModel entries. Received
 * builds a Message through its own JSON mapping, Fill sorts a batch into one page's
 * MessageInfoModel, and Read converts a single notice for a given MessageType. The expectations
 * cover which notices a page takes, their order, the unread count, the key text, and the button
 * text and jump target.
 */
using AlriRa.QCloud.TIM.Messaging;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.ViewModels.Messages;
using Newtonsoft.Json;

namespace AlriRa.Tests.Teacher;

public class MessageTests
{
    /// <summary>
    /// Serialising a dictionary and deserialising it as Message fills the model through the JSON
    /// names the IM payload uses. The text element holds the notice JSON.
    /// </summary>
    private static Message Received(ulong id, long serverTime, bool isRead, string text) =>
        JsonConvert.DeserializeObject<Message>(JsonConvert.SerializeObject(new Dictionary<string, object>
        {
            ["message_unique_id"] = id,
            ["message_conv_id"] = "notice",
            ["message_conv_type"] = 1,
            ["message_server_time"] = serverTime,
            ["message_is_read"] = isRead,
            ["message_elem_array"] = new[] { new Dictionary<string, object> { ["elem_type"] = 0, ["text_elem_content"] = text } },
        }));

    [Fact]
    public void A_page_takes_its_own_kind_of_notice_newest_first_and_counts_the_unread()
    {
        // Notice 1 gives msgType as a number and notice 2 as the enum name, yet both land on the
        // student page. Notice 3 and the plain text of 4 appear on neither page filled below.
        var received = new[]
        {
            Received(1, 1_700_000_000, true, """{"msgType":1,"content":"张三报名了课程","data":{"type":"5","studentId":"s1","courseId":"c1","courseName":"数学"}}"""),
            Received(2, 1_700_000_600, false, """{"msgType":"StudentStatus","content":"李四报名了课程","data":{"type":"1","studentId":"s2","courseId":"c1","courseName":"数学"}}"""),
            Received(3, 1_700_000_300, false, """{"msgType":3,"content":"学堂有新动态","data":{"type":"0","schoolId":"x"}}"""),
            Received(4, 1_700_000_900, false, "你好"),
        };
        var students = new MessageInfoModel();
        var system = new MessageInfoModel();

        MessageViewModel.Fill(students, MessageViewModel.GetMessageType(0), received);
        MessageViewModel.Fill(system, MessageViewModel.GetMessageType(2), received);

        // Newest first: notice 2 was sent 600 s after notice 1. Notice 4, though newest, is plain
        // text and absent.
        Assert.Equal(new[] { "s2", "s1" }, students.MsgList.Select(message => message.StudentId));
        MessageDataModel latest = students.MsgList[0];
        Assert.Equal(("李四报名了课程", "数学", "c1", "1", MessageType.StudentStatus), (latest.Content, latest.KeyText, latest.CourseId, latest.Type, latest.MsgType));
        Assert.Equal("报名验证 >>", students.MsgList[1].BtnText);
        // The older entry is ten minutes from the one above it, so it shares that entry's date.
        Assert.True(students.MsgList[1].IsSamePreviousDate);
        Assert.Same(latest, students.LastMsg);
        // Only notice 2 counts, since notice 1 arrived with message_is_read true.
        Assert.Equal("1", students.UnReadCount);
        Assert.Equal(new ulong[] { 2, 1 }, students.IdList);
        Assert.False(students.IsNullMessage);
        // No system notice arrived: the page is empty and shows no unread mark.
        Assert.Empty(system.MsgList);
        Assert.True(system.IsNullMessage);
        Assert.False(system.HasUnreadMsg);
    }

    [Fact]
    public void A_system_notice_keeps_its_school()
    {
        var notice = Received(5, 1_700_000_000, false, """{"msgType":4,"content":"学堂审核未通过","data":{"type":"1","schoolId":"sch1","schoolName":"阳光学堂","reason":"资料不全"}}""");

        MessageDataModel model = MessageViewModel.Read(notice, MessageType.SystemMsg);

        // For a system notice, KeyText takes schoolName, where a student notice takes courseName.
        Assert.Equal(("sch1", "阳光学堂"), (model.SchoolId, model.KeyText));
    }

    [Fact]
    public void The_enter_school_and_view_sign_ups_notices_name_the_page_they_jump_to()
    {
        // With $$$ only triple braces interpolate, so the JSON's own braces stay literal.
        MessageDataModel Read(int msgType, string type) =>
            MessageViewModel.Read(Received(6, 1_700_000_000, false, $$$"""{"msgType":{{{msgType}}},"content":"c","data":{"type":"{{{type}}}","schoolId":"x","courseId":"c1"}}"""), (MessageType)msgType);

        MessageDataModel school = Read(3, "0"), signUps = Read(1, "1");

        Assert.Equal(("进入学堂 >>", true, Features.School), (school.BtnText, school.NeedJump, school.JumpTo));
        Assert.Equal(("查看报名 >>", true, Features.Curriculum), (signUps.BtnText, signUps.NeedJump, signUps.JumpTo));
        // "报名验证 >>" and "立即查看 >>" open the popup.
        Assert.False(Read(1, "5").NeedJump);
        Assert.False(Read(3, "2").NeedJump);
    }
}
