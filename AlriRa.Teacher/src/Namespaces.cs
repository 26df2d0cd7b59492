// Namespaces that files import while nothing of theirs is used (or what they held is now linked
// from the Student under its own namespace); the declarations keep the usings valid.
namespace AlriRa.Extensions { }
namespace AlriRa.Teacher.Communal { }
namespace AlriRa.Teacher.Models.QCloud.COS { }
// Imported by the files linked from the Student.
namespace AlriRa.Student.Net.Http { }
namespace AlriRa.Student.ViewModels.LoginRegister { }
namespace AlriRa.Student.ViewModels.PersonalCenter { }
// Imported by Views/Teaching/TeachingWindow.xaml.cs.
namespace AlriRa.Teacher.Models.Upload { }
namespace AlriRa.Teacher.Services.Upload { }
namespace AlriRa.Teacher.Windows.Messages { }
// Imported by the teaching windows' files.
namespace AlriRa.Communal.Models.Messages { }
namespace AlriRa.Services { }
namespace AlriRa.Teacher.Windows.Sketchpad { }
namespace AlriRa.Net.Http.ContentHandler { }
namespace AlriRa.Net.Http.Exceptions { }
