using System;

namespace USAL
{
    /// <summary>Position of the UAV: latitude and longitude in radians.</summary>
    [Serializable]
    public class Position
    {
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public float Press_Altitude;

        public Position() { }

        public Position(double Latitude, double Longitude, float Altitude, float Press_Altitude)
        {
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.Altitude = Altitude;
            this.Press_Altitude = Press_Altitude;
        }
    }

    [Serializable]
    public class Angles
    {
        public float Roll;
        public float Pitch;
        public float Yaw;

        public Angles() { }

        public Angles(float Roll, float Pitch, float Yaw)
        {
            this.Roll = Roll;
            this.Pitch = Pitch;
            this.Yaw = Yaw;
        }
    }

    [Serializable]
    public class Acceleration
    {
        public float X;
        public float Y;
        public float Z;

        public Acceleration() { }

        public Acceleration(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }
    }

    [Serializable]
    public class RateTurn
    {
        public float X;
        public float Y;
        public float Z;

        public RateTurn() { }

        public RateTurn(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }
    }

    [Serializable]
    public class Speed
    {
        public float Ind_speed;
        public float True_speed;

        public Speed() { }

        public Speed(float Ind_speed, float True_speed)
        {
            this.Ind_speed = Ind_speed;
            this.True_speed = True_speed;
        }
    }

    [Serializable]
    public class VectorSpeed
    {
        public float North;
        public float East;
        public float Down;

        public VectorSpeed() { }

        public VectorSpeed(float North, float East, float Down)
        {
            this.North = North;
            this.East = East;
            this.Down = Down;
        }
    }

    [Serializable]
    public class Time
    {
        public float Timef;

        public Time() { }
    }

    [Serializable]
    public class Altitude
    {
        public float trueAltitude;

        public Altitude() { }

        public Altitude(float trueAltitude)
        {
            this.trueAltitude = trueAltitude;
        }
    }

    [Serializable]
    public class Bearing
    {
        public float bearing;

        public Bearing() { }

        public Bearing(float bearing)
        {
            this.bearing = bearing;
        }
    }
}
