using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Units.Abilities.Actions;
using Elrizo.Legends.Units.Abilities.Actions.Attack;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Context value wrappers; each converts on read, so a value stored as one type can be read as
    /// another.
    /// </summary>
    public class IntValueData : IValue
    {
        private int value;

        public IntValueData(int value)
        {
            this.value = value;
        }

        public int IntValue => value;
        public float FloatValue => value;
        public object ObjectValue => value;

        public override string ToString()
        {
            return string.Format("(int){0}", value);
        }
    }

    public class FloatValueData : IValue
    {
        private float value;

        public FloatValueData(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// Truncates toward zero: 2.9 reads as 2 and -2.9 as -2.
        /// </summary>
        public int IntValue => (int)value;
        public float FloatValue => value;
        public object ObjectValue => value;

        public override string ToString()
        {
            return string.Format("(float){0}", value);
        }
    }

    public class ObjectValueData : IValue
    {
        private object value;

        public ObjectValueData(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// Only strings are parsed; any other object, boxed numbers included, reads as 0, as does a
        /// string that fails to parse.
        /// </summary>
        public int IntValue
        {
            get
            {
                int valueToReturn = 0;

                if (this.value is string)
                {
                    int.TryParse((string)this.value, out valueToReturn);
                }

                return valueToReturn;
            }
        }
        public float FloatValue
        {
            get
            {
                float valueToReturn = 0;

                if (this.value is string)
                {
                    float.TryParse((string)this.value, out valueToReturn);
                }

                return valueToReturn;
            }
        }
        public object ObjectValue => value;

        public override string ToString()
        {
            return string.Format("(object){0}", value != null ? value.ToString() : "NULL");
        }
    }
}
