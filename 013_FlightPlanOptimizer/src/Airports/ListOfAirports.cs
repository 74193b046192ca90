/*
 * Holds a fixed set of airports, aerodromes and firefighting bases, filled by the constructor, and
 * finds which of them lies nearest to a list of features. GetClosestAirport compares every
 * feature's waypoint with every airport and keeps the single smallest distance over all pairs, so
 * it returns one airport for the whole list, not one per feature.
 */
using System;
using System.Collections.Generic;

namespace FlightPlan.Optimizer.Airports
{
    public class ListOfAirports : List<Airport>
    {
        /// <summary>
        /// Filling happens in the constructor, so every new instance already holds all entries
        /// added by InitAirports before any lookup runs.
        /// </summary>
        public ListOfAirports() : base() { this.InitAirports(); }

        public Airport GetClosestAirport(global::FlightPlan.Optimizer.Wfs.FeatureTypes.ListOfFeaturesTypes features)
        {
            Airport toreturn = null;

            // Starting at Double.MaxValue lets the first compared distance always win; if either
            // the feature list or this list is empty, no comparison runs and null is returned.
            double shortestDist = Double.MaxValue;
            double buf;

            foreach (var f in features)
            {
                foreach (var ap in this)
                {
                    buf = f.The_Geom_Waypoint.Distance(ap.Waypoint);
                    // Strict less-than keeps the earlier pair on a tie, so between equally distant
                    // airports the one added first wins. Example: feature 1 is 5 from A and 3 from
                    // B, and feature 2 is 4 from A, so B is returned with 3.
                    if (buf < shortestDist)
                    {
                        shortestDist = buf;
                        toreturn = ap;
                    }
                }
            }

            return toreturn;
        }

        private void InitAirports()
        {
            this.Add(new Airport("Aeropuerto de A Coruña (LCG)", 43.294934, -8.383191));
            this.Add(new Airport("Aeropuerto de Alicante (ALC)", 38.279856, -0.541624));
            this.Add(new Airport("Aeropuerto de Bilbao (BIO)", 43.306256, -2.924809));
            this.Add(new Airport("Aeropuerto de Barcelona (BCN)", 41.287755, 2.084833));
            this.Add(new Airport("Aeropuerto de Ibiza (IBZ)", 38.878673, 1.387142));
            this.Add(new Airport("Aeropuerto de Lleida-Alguaire (ILD)", 41.720913, 0.545325));
            this.Add(new Airport("Aeropuerto de Madrid-Barajas (MAD)", 40.473624, -3.536246));
            this.Add(new Airport("Aeropuerto de Mallorca (PMI)", 39.555264, 2.761323));
            this.Add(new Airport("Aeropuerto de Murcia (ILD)", 37.782044, -0.802989));
            this.Add(new Airport("Aeropuerto de Oviedo (OVD)", 43.560584, -6.021967));
            this.Add(new Airport("Aeropuerto de San Sebastián (EAS)", 43.350507, -1.797252));
            this.Add(new Airport("Aeropuerto de Santander (SDR)", 43.423674, -3.807224));
            this.Add(new Airport("Aeropuerto de Santiago de Compostela(SCQ)", 42.88403, -8.411043));
            this.Add(new Airport("Aeropuerto de Sevilla (SEV)", 37.418061, -5.87436));
            this.Add(new Airport("Aeropuerto de Reus-Tarragona (REU)", 41.15196, 1.182919));
            this.Add(new Airport("Aeropuerto de Vigo (VGO)", 42.221439, -8.629621));
            this.Add(new Airport("Aeropuerto de Valencia (VLC)", 39.483723, -0.466833));
            this.Add(new Airport("Aeródromo de Muchamiel (Alicante)", 38.438714, -0.470669));
            this.Add(new Airport("Aeródromo de Sabadell (Barcelona)", 41.518555, 2.10916));
            this.Add(new Airport("Aeródromo de Igualada (Barcelona)", 41.580886, 1.654547));
            this.Add(new Airport("Aeródromo de Castellón (Castellón), ", 40.002323, 0.026479));
            this.Add(new Airport("Base contra incendios de Vistabella (Castellón)", 40.334498, -0.305707));
            this.Add(new Airport("Aeródromo de Empuriabrava (Girona)", 42.256944, 3.110976));
            this.Add(new Airport("Base contra incendios de Ayora (Valencia)", 38.944165, -0.762681));
            this.Add(new Airport("Base contra incendios de Siete Aguas (Valencia)", 39.490811, -0.905063));
        }
    }
}
