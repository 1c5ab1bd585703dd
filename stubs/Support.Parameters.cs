// Stand-in for the host framework's Dralaren.GarmeNex.Support assembly (TransformParameters and Parameter:
// the named process parameters). A process-chain step stores each value as text, so the conversions
// also accept the text form; a list's text form is its base64 binary serialization.
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Dralaren.GarmeNex.Support
{
    public class Parameter
    {
        private object value;

        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value
        {
            get { return value; }
            set { this.value = (value is ArrayList && !(value is ParameterList)) ? new ParameterList((ArrayList)value) : value; }
        }

        public static explicit operator int(Parameter p) { return Convert.ToInt32(p.Value); }
        public static explicit operator bool(Parameter p) { return Convert.ToBoolean(p.Value); }
        public static explicit operator double(Parameter p) { return Convert.ToDouble(p.Value); }
        public static explicit operator string(Parameter p) { return p == null ? null : Convert.ToString(p.Value); }

        public static explicit operator ArrayList(Parameter p)
        {
            if (p == null)
                return null;
            string text = p.Value as string;
            if (text != null)
                p.Value = ParameterList.Parse(text);
            return p.Value as ArrayList;
        }

        public static implicit operator Parameter(int value) { return new Parameter(null, value); }
        public static implicit operator Parameter(double value) { return new Parameter(null, value); }
        public static implicit operator Parameter(bool value) { return new Parameter(null, value); }
        public static explicit operator Parameter(ArrayList value) { return new Parameter(null, value); }

        // A list whose text form (ToString) is the base64 binary serialization of its items.
        private class ParameterList : ArrayList
        {
            public ParameterList(ICollection items) : base(items) { }

            public override string ToString()
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, new ArrayList(this));
                    return Convert.ToBase64String(stream.ToArray());
                }
            }

            public static ParameterList Parse(string text)
            {
                if (text.Length == 0)
                    return new ParameterList(new ArrayList());
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
                {
                    return new ParameterList((ArrayList)new BinaryFormatter().Deserialize(stream));
                }
            }
        }
    }

    public class TransformParameters : CollectionBase
    {
        public TransformParameters() { }

        public TransformParameters(TransformParameters source)
        {
            if (source != null)
            {
                foreach (Parameter p in source)
                {
                    ArrayList list = p.Value as ArrayList;
                    Add(new Parameter(p.Name, list != null ? new ArrayList(list) : p.Value));
                }
            }
        }

        public Parameter this[int index]
        {
            get { return (Parameter)List[index]; }
        }

        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter p in List)
                {
                    if (p.Name == name)
                        return p;
                }
                return null;
            }
            set
            {
                Parameter p = this[name];
                if (p != null)
                    p.Value = value == null ? null : value.Value;
                else
                    Add(name, value == null ? null : value.Value);
            }
        }

        public void Add(Parameter parameter)
        {
            List.Add(parameter);
        }

        public void Add(string name, object value)
        {
            List.Add(new Parameter(name, value));
        }
    }
}
