/*
 * Checks how the TIM wrapper types map to and from JSON. It parses a received message array into
 * typed elements and local times, round-trips a LiveMessage through its string conversion, and
 * serializes group parameters. It also drives a batch of group tips through the private native
 * callback and checks the order in which they reach the static GroupTips event. Because that event
 * is static, the handler ignores other groups and is removed in a finally block.
 */
using System.Collections.Concurrent;
using BindingFlags = System.Reflection.BindingFlags;
using AlriRa.Live.Messenger;
using AlriRa.Live.Messenger.Messaging;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.QCloud.TIM.Messaging;

namespace AlriRa.Tests.Communal;

public class TimJsonTests
{
    [Fact]
    public void A_received_message_array_parses_into_typed_elements_and_local_times()
    {
        // The third element's type is expected to become an InvalidElem in place, not to make the
        // whole array fail to parse.
        const string json = """
            [{"message_conv_id":"room1","message_conv_type":2,"message_sender":"u1","message_status":2,
              "message_server_time":1700000000,"message_client_time":0,
              "message_elem_array":[
                {"elem_type":0,"text_elem_content":"hello"},
                {"elem_type":5,"group_tips_elem_group_id":"room1","group_tips_elem_tip_type":2,
                 "group_tips_elem_op_group_memberinfo":{"group_member_info_identifier":"u2"}},
                {"elem_type":9,"video":"x"}]}]
            """;

        var message = json.Parse<System.Collections.ObjectModel.ReadOnlyCollection<Message>>().Single();

        Assert.Equal(ConvType.Group, message.ConvType);
        Assert.Equal(Status.Sent, message.Status);
        // 1700000000 Unix seconds is expected as local time, so the expected value is built the
        // same way and the test passes in any time zone.
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, message.ServerTime);
        // A client time of 0 becomes DateTime.MinValue, not the Unix epoch.
        Assert.Equal(DateTime.MinValue, message.ClientTime);
        Assert.Equal("hello", Assert.IsType<TextElem>(message.Elems[0]).Content);
        var tips = Assert.IsType<GroupTipsElem>(message.Elems[1]);
        Assert.Equal(GroupTipType.Quit, tips.TipType);
        Assert.Equal("u2", tips.OpGroupMemberInfo.Identifier);
        Assert.IsType<InvalidElem>(message.Elems[2]);
    }

    [Fact]
    public void A_live_command_goes_through_Stringify_and_Parse_unchanged()
    {
        var sent = new LiveMessage(Role.老师, OpCode.发起签到, "T", "60", "u1", "u2");

        // The implicit conversion to string serializes the message, and Parse must restore the
        // code, text and every user id.
        string text = sent;
        var received = text.Parse<LiveMessage>();

        Assert.Equal(OpCode.发起签到, received.Code);
        Assert.Equal("60", received.Text);
        Assert.Equal(new[] { "u1", "u2" }, received.UserIDs);
        // Both helpers return null on bad input instead of throwing.
        Assert.Null(((object)null).Stringify());
        Assert.Null("not json".Parse<LiveMessage>());
    }

    [Fact]
    public void Group_parameters_send_custom_group_fields_and_every_member_to_delete()
    {
        var create = new CreateGroupParameter("room1", "class") { CustomInfos = new() { new CustomGroupInfo("k", "v") } };
        var delete = new DeleteGroupMemberParameter("room1", "u1");

        Assert.Contains("\"group_info_custom_string_info_key\":\"k\"", create.Stringify());
        // The single member given becomes a one-element Identifiers array, and UserData stays null
        // when not set.
        Assert.Equal(new[] { "u1" }, delete.Identifiers);
        Assert.Null(delete.UserData);
    }

    [Fact]
    public async Task A_batch_of_group_tips_reaches_GroupTips_in_its_order()
    {
        var order = new ConcurrentQueue<GroupTipType>();
        EventHandler<GroupTipsElem> onTip = (_, e) =>
        {
            if (e.GroupID != "order-room")
                return;
            // A slow join: a quit raised beside it on another pool thread would overtake it.
            if (e.TipType == GroupTipType.Join)
                Thread.Sleep(100);
            order.Enqueue(e.TipType);
        };
        TIManager.GroupTips += onTip;
        try
        {
            // The native SDK's call, with one member's join and quit in one batch.
            typeof(TIManager).GetMethod("GroupTipsEvent_Callback", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[]
            {
                """[{"group_tips_elem_group_id":"order-room","group_tips_elem_tip_type":1},{"group_tips_elem_group_id":"order-room","group_tips_elem_tip_type":2}]""",
                IntPtr.Zero,
            });
            // Delivery is asynchronous, so this polls up to 100 times at 50 ms, about 5 seconds,
            // and then lets the assertion fail instead of hanging.
            for (int i = 0; i < 100 && order.Count < 2; i++)
                await Task.Delay(50);
        }
        finally
        {
            TIManager.GroupTips -= onTip;
        }

        // Join must come first even though its handler sleeps 100 ms, which holds only if the tips
        // are raised one after another.
        Assert.Equal(new[] { GroupTipType.Join, GroupTipType.Quit }, order);
    }
}
