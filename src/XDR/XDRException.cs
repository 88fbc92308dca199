/*
 * Exception subtype that only passes its message to the base Exception.
 */
using System;

namespace XDR
{
    public class XDRException : Exception
    {
        public XDRException(string msg) : base(msg)
        {
        }
    }
}
