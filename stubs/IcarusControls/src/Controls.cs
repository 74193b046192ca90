// Stand-in for the IcarusControls WPF controls the monitors place in their windows: the flight-plan
// profile graph, the log banner, the VAS state buttons and screen, the synthetic vision view and the
// video preview. They keep what they are given and raise their events; nothing is drawn, no camera
// or terrain is opened.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VirtualAutopilotInterface;

namespace IcarusControls.WPF
{
    public class UcGraphControl : UserControl
    {
        public FlightPlan.FlightPlan FlightPlan { get; private set; }

        public void PrintGraph(FlightPlan.FlightPlan fp)
        {
            FlightPlan = fp;
        }
    }

    /// <summary>The one log banner: messages are shown on the dispatcher set by the window.</summary>
    public class LogTerminal : Border
    {
        public static Dispatcher dispatcher;
        private static LogTerminal instance;
        private readonly TextBlock text = new TextBlock();

        private LogTerminal()
        {
            Child = text;
        }

        public static LogTerminal GetInsntance()
        {
            if (instance == null)
                instance = new LogTerminal();
            return instance;
        }

        public static void NewMessage(string message)
        {
            Show(message);
        }

        public static void NewErrorMessage(string message)
        {
            Show("Error: " + message);
        }

        private static void Show(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
            if (instance != null && dispatcher != null)
                dispatcher.BeginInvoke((Action)delegate { instance.text.Text = message; });
        }
    }

    public class VasStateArgs : EventArgs
    {
        public VasStateType vasState;
    }

    /// <summary>A button asking for one VAS state, enabled only in the states that may precede it.</summary>
    public class VasStateButton : Button
    {
        public event EventHandler ChangeCurrentVasState;
        public VasStateType VasState;
        public List<VasStateType> PrevVasState = new List<VasStateType>();

        public void Refresh(VasStateType current)
        {
            IsEnabled = PrevVasState.Count == 0 || PrevVasState.Contains(current);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (ChangeCurrentVasState != null)
                ChangeCurrentVasState(this, new VasStateArgs { vasState = VasState });
        }
    }

    /// <summary>The VAS state screen: shows the reported state and raises the operator's choice.</summary>
    public class VasScreen : UserControl
    {
        public event EventHandler ChangeCurrentVasState;
        public VasStateType CurrentState { get; private set; }

        public void OnVasStateChange(object sender, EventArgs e)
        {
            CurrentState = ((VasStateArgs)e).vasState;
        }

        protected void OnChoose(VasStateType state)
        {
            if (ChangeCurrentVasState != null)
                ChangeCurrentVasState(this, new VasStateArgs { vasState = state });
        }
    }
}

namespace IcarusControls.WPF.SVS
{
    /// <summary>Synthetic vision view: keeps the last attitude and position it was given.</summary>
    public class SVS : UserControl
    {
        public bool Running { get; private set; }
        public double[] Data { get; private set; }

        public void InitControl() { }

        public void StartControl()
        {
            Running = true;
        }

        public bool SetData(double latitude, double longitude, double altitude, double roll, double pitch, double yaw)
        {
            Data = new[] { latitude, longitude, altitude, roll, pitch, yaw };
            return Running;
        }
    }
}

namespace IcarusControls.WPF.Video
{
    public class VideoConfigurations
    {
        public VideoConfigurations(string deviceName, string compressor, double frames, int width, int height)
        {
            DeviceName = deviceName;
            Compressor = compressor;
            Frames = frames;
            Width = width;
            Height = height;
        }

        public string DeviceName { get; private set; }
        public string Compressor { get; private set; }
        public double Frames { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    /// <summary>Video preview: no capture device is opened.</summary>
    public class uC_VideoControl : UserControl
    {
        public VideoConfigurations VideoSettings { get; set; }
        public bool Running { get; private set; }

        public void Start()
        {
            Running = true;
        }

        public void Stop()
        {
            Running = false;
        }
    }
}
