using System;

namespace AP04_Gateway
{
    class Program
    {
        static void Main(string[] args)
        {
            // inserisco il nome della finestra creata dal programma AP04_Gateway
            Console.Title = "AP04 Gateway for Flight Gear v.0.1";
            
            //gets the GlobalArea singleton
            GlobalArea globalAreaSingleton = GlobalArea.getInstance();
          
            //Effettua connessione con FlightGear e gestisce lo scambio di dati (gestione della socket)
            Run run = new Run();  
            // run() only returns once the simulator connection fails or the read loop throws, and
            // then the program ends.
            run.run();

        }
    }
}
