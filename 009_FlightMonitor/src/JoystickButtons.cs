/*
 * Indexes joystick inputs: six axes and a slider first, then eight buttons.
 */
#region
using System.Windows.Controls;
using USAL;
using IcarusControls.WPF;
using System.Windows;
using System.Windows.Threading;
#endregion

namespace FlightMonitor
{
    public enum JoystickButtons
    {
        AxisX=0,
        AxisY=1,
        AxisZ=2,
        AxisRx=3,
        AxisRy=4,
        AxisRz=5,
        Slider=6,
        
        Button1=7,
        Button2=8,
        Button3=9,
        Button4=10,
        Button5=11,
        Button6=12,
        Button7=13,
        Button8=14,
        /// <summary>
        /// None follows Button8 at 15, one past the last button.
        /// </summary>
        None=15,
    }
}
