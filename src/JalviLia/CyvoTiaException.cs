/*
 * An exception type that carries only a caller-supplied message.
 */
using System;

namespace JalviLia
{
    public class CyvoTiaException : Exception
    {
        public CyvoTiaException(string msg) : base(msg) { }
    }
}
