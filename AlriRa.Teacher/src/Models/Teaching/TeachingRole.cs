namespace AlriRa.Teacher.Models.Teaching
{
    /// <summary>
    /// 授课方式（<see cref="LessonInfo.Type"/>）
    /// </summary>
    public enum TeachingRole
    {
        /// <summary>
        /// 远程授课：本人的课、助教或旁听
        /// </summary>
        Self,

        /// <summary>
        /// 面授（教室内授课）
        /// </summary>
        Teacher,
    }
}
