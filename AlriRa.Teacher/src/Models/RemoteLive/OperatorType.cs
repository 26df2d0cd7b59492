/*
 * Live-class operations, from hand raising to answer cards; None is zero, the default.
 */
namespace AlriRa.Teacher.Models.RemoteLive
{
    public enum OperatorType
    {
        None,
        Hand,
        SignIn,
        Mic,
        Block,
        MuteSetting,
        StudentList,
        RandomCall,
        ClassRest,
        AnswerCard,
    }
}
