/*
 * Declares RefreshTick, a callback that takes no arguments and returns nothing.
 */
using USAL;
using System.Windows;

namespace FlightMonitor
{
    public delegate void RefreshTick();
}
