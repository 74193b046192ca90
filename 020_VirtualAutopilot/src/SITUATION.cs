/*
 * Builds a two-byte message, id1's byte followed by id2's, from two fixed single-byte arrays.
 */
using System;


namespace VirtualAutopilot
{
    class SITUATION
    {
        public byte[] id1;
        public byte[] id2;

        public SITUATION()
        {
        }



        public byte[] Create()
        {
            // Each helper call makes a fresh one-byte array and reassigns id1 or id2, so those
            // fields change on every call while the copied bytes stay the same.
            byte[] retStream = new byte[create_Id1().Length+create_Id2().Length];
            int j=0;

            for(int i=0;i< create_Id1().Length;i++)
                retStream[j++]=create_Id1()[i];
        
            for(int i=0;i< create_Id2().Length;i++)
                retStream[j++]=create_Id2()[i];

            
            return retStream;
        }

        private byte[] create_Id1()
        {
            //Buffer[0] id_Message
            byte[] retStream=new byte[1];
            retStream[0] = 0xA5;
            id1 = retStream;

            return retStream;
        }

        private byte[] create_Id2()
        {
            //Buffer[0] id_Message
            byte[] retStream = new byte[1];
            retStream[0] = 0x14;
            id2 = retStream;

            return retStream;
        }
    }
}
