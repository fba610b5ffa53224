/*
 * Plain data holder with three public string fields and no behavior.
 */
namespace TcIoTCommunicator
{
    public class DevicePushInfos
    {
        public string apns;
        public string fcm;
        public string ba;
    }
}
