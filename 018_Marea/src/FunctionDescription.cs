/*
 * Serializable records that describe a function by name, return type and parameters, where each
 * parameter has a name and a type.
 */
using System;

namespace Marea
{
    [Serializable]
    public class FunctionDescription
    {
        public string Name;

        public string Description;

        public string ReturnType;

        public ParameterDescription[] parameters;

        /// <summary>
        /// Returns the field's own array, so a caller's edits change this description.
        /// </summary>
        public ParameterDescription[] GetParameters() {
            return parameters;
        }
    }

    [Serializable]
    public class ParameterDescription
    {
        public string Name;

        public string Type;

        public string Description;
    }
}
