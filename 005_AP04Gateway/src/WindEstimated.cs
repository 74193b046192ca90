/*
 * Holds an estimated wind vector as three floats and packs it into 12 bytes for sending, in the
 * order North, East, Down.
 */
using System;
using System.Text;

namespace AP04_Gateway
{
    [Serializable()]    //necessario per convertire la struttura in byte
    class WindEstimated
    {
        public float North;
        public float East;
        public float Down;

        public WindEstimated() { }
        public WindEstimated(float North, float East, float Down)
        {
            this.North = North;
            this.East = East;
            this.Down = Down;

        }
        /// <summary>
        /// Each float becomes four bytes in the machine's byte order. getwindEstimated rebuilds the
        /// array from the current field values on every call, so a default-constructed instance
        /// packs as three zero floats.
        /// </summary>
        private byte[] concatenate()
        {
            //Create the length vectors for each element:
            byte[] North_vector = BitConverter.GetBytes(this.North);
            byte[] East_vector = BitConverter.GetBytes(this.East);
            byte[] Down_vector = BitConverter.GetBytes(this.Down);

            //Copy the values in a single vectors of bytes:
            byte[] archivio = new byte[North_vector.Length + East_vector.Length + Down_vector.Length];
            int z = 0;
            for (int i = 0; i < North_vector.Length; i++) archivio[z++] = North_vector[i];
            for (int i = 0; i < East_vector.Length; i++) archivio[z++] = East_vector[i];
            for (int i = 0; i < Down_vector.Length; i++) archivio[z++] = Down_vector[i];
            return archivio;
        }
        public byte[] getwindEstimated()
        {
            return this.concatenate();
        }

    }
}
