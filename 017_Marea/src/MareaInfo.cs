/*
 * Keeps one lazily created instance that reports a fixed version label.
 */
using System;
using System.Collections.Concurrent;
using Marea;

namespace Marea
{
    internal class MareaInfo
    {
        private static MareaInfo instance;
        public static MareaInfo GetInstance()
        {
            if (instance == null)
            {
                instance = new MareaInfo();
            }
            return instance;
        }

        public string Version()
        {

            // The label is a constant joined from three literals.
            return "v1.9" + "-" + "346";


        }
    }
}
