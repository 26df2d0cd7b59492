// Namespaces that files import while nothing of theirs is used; the declarations keep the
// usings valid.
namespace AlriRa.Student.Models.Message { }
namespace AlriRa.QCloud.TIM.LiveMessaging { }

namespace AlriRa.Student.Models.Preparing {
    /// <summary>
    /// 直播间信息。ChromiumView imports it with `using static`; no member is read.
    /// </summary>
    public static class RoomInfo {
    }
}
