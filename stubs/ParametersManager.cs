// Stand-in for the host's parameters manager (ParametersManager): a tree of named models, configurations,
// parameters and attributes that its caller fills, read by name.
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute of a parameter.
    /// </summary>
    public interface IAttribute
    {
        /// <summary>
        /// The attribute's value as a string.
        /// </summary>
        string AsString();
    }
}

namespace ParametersManager.Architecture
{
    /// <summary>
    /// A node of the parameters tree; in this stand-in every level, models included, is a brick.
    /// </summary>
    public class ParametersManagerBrick
    {
        private readonly Dictionary<string, ParametersManagerBrick> children = new Dictionary<string, ParametersManagerBrick>();
        private readonly Dictionary<string, IAttribute> attributes = new Dictionary<string, IAttribute>();

        /// <summary>
        /// Adds a child node by name and returns it.
        /// </summary>
        public ParametersManagerBrick Add(string name)
        {
            ParametersManagerBrick child = new ParametersManagerBrick();
            children[name] = child;
            return child;
        }

        /// <summary>
        /// Sets an attribute's value by name.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            attributes[name] = new TextAttribute(value);
        }

        /// <summary>Returns a model by name.</summary>
        public ParametersManagerBrick GetModel(string name) { return children[name]; }

        /// <summary>Returns a configuration by name.</summary>
        public ParametersManagerBrick GetConfiguration(string name) { return children[name]; }

        /// <summary>Returns a sub-configuration by name.</summary>
        public ParametersManagerBrick GetSubConfiguration(string name) { return children[name]; }

        /// <summary>Returns a parameter by name.</summary>
        public ParametersManagerBrick GetParameter(string name) { return children[name]; }

        /// <summary>Returns an attribute by name.</summary>
        public IAttribute GetAttribute(string name) { return attributes[name]; }

        /// <summary>
        /// An attribute holding a string.
        /// </summary>
        private class TextAttribute : IAttribute
        {
            private readonly string value;

            public TextAttribute(string value)
            {
                this.value = value;
            }

            public string AsString()
            {
                return value;
            }
        }
    }
}
