// PLACEHOLDERS until issue 10 brings Views/Teaching into the build: ChromiumView's "open teaching
// window" command (OnTeachingAsync) names these four windows. Each is only an empty TeachingWindow
// for the lesson; the real ones (Views/Teaching/Remotely, Observe, Directly) wait for
// RemotelyViewModel, TeachingAssistantViewModel, ObserveWindow and their XAML. Delete this file,
// and its line in AlriRa.Teacher.csproj, when they land.
using System.Threading.Tasks;
using AlriRa.Teacher.Models.Teaching;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public sealed class RemotelyWindow : TeachingWindow
    {
        public RemotelyWindow(LessonInfo lessonInfo) : base(lessonInfo) { }
    }
}

namespace AlriRa.Teacher.Views.Teaching.Observe
{
    public sealed class TeachingAssistantWindow : TeachingWindow
    {
        public TeachingAssistantWindow(LessonInfo lessonInfo) : base(lessonInfo) { }
    }

    public sealed class ObserveWindow : TeachingWindow
    {
        public ObserveWindow(LessonInfo lessonInfo) : base(lessonInfo) { }

        public static Task<bool> CheckIdentity(string lessonId) => Task.FromResult(false);

        public static Task<bool> CheckEdu(string schoolId) => Task.FromResult(false);
    }
}

namespace AlriRa.Teacher.Views.Teaching.Directly
{
    public sealed class DirectlyWindow : TeachingWindow
    {
        public DirectlyWindow(LessonInfo lessonInfo) : base(lessonInfo) { }
    }
}
