/*
 * Participant roles in two ranges, 257–260 and 513–514; Member aliases 260.
 */
namespace AlriRa.Live.Messenger
{
    public enum Role
    {
        未知 = 0,
        老师 = 257,
        助教 = 258,
        旁听 = 259,
        学生 = 260,
        Member = 学生,
        主持人 = 513,
        参与人 = 514
    }
}
