/*
 * A plain property bag for one student's answer: the chosen options and who chose them, with no
 * logic.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 学生提交的答案，老师端读取同样的 JSON。
    /// </summary>
    public sealed class AnswerDetail {
        public string[] SelectedAnswers { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }
    }
}
