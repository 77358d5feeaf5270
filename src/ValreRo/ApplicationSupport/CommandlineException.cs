/*
 * Exception raised for command-line parsing errors, carrying only a message.
 */
using System;

namespace ValreRo.ApplicationSupport
{
    public class CommandlineException : Exception
    {
        public CommandlineException( string msg ) : base( msg )
        {
        }
    }
}
