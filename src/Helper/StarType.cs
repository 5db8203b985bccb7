/*
 * Describes one kind of star: a type label, mass and radius ranges, a mean colour, and a share of
 * occurrence. Each field is set once by the constructor and can be read or replaced through a
 * matching property.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Labs.Games.RGC.Helper
{
    public class StarType
    {
        string type;
        float lowMass;
        float highMass;
        Vector3 meanColour;
        float lowRadius;
        float highRadius;
        float pctOccurs;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public float LowMass
        {
            get { return lowMass; }
            set { lowMass = value; }
        }

        public float HighMass
        {
            get { return highMass; }
            set { highMass = value; }
        }

        public Vector3 MeanColour
        {
            get { return meanColour; }
            set { meanColour = value; }
        }

        public float LowRadius
        {
            get { return lowRadius; }
            set { lowRadius = value; }
        }

        public float HighRadius
        {
            get { return highRadius; }
            set { highRadius = value; }
        }

        public float PctOccurs
        {
            get { return pctOccurs; }
            set { pctOccurs = value; }
        }


        /// <summary>
        /// Values are stored exactly as given; nothing here orders the low and high pairs or limits
        /// the occurrence share to any range.
        /// </summary>
        public StarType(string type, float lowMass, float highMass, Vector3 meanColor, float lowRadius, float highRadius, float pctOccur)
        {
            this.type = type;
            this.lowMass = lowMass;
            this.highMass = highMass;
            this.meanColour = meanColor;
            this.lowRadius = lowRadius;
            this.highRadius = highRadius;
            this.pctOccurs = pctOccur;
        }
    }
}
