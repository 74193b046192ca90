using System;

namespace USAL
{
    /// <summary>Identifies a waypoint by its reference number, leg and stage; compared by value.</summary>
    [Serializable]
    public class id_wp
    {
        public int id_ref;
        public string id_leg;
        public string id_stage;

        public id_wp() { }

        public id_wp(int id_ref, string id_leg, string id_stage)
        {
            this.id_ref = id_ref;
            this.id_leg = id_leg;
            this.id_stage = id_stage;
        }

        public override bool Equals(object obj)
        {
            id_wp other = obj as id_wp;
            return other != null && id_ref == other.id_ref && id_leg == other.id_leg && id_stage == other.id_stage;
        }

        public override int GetHashCode()
        {
            return id_ref ^ (id_leg == null ? 0 : id_leg.GetHashCode()) ^ (id_stage == null ? 0 : id_stage.GetHashCode());
        }

        public static bool operator ==(id_wp a, id_wp b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(id_wp a, id_wp b)
        {
            return !(a == b);
        }
    }

    /// <summary>A waypoint to fly: latitude and longitude in radians.</summary>
    [Serializable]
    public class Waypoint
    {
        public id_wp id;
        public double latitude;
        public double longitude;
        public float altitude;
        public float speed;
        public bool fly_over;

        public Waypoint() { }

        public Waypoint(id_wp id, double latitude, double longitude, float altitude, float speed)
        {
            this.id = id;
            this.latitude = latitude;
            this.longitude = longitude;
            this.altitude = altitude;
            this.speed = speed;
        }
    }

    /// <summary>A runway threshold: latitude and longitude in radians, its altitude and heading.</summary>
    [Serializable]
    public class Runway
    {
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public float Heading;

        public Runway() { }
    }
}
