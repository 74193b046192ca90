/*
 * Declares a window base type that exposes four ChangeControlState events, one each for the
 * joystick, map, PFD and video controls.
 */
using System.Windows;

namespace FlightMonitor
{
    public class BaseWindows : Window
    {
        public event ChangeControlState ChangeJoystckState;

        public event ChangeControlState ChangeMapState;

        public event ChangeControlState ChangePFDState;

        public event ChangeControlState ChangeVideoState;
    }

}
