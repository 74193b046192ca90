/*
 * Exception carrying only a message, thrown by the flight plan XML parsing code.
 */
using System;

namespace FlightPlan
{
    public class XMLFPException : Exception
    {
        public XMLFPException(string s)
            : base(s)
        {
        }
    }
}
