using AlriRa.Live.Messenger;
using AlriRa.Live.Messenger.Grouping;
using AlriRa.Live.Messenger.Messaging;
using AlriRa.Student.Models.Lessoning;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriRa.Tests.Student;

/// <summary>
/// The live lesson's messages as the Student's view models build and read them (the Student
/// assembly itself is not loaded: its integrity check runs at module load).
/// </summary>
public class LiveProtocolTests
{
    [Fact]
    public void A_submitted_answer_goes_out_as_the_answer_card_submission_the_teacher_reads()
    {
        var detail = new AnswerDetail { SelectedAnswers = new[] { "A", "C" }, UserId = "u1", UserName = "小明" };

        // AnswerCardViewModel.Submit through LiveMessenger.SendCommandAsync.
        JObject wire = JObject.Parse(new LiveMessage(Role.Member, OpCode.Trtc_S_Question_Submit, "小明", detail.Stringify(Formatting.None)).Stringify());
        var read = JsonConvert.DeserializeObject<AnswerDetail>((string)wire["text"]);

        Assert.Equal((int)OpCode.提交答题卡, (int)wire["code"]);
        Assert.Equal((int)Role.学生, (int)wire["role"]);
        Assert.Equal(new[] { "A", "C" }, read.SelectedAnswers);
        Assert.Equal(("u1", "小明"), (read.UserId, read.UserName));
    }

    [Fact]
    public void A_teachers_answer_card_reaches_the_case_that_opens_the_card()
    {
        string json = $$"""{"role":257,"type":2,"code":{{(int)OpCode.发送答题卡}},"text":"{\"answerTime\":90,\"questionType\":2,\"optionCount\":4}"}""";

        LiveMessage message = json.Parse<LiveMessage>();
        AnswerInfo info = message.Parse<AnswerInfo>();

        Assert.Equal(OpCode.客户端开启抢答, message.Code);
        Assert.Equal((90, 2, 4), (info.answerTime, info.questionType, info.optionCount));
    }

    [Fact]
    public void A_control_notice_with_the_all_mute_policy_mutes_and_a_classmates_sign_in_opens_no_sign_in()
    {
        LiveMessage notice = $$"""{"code":{{(int)OpCode.管控}},"text":"{\"policy\":5}"}""".Parse<LiveMessage>();
        LiveMessage classmate = $$"""{"role":260,"code":{{(int)OpCode.签到}}}""".Parse<LiveMessage>();

        Assert.Equal(OpCode.通知, notice.Code);
        Assert.True(notice.Parse<Notification>().Policy.HasFlag(Policy.Mute));
        // LiveWindowViewModel opens the sign-in window on the teacher's start, not on a sign-in.
        Assert.NotEqual(OpCode.发起签到, classmate.Code);
        Assert.Equal(OpCode.客户端签到, classmate.Code);
    }
}
