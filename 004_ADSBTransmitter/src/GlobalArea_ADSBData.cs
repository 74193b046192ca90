using System;
using USAL;

namespace ADSBTransmitter
{
    /// <summary>
    /// Global class that manages the high and low UAS states.
    /// </summary>
    class GlobalArea_ADSBData
    {
        /// <summary>
        /// High state position
        /// </summary>
        private USAL.Position position;
        /// <summary>
        /// High state angles
        /// </summary>
        private USAL.Angles angles;
        /// <summary>
        /// High state speed
        /// </summary>
        private Speed speed;
        /// <summary>
        /// High state rateOfTurn
        /// </summary>
        private RateTurn rateOfTurn;

        /// <summary>
        /// Variable which determines whether there is an instance of 
        /// <see cref="GlobalArea_ADSBData"/> or not.
        /// </summary>
        protected static GlobalArea_ADSBData instance;
        
        /// <summary>
        /// Property that returns the high states position value
        /// </summary>
        public USAL.Position Position
        {
            get
            {
                // The same lock as SetVariableChange, so a reader never sees a field halfway
                // through an update; each getter locks on its own, so two getters may return
                // values from different updates.
                lock (this)
                {
                    return position;
                }
            }
        }

        /// <summary>
        /// Property that returns the high states angles value
        /// </summary>
        public USAL.Angles Angles
        {
            get
            {
                lock (this)
                {
                    return angles;
                }
            }
        }

        /// <summary>
        /// Property that returns the high states speed value
        /// </summary>
        public Speed Speed
        {
            get
            {
                lock (this)
                {
                    return speed;
                }
            }
        }

        /// <summary>
        /// Property that returns the high states rateOfTurn value
        /// </summary>
        public RateTurn RateOfTurn
        {
            get
            {
                lock (this)
                {
                    return rateOfTurn;
                }
            }
        }

        /// <summary>
        /// GlobalArea_ADSBData default constructor
        /// </summary>
        private GlobalArea_ADSBData()
        {
        }

        /// <summary>
        /// This method returns only one instance of the class <see cref="GlobalArea_ADSBData"/>.
        /// </summary>
        /// <returns>
        /// GlobalArea_ADSBData instance
        /// </returns>
        public static GlobalArea_ADSBData GetInstance()
        {
            // No lock here, so two threads that arrive first at the same moment could each create
            // an instance.
            if (instance == null)
            {
                instance = new GlobalArea_ADSBData();
            }
            return instance;
        }

        /// <summary>
        /// Actualizes the values of the high state variables.
        /// </summary>
        /// <param name="id">
        /// High state id
        /// </param>
        /// <param name="obj">
        /// High state value
        /// </param>
        public void SetVariableChange(string id, object obj)
        {
            try
            {

                lock (this)
                {

                    string[] split_text = id.Split('.');

                    // The id must contain a dot, since the part after the first dot selects the
                    // field; an id without one makes this index throw and the update is dropped.
                    switch (split_text[1])
                    {
                        case "uavposition":
                            // The 'as' cast leaves the field null when the value has the wrong
                            // type, so a getter can return null after an update.
                            this.position = (obj as USAL.Position);
                            break;

                        case "uavangles":
                            this.angles = (obj as USAL.Angles);
                            break;

                        case "airspeed":
                            this.speed = (obj as Speed);
                            break;

                        case "uavrateturn":
                            this.rateOfTurn = (obj as RateTurn);
                            break;

                        // Ids that do not name one of the four tracked variables are ignored.
                        default:
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                exc.Message.ToString();
            }
        }
    }
}
