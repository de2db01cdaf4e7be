/*
 * Pairs a received datagram's bytes with the endpoint it came from.
 */
using System.Net;

namespace TinyNet
{
    public class Datagram
    {
        public Buffer buffer;
        public IPEndPoint ip;
    }
}
