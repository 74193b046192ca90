// Stand-in for the DirectX.Capture (DirectShow) video capture library: the device lists the flight
// monitor's settings view reads. No DirectShow here, so there are no capture devices or compressors,
// and opening a device fails.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DirectX.Capture
{
    public class Filter
    {
        public Filter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class FilterCollection : List<Filter> { }

    public class Filters
    {
        public FilterCollection VideoInputDevices = new FilterCollection();
        public FilterCollection VideoCompressors = new FilterCollection();
    }

    public class VideoCapabilities
    {
        public double MinFrameRate;
        public double MaxFrameRate;
        public Size MinFrameSize;
        public Size MaxFrameSize;
    }

    public class Capture
    {
        public Capture(Filter videoDevice, Filter audioDevice)
        {
            throw new NotSupportedException("No video capture device: " + (videoDevice == null ? "none" : videoDevice.Name));
        }

        public VideoCapabilities VideoCaps { get; private set; }
    }
}
