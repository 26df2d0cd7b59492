/*
 * A course member exposed through ILiveMember as four settable properties, with no logic of its
 * own.
 */
using AlriRa.Live.Messenger;
using AlriRa.Live.Messenger.Grouping;

namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 课节的成员，由课程服务查询，交给直播间成员列表。
    /// </summary>
    public sealed class PersonMember : ILiveMember {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Avatar { get; set; }

        public Role Role { get; set; }
    }
}
