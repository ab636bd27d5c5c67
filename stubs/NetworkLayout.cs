// Stand-in for the host program's NetworkLayout library: a node of the lighting network, known by its address.
namespace NetworkLayout
{
    public class NetworkNode
    {
        public int Address { get; set; }
    }
}
