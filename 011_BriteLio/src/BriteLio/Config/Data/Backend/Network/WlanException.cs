/*
 * Exception thrown by Wlan when an nmcli or shell command fails or prints unexpected output.
 */
using System;

namespace BriteLio.Config.Data.Backend.Network
{
    public class WlanException : Exception
    {
        public WlanException() : base()
        {
        }
        public WlanException(string message) : base(message)
        {
        }
    }
}
