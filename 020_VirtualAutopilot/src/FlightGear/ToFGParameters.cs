/*
 * Builds and sends the command line that drives a FlightGear aircraft: it keeps three lock mode
 * strings, eight hold targets and four control inputs, and writes them out as one ASCII line
 * through the connections of the shared Marea GlobalArea. Callers change fields through the
 * Actualize methods and the three lock setters, or inside a Send delegate. Each send writes out
 * every field, not just the ones that changed. The lock setters only change the strings, so
 * nothing goes out until the next Send or SendAutopilot.
 */
using Marea;
using System;
using System.Text;

namespace VirtualAutopilot.FlightGear
{
    public class ToFGParameters
    {

        /// <summary>
        /// The lock strings start as altitude hold, throttle speed hold and true heading hold, so a
        /// fresh instance sends those three modes until a setter changes them.
        /// </summary>
        private string altLock = "altitude-hold";
        private string spLock = "speed-with-throttle";
        private string headLock = "true-heading-hold";

        public double headingBugValue;
        public double aglHoldValue;
        public double altitudeHoldValue;
        public double aoaHoldValue;
        public double pitchHoldvalue;
        public double speedWithThrottleValue;
        public double trueHeadingValue;
        public double verticalSpeedValue;
        public double aileron;
        public double elevator;
        public double rudder;
        public double throttle;
        public byte brake;
        bool ready;

        public ToFGParameters() { }

        public ToFGParameters(bool ready)
        {
            this.ready = ready;
        }

        //to set the current aircraft state
        public void ActualizeAutopilotData(double heading, double altitude, double speed)
        {
            this.trueHeadingValue = heading;
            this.altitudeHoldValue = altitude;
            this.speedWithThrottleValue = speed;
        }

        public void ActualizeControlData(double aileron, double elevator, double throttle, double rudder)
        {
            // Incoming control values are divided by 10000, so an aileron input of 5000 is sent as
            // 0.5 and -10000 as -1.
            this.aileron = aileron / 10000;
            this.elevator = elevator / 10000;
            this.rudder = rudder / 10000;
            this.throttle = throttle / 10000;
        }

        /// <summary>
        /// Makes the change and sends the whole line under one lock, so that changes made at once on
        /// several threads (the holds, manual input, steering) all go out.
        /// </summary>
        public void Send(Action<ToFGParameters> change)
        {
            // The instance itself is the lock object, so every Send on the same instance runs one
            // at a time. Calling SendAutopilot directly bypasses this lock.
            lock (this)
            {
                change(this);
                SendAutopilot();
            }
        }

        //Sends the message containing the desired autopilot lock mode and test values.
        public void SendAutopilot()
        {
            // Field order matters: three lock mode strings come first, then eight hold values, a
            // trailing zero and the four control inputs, then the line separator. The receiving
            // side reads fields by position, so reordering these calls shifts every value.
            FGMessage msg = new FGMessage();
            msg.AddString(this.headLock);
            msg.AddString(this.spLock);
            msg.AddString(this.altLock);
            msg.AddFloat(this.headingBugValue);
            msg.AddFloat(this.aglHoldValue);
            msg.AddFloat(this.altitudeHoldValue);
            msg.AddFloat(this.aoaHoldValue);
            msg.AddFloat(this.pitchHoldvalue);
            msg.AddFloat(this.speedWithThrottleValue);
            msg.AddFloat(this.trueHeadingValue);
            msg.AddFloat(this.verticalSpeedValue);
            msg.AddFloat(0);
            // The control inputs follow; the simulator flies by them while the three locks are off.
            msg.AddFloat(this.aileron);
            msg.AddFloat(this.elevator);
            msg.AddFloat(this.rudder);
            msg.AddFloat(this.throttle);
            msg.AddLineSeparator();

            // The line is encoded as ASCII, so any non-ASCII character in a field becomes '?' in
            // the bytes sent.
            byte[] stream = Encoding.ASCII.GetBytes(msg.GetMessage());
            GlobalArea.getInstance().connections.SendAutopilot(stream);
        }

        
        public void AutopilotAltitudeLock(AltitudeLocks altitudeLock)
        {
            // NONE writes an empty string, which still takes its field slot in the line. Any value
            // not listed leaves the current mode unchanged.
            switch (altitudeLock)
            {
                case AltitudeLocks.AGL:
                    this.altLock = "agl-hold";
                    break;
                case AltitudeLocks.ALTITUDE:
                    this.altLock = "altitude-hold";
                    break;
                case AltitudeLocks.AoA:
                    this.altLock = "aoa-hold";
                    break;
                case AltitudeLocks.Glidesclope:
                    this.altLock = "gs1-hold";
                    break;
                case AltitudeLocks.PITCH:
                    this.altLock = "pitch-hold";
                    break;
                case AltitudeLocks.VERTICAL_SPEED:
                    this.altLock = "vertical-speed-hold";
                    break;
                case AltitudeLocks.NONE:
                    this.altLock = "";
                    break;
                default:
                    break;
            }
        }

        public void AutopilotSpeedLock(SpeedLocks speedLock)
        {
            // As with the altitude lock, NONE sends an empty field and unlisted values keep the
            // current mode.
            switch (speedLock)
            {
                case SpeedLocks.SP_PITCH_TRIM:
                    this.spLock = "speed-with-pitch-trim";
                    break;
                case SpeedLocks.SP_THROTTLE:
                    this.spLock = "speed-with-throttle";
                    break;
                case SpeedLocks.NONE:
                    this.spLock = "";
                    break;
                default:
                    break;
            }
        }
        
        public void AutopilotHeadingLock(HeadingLocks headingLock)
        {
            // NONE sends an empty field, and any value not listed keeps the heading mode already
            // set.
            switch (headingLock)
            {
                case HeadingLocks.CDI_COURSE:
                    this.headLock = "nav1-hold";
                    break;
                case HeadingLocks.HEADING_BUG:
                    this.headLock = "dg-heading-hold";
                    break;
                case HeadingLocks.TRUE_HEADING:
                    this.headLock = "true-heading-hold";
                    break;
                case HeadingLocks.WINGS_LEVEL:
                    this.headLock = "wing-leveler";
                    break;
                case HeadingLocks.NONE:
                    this.headLock = "";
                    break;
                default:
                    break;
            }
        }
    }
}
