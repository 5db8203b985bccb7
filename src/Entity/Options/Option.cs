/*
 * Holds one configurable setting: a type tag, a property name, a display title, and a value kept
 * in a bool, string or float field. Which field is filled depends on the constructor chosen. The
 * type argument is never checked against that value kind. Every constructor sets
 * IsGamePlayAdjustable to true. The parameterless constructor makes a Boolean option with a false
 * value and leaves Property and Title null.
 */
using System;

namespace Labs.Games.RGC.Entity.Options
{
    public class Option
    {
        public enum Types { Scalar, String, Boolean }
        private Types type;
        private string property;
        private string title;
        /// <summary>
        /// Stays 0 unless the type is Scalar in the string or bool constructors, or is passed to
        /// the float constructor or set directly.
        /// </summary>
        private int scalarIterations;

        #region accessors
        public Types Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Property
        {
            get { return property; }
            set { property = value; }
        }

        public bool IsGamePlayAdjustable
        {
            get;
            set;
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public int ScalarIterations
        {
            get { return scalarIterations; }
            set { scalarIterations = value; }
        }
        #endregion

        /// <summary>
        /// Ctor for a boolean value
        /// </summary>
        public Option()
        {
            Type = Types.Boolean;
            BoolValue = false;
            IsGamePlayAdjustable = true;
        }

        /// <summary>
        /// Ctor for a string
        /// </summary>
        public Option(Types type,string propertyName, string title, string stringValue)
        {
            // A Scalar option built from a string value gets a default of 10 iterations, even
            // though its ScalarValue remains 0.
            if (type == Types.Scalar)
            {
                ScalarIterations = 10;
            }
            Type = type;
            Property = propertyName;
            Title = title;
            StringValue = stringValue;
            IsGamePlayAdjustable = true;
        }

        /// <summary>
        /// Ctor for a boolean 
        /// </summary>
        public Option(Types type,string propertyName, string title, bool booleanValue)
        {
            if (type == Types.Scalar)
            {
                ScalarIterations = 10;
            }
            Type = type;
            Property = propertyName;
            Title = title;
            BoolValue = booleanValue;
            IsGamePlayAdjustable = true;
        }

        /// <summary>
        /// Ctor for a float
        /// </summary>
        public Option(Types type,string propertyName, string title, float scalarValue, int scalarIterations)
        {
            // The type is stored as given and ScalarIterations is always taken from the caller, so
            // this constructor applies no default of 10.
            Type = type;
            Property = propertyName;
            Title = title;
            ScalarValue = scalarValue;
            ScalarIterations = scalarIterations;
            IsGamePlayAdjustable = true;
        }
        private bool boolValue;
        private string stringValue;
        private float scalarValue;

        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }

        public float ScalarValue
        {
            get { return scalarValue; }
            set { scalarValue = value; }
        }
    }
}
