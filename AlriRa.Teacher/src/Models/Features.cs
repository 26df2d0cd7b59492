using System;

namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// Each value is a distinct power of two so features combine with bitwise OR; a new member
    /// needs the next power, 64.
    /// </summary>
    [Flags]
    public enum Features
    {
        /// <summary>
        /// 日程
        /// </summary>
        Calendar = 1,

        /// <summary>
        /// 课程
        /// </summary>
        Curriculum = 2,

        /// <summary>
        /// 考试
        /// </summary>
        Examination = 4,

        /// <summary>
        /// 资料
        /// </summary>
        Material = 8,

        /// <summary>
        /// 消息
        /// </summary>
        Message = 16,

        /// <summary>
        /// 学堂功能
        /// </summary>
        School = 32,
    }
}
