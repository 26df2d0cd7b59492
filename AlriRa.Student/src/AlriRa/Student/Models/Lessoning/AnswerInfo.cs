namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 老师发起的答题卡：作答秒数、题型（0 判断，1 单选，2 多选）和选项个数。
    /// </summary>
    public sealed class AnswerInfo {
        public int answerTime { get; set; }

        public int questionType { get; set; }

        public int optionCount { get; set; }
    }
}
