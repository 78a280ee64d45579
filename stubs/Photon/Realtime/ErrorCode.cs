// Stand-in for Photon.Realtime.ErrorCode (Photon Realtime): operation error codes.
namespace Photon.Realtime
{
    public static class ErrorCode
    {
        public const short GameDoesNotExist = 32758;
        public const short NoRandomMatchFound = 32760;
        public const short JoinFailedFoundInactiveJoiner = 32749;
    }
}
