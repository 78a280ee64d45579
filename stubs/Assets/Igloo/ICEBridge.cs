// Stand-in for ICE.ICEBridge (Igloo Core Engine bridge): the connection to the Igloo engine, absent here.
namespace ICE
{
    public class ICEBridge
    {
        public static ICEBridge Instance => null;
    }
}
