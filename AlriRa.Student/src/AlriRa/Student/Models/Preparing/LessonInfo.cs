namespace AlriRa.Student.Models.Preparing {
    /// <summary>
    /// 课节信息：课程页打开课节时传来，课节详情补上直播类型。
    /// </summary>
    public sealed class LessonInfo {
        public string LessonId { get; set; }

        public string LessonName { get; set; }

        /// <summary>
        /// 0 为直播课；ChromiumView opens only those.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 1 为小班课。
        /// </summary>
        public int LiveType { get; set; }
    }
}
