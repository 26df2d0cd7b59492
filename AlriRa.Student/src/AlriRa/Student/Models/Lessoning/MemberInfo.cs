/*
 * A plain property bag for one room member's id, name and image address, with no logic.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 直播间的一位成员（如授课老师）。
    /// </summary>
    public sealed class MemberInfo {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }
    }
}
