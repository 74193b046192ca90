// Stand-in for the JoystickInterface (DirectInput) joystick library: the members the flight monitor
// calls. There is no DirectInput here, so no joystick is found and none can be acquired; reading the
// state without one fails, as with an unplugged device.
using System;

namespace JoystickInterface
{
    public class Joystick
    {
        private string acquired;

        public int AxisA { get; private set; }
        public int AxisB { get; private set; }
        public int AxisC { get; private set; }
        public int AxisD { get; private set; }
        public int AxisE { get; private set; }
        public int AxisF { get; private set; }
        public int Slider { get; private set; }
        public bool[] Buttons { get; private set; }

        public Joystick()
        {
            Buttons = new bool[8];
        }

        /// <summary>Names of the attached joysticks.</summary>
        public string[] FindJoysticks()
        {
            return new string[0];
        }

        public bool AcquireJoystick(string name)
        {
            acquired = Array.IndexOf(FindJoysticks(), name) >= 0 ? name : null;
            return acquired != null;
        }

        public void UpdateStatus()
        {
            if (acquired == null)
                throw new InvalidOperationException("No joystick acquired");
        }
    }
}
