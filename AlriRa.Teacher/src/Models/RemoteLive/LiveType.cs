/*
 * Live content sources; None is zero and so the default value.
 */
namespace AlriRa.Teacher.Models.RemoteLive
{
    public enum LiveType
    {
        None,
        Blank,
        ShareDesktop,
        Camera
    }
}
