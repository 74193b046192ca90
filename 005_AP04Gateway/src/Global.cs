/*
 * Degree-to-radian factor; 90 degrees times it gives pi/2.
 */
using System;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace AP04_Gateway
{
    static class Global
    {
        public const double DEG_TO_RAD = Math.PI / 180.0;
    }
}
