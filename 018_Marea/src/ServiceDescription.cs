/*
 * Serializable record that bundles a service's name and description with arrays describing its
 * variables, events, functions and files.
 */
using System;

namespace Marea
{
    [Serializable]
    public class ServiceDescription
    {
        public string Name;

        public string Description;

        public VariableDescription[] Variables;

        public EventDescription[] Events;

        public FunctionDescription[] Functions;

        public FileDescription[] Files;
    }
}
