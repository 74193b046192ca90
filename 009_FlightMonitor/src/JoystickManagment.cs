/*
 * Turns live joystick axes into surface deflection commands and publishes them through the shared
 * ExchangeArea. EnableControl loads the device and the axis mapping for throttle, rudder, elevator
 * and aileron from ProgramSettings and marks the joystick available. A thread-pool Timer then
 * calls Tick every 250 ms after a 1 s delay. The timer is started by StartControl or by a VAS
 * state change to Ele, SemSen, Awa, Ali or Man, and disposed when the state leaves that set.
 * Joystick health is reported as Alarms.Joystick status 100 or 199.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using IcarusControls.WPF;
using VirtualAutopilotInterface;
using JoystickInterface;
using System.Windows;


namespace FlightMonitor
{
    public class JoystickManagment
    {
        private ExchangeArea area;
        private Xmlconfig settings;
        private Timer timer;
        private SetTrimmerSurfCont trimmer;
        /// <summary>
        /// One instance is refilled and published on every tick.
        /// </summary>
        private SetDeflecSurfCont deflection;
        /// <summary>
        /// Maps each control surface to the axis name read from settings; GetButtonValue resolves
        /// these names on every tick.
        /// </summary>
        private Dictionary<ControlSurface, string> buttons;
        private PropertyInfo[] buttonsInfo;
        private JoystickInterface.Joystick device;
        /// <summary>
        /// Set only after LoadSettings succeeds. StartControl and OnVasStateChange create a timer
        /// only while it is true, and Tick clears it on any failure.
        /// </summary>
        private bool isAvailable = false;
        private VasStateType actualState;

        public JoystickManagment()
        {
            this.buttons = new Dictionary<ControlSurface, string>();
            this.area = ExchangeArea.GetInstance();
            // Subscribed here, so VAS state changes can start or stop polling from construction
            // on.
            this.area.ChangeVasState += new EventHandler(OnVasStateChange);
            this.device = new JoystickInterface.Joystick();
            Type type = typeof(JoystickInterface.Joystick);
            this.buttonsInfo = type.GetProperties();
            this.deflection = new SetDeflecSurfCont();
        }

        /// <summary>
        /// Runs on a thread-pool timer every 250 ms. Any exception, including a missing mapping or
        /// an unknown axis name, marks the device unavailable, ends polling and raises the joystick
        /// alarm (199).
        /// </summary>
        private void Tick(Object sender)
        {
            try
            {
                
                this.device.UpdateStatus();
                // Aileron, elevator and rudder are centred by subtracting 32768, e.g. raw 0 gives
                // -32768, 32768 gives 0 and 65535 gives 32767. Throttle is sent uncentred.
                deflection.AileronServoDeflec = (int)GetButtonValue(buttons[ControlSurface.Aileron])-32768;
                deflection.ThrottleServoDeflec = (int)GetButtonValue(buttons[ControlSurface.Throttle]);
                deflection.ElevatorServoDeflec = (int)GetButtonValue(buttons[ControlSurface.Elevator]) - 32768;
                deflection.RuderServoDeflec = (int)GetButtonValue(buttons[ControlSurface.Ruder]) - 32768;
                area.PublishVariable(VariableList.deflectionSurfaceControl, deflection);
                
            }
            catch (Exception)
            {
                isAvailable = false;
                timer.Dispose();
                this.area.UpdateComponentStatus(Alarms.Joystick, 199);
            }
        }

        /// <summary>
        /// This must succeed before StartControl can create a timer. LoadSettings fills the buttons
        /// dictionary with Add, so a second call throws on the duplicate keys and is reported as
        /// 199 with false.
        /// </summary>
        public bool EnableControl()
        {
            try
            {
                this.LoadSettings();
                this.isAvailable = true;
                this.area.UpdateComponentStatus(Alarms.Joystick, 100);
                return true;
            }
            catch
            {
                this.area.UpdateComponentStatus(Alarms.Joystick, 199);
                return false;
            }
        }

        public bool DisableControl()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the timer only when the joystick is available, but reports status 100 and
        /// returns true either way.
        /// </summary>
        public bool StartControl()
        {
            try
            {
                if (this.isAvailable)
                    this.timer = new Timer(new TimerCallback(Tick), null, 1000, 250);
                this.area.UpdateComponentStatus(Alarms.Joystick, 100);
                return true;
            }
            catch
            {
                LogTerminal.NewMessage("Error to start Joystick");
                this.area.UpdateComponentStatus(Alarms.Joystick, 199);
                return false;
            }
        }

        /// <summary>
        /// Returns false, through the caught exception, when no timer has been created.
        /// </summary>
        public bool StopControl()
        {
            try
            {
                this.timer.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The device and surface mappings are read from the JoystickConfigurations keys; any
        /// failure propagates to EnableControl.
        /// </summary>
        public void LoadSettings()
        {
            this.device.FindJoysticks();
            this.device.AcquireJoystick(area.ProgramSettings.Settings["JoystickConfigurations/Device"].Value);
            this.buttons.Add(ControlSurface.Throttle, area.ProgramSettings.Settings["JoystickConfigurations/Throttle"].Value);
            this.buttons.Add(ControlSurface.Ruder, area.ProgramSettings.Settings["JoystickConfigurations/Ruder"].Value);
            this.buttons.Add(ControlSurface.Elevator, area.ProgramSettings.Settings["JoystickConfigurations/Elevator"].Value);
            this.buttons.Add(ControlSurface.Aileron, area.ProgramSettings.Settings["JoystickConfigurations/Aileron"].Value);
        }

        /// <summary>
        /// Returns the current reading of the named axis, boxed as int. Button1 to Button8 yield 0.
        /// Any other name, including None, throws, which Tick turns into the 199 alarm.
        /// </summary>
        private object GetButtonValue(string button)
        {
            int value = 0;
            switch (button)
            {
                case "AxisX":
                    value = this.device.AxisA;
                    break;
                case "AxisY":
                    value = this.device.AxisB;
                    break;
                case "AxisZ":
                    value = this.device.AxisC;
                    break;
                case "AxisRx":
                    value = this.device.AxisD;
                    break;
                case "AxisRy":
                    value = this.device.AxisE;
                    break;
                case "AxisRz":
                    value = this.device.AxisF;
                    break;
                case "Slider":
                    value = this.device.Slider;
                    break;
                case "Button1":
                    break;
                case "Button2":
                    break;
                case "Button3":
                    break;
                case "Button4":
                    break;
                case "Button5":
                    break;
                case "Button6":
                    break;
                case "Button7":
                    break;
                case "Button8":
                    break;
                default:
                    throw new Exception("Wrong Joystic Configuration");

            }
            return value;

        }

        /// <summary>
        /// Polling runs only in the Ele, SemSen, Awa, Ali and Man states, and the null check keeps
        /// it to a single timer. In any other state the timer is disposed and cleared so a later
        /// state can create a new one.
        /// </summary>
        public void OnVasStateChange(object sender, EventArgs e)
        {
            VasStateArgs newState = e as VasStateArgs;
            actualState = newState.vasState;

            if (actualState == VasStateType.Ele || actualState == VasStateType.SemSen ||
                    actualState == VasStateType.Awa || actualState == VasStateType.Ali ||
                    actualState == VasStateType.Man)
            {
                if (this.isAvailable && this.timer == null)
                    timer = new Timer(new TimerCallback(Tick), null, 1000, 250);
            }
            else
            {
                if (this.timer != null) 
                {
                   timer.Dispose();
                   timer = null;
                }
            }
        }     
    }
}
