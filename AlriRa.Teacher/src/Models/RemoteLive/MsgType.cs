/*
 * Remote-live message kinds: network and device errors, warnings, info, mic close.
 */
namespace AlriRa.Teacher.Models.RemoteLive
{
    public enum MsgType
    {
        NetWorkError,
        DeviceError,
        Warn,
        Info,
        CloseMic
    }
}
