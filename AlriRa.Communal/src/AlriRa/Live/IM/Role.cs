/*
 * Roles carried in LiveMessage.Role, with explicit values and 未知 as the zero default.
 */
namespace AlriRa.Live.IM
{
    public enum Role
    {
        未知=0,     
        老师 = 257,
        助教 = 258,
        旁听 = 259,
        学生=260,
        主讲人 = 513,
        与会人 = 514,
        记录人 = 515,
        报告人 = 516
    }
}
