/*
 * Command states, target controls and callback shapes for changing a control's state and
 * acknowledging the change.
 */
#region
#endregion

namespace FlightMonitor
{
    public delegate bool ChangeControlState(ControlState state);

    /// <summary>
    /// Reports which control was addressed and whether the change was acknowledged.
    /// </summary>
    public delegate void ChangeControlStateACK(Controls control, bool ack);

    public enum ControlState
    {
        Start=0,
        Stop=1,
        Resume=2,
        Pause=3,
        Enable=4,
        Disable=5
    }

    public enum Controls
    {
        VideoCature=0,
        PFD=1,
        Map=2,
        Joystick=3
    }
}
