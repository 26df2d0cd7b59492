/*
 * Message categories, each carrying a Chinese display label in a Description attribute that code
 * can read by reflection.
 */
using System.ComponentModel;

namespace AlriRa.Teacher.Models.Messages
{
    public enum MessageType
    {
        [Description("上课助手")]
        ClassAssistant,

        [Description("学生动态")]
        StudentStatus,

        [Description("课程检测")]
        CourseTest,

        [Description("学堂动态")]
        SchoolDynamic,

        [Description("系统消息")]
        SystemMsg
    }
}
