/*
 * Three plain student shapes: a general record, a list wrapper for arrived students, and a sign-up
 * record whose fields carry a Student prefix. None of them notifies changes.
 */
using System.Collections.Generic;

namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 学生
    /// </summary>
    public sealed class StudentInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// 已到学生（Live.GetStudentList）
    /// </summary>
    public sealed class StudentArrived
    {
        public List<StudentInfo> ArrivedList { get; set; }
    }

    /// <summary>
    /// 课节的报名学生（Students.QueryStudentByLessonId）
    /// </summary>
    public sealed class SignUpStudents
    {
        public string StudentId { get; set; }

        public string StudentName { get; set; }

        public string StudentFaceAddress { get; set; }
    }
}
