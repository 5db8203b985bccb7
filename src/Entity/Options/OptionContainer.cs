/*
 * Holds one player's settings as Option objects that can be reached two ways: through named
 * properties and through the AvailableOptions list. The uniqueId constructor builds every default
 * option, adds each to both lists, and points its property at it. After the list has been replaced
 * from outside, SynchroniseReferences re-points the properties at matching entries by their
 * Property string. It then drops entries that have no default and appends defaults that are
 * missing. Containers sort by UniqueID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using System.Reflection;

namespace Labs.Games.RGC.Entity.Options
{
    public class OptionContainer : IComparable<OptionContainer>
    {
        private string uniqueID;

        private Option musicOn;
        private Option soundFxOn;
        private Option musicVolume;
        private Option soundFxVolume;
        private Option difficulty;
        private List<Option> defaultOptions;
        /// <summary>
        /// defaultOptions is created only by the uniqueId constructor, and SynchroniseReferences
        /// iterates it, so that method needs a container built that way.
        /// </summary>
        private List<Option> availableOptions;

        public string UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        public Option MusicOn
        {
            get { return musicOn; }
            set { musicOn = value; }
        }

        public Option SoundFxOn
        {
            get { return soundFxOn; }
            set { soundFxOn = value; }
        }

        public Option MusicVolume
        {
            get { return musicVolume; }
            set { musicVolume = value; }
        }

        public Option SoundFxVolume
        {
            get { return soundFxVolume; }
            set { soundFxVolume = value; }
        }

        /// <summary>
        /// No Option is created for EngineFxVolume in the constructor, so it stays null there.
        /// </summary>
        public Option EngineFxVolume
        {
            get;
            set;
        }

        public Option BloomOn
        {
            get;
            set;
        }
       
        public Option ViewingAngle
        {
            get;
            set;
        }
      
        public Option Difficulty
        {
            get { return difficulty;  }
            set { difficulty = value;  }
        }

        public Option Invert
        {
            get;
            set;
        }
        public Option Vibration
        {
            get;
            set;
        }
        public Option Sensitivity
        {
            get;
            set;
        }

        public Option HudLabels
        {
            get;
            set;
        }

        private string[] difficultyScale = {"Very Easy", "Easy", "Normal", "Hard", "Very Hard", "Insane"};

        public string[] DifficultyScale
        {
            get { return difficultyScale; }
            set { difficultyScale = value; }
        }

        /// <summary>
        /// The Difficulty option's step, the index of its DifficultyScale label. The small margin
        /// keeps a value reached by float steps, e.g. 0.6f, on its step.
        /// </summary>
        public int DifficultyStep
        {
            // With six labels the multiplier is 5, so ScalarValue 0.5 gives 2.501, which truncates
            // to 2, "Normal", and 1.0 gives 5, "Insane".
            get { return (int)(Difficulty.ScalarValue * (DifficultyScale.Length - 1) + 0.001f); }
        }

        public List<Option> AvailableOptions
        {
            get { return availableOptions;  }
            set { availableOptions = value;  }
        }
        
        /// <summary>
        /// This constructor leaves every option, both lists and UniqueID null.
        /// </summary>
        public OptionContainer()
        {      

        }

        /// <summary>
        /// Each option is added to AvailableOptions in the order the constructor creates it, and
        /// that order carries into defaultOptions.
        /// </summary>
        public OptionContainer(string uniqueId)
        {
            this.UniqueID = uniqueId;
            this.AvailableOptions = new List<Option>();
            this.defaultOptions = new List<Option>();

            this.MusicOn = new Option(Option.Types.Boolean, "MusicOn", "Music", true);
            this.AvailableOptions.Add(this.MusicOn);
           
            this.SoundFxOn = new Option(Option.Types.Boolean, "SoundFxOn", "Sound Effects", true);
            this.AvailableOptions.Add(this.SoundFxOn);

            this.MusicVolume = new Option(Option.Types.Scalar, "MusicVolume", "Music Volume", 0.6f, 10);
            this.AvailableOptions.Add(this.MusicVolume);
           
            this.SoundFxVolume = new Option(Option.Types.Scalar, "SoundFxVolume", "Effect Volume", 1.0f, 10);
            this.AvailableOptions.Add(this.SoundFxVolume);

            // Difficulty gets DifficultyScale.Length - 1 = 5 steps, one for each gap between the
            // six labels.
            this.Difficulty = new Option(Option.Types.Scalar, "Difficulty", "Difficulty", 0.5f, DifficultyScale.Length - 1);
            this.AvailableOptions.Add(this.Difficulty);
            this.Difficulty.IsGamePlayAdjustable = false;

            this.Invert = new Option(Option.Types.Boolean, "Invert", "Invert Up/Down", true);
            this.AvailableOptions.Add(this.Invert);

            this.Sensitivity = new Option(Option.Types.Scalar, "Sensitivity", "Look Sensitivity", (0.5f), 10);
            this.AvailableOptions.Add(this.Sensitivity);

            this.Vibration = new Option(Option.Types.Boolean, "Vibration", "Gamepad Rumble", true);
            this.AvailableOptions.Add(this.Vibration);
      
            this.HudLabels = new Option(Option.Types.Boolean, "HudLabels", "HUD Labels", true);
            this.AvailableOptions.Add(this.HudLabels);

            this.BloomOn = new Option(Option.Types.Boolean, "BloomOn", "Arcade Look", true);
            this.AvailableOptions.Add(this.BloomOn);

            this.ViewingAngle = new Option(Option.Types.Scalar, "ViewingAngle", "Viewing Angle", (0.5f), 10);
            this.AvailableOptions.Add(this.ViewingAngle);

            // defaultOptions holds the same Option objects as the properties, not copies.
            foreach (Option opt in this.AvailableOptions)
                this.defaultOptions.Add(opt);
        }

        /// <summary>
        /// Run this after AvailableOptions has been replaced. The order of its three passes
        /// matters: properties are re-pointed first, then unknown entries are pruned, then missing
        /// defaults are appended.
        /// </summary>
        public void SynchroniseReferences()
        {
            // Every writable public property whose name equals an option's Property string is
            // assigned that option; if two options share a name, the later one in the list wins.
            foreach (PropertyInfo pi in this.GetType().GetProperties())
            {
                if (pi.CanWrite)
                {
                    foreach (Option option in AvailableOptions)
                    {
                        if (option.Property == pi.Name)
                        {
                            pi.SetValue(this, option, null);
                        }
                    }
                }
            }

            // if there is an option with no reference from here, remove it
            List<Option> removes = new List<Option>();
            // An entry is kept only if its Property matches a default, and kept entries take the
            // default's Title, so titles always come from the constructor rather than from stored
            // data.
            foreach (Option option in AvailableOptions)
            {
                bool found = false;
                foreach (Option dOption in defaultOptions)
                {
                    if (option.Property == dOption.Property)
                    {
                        found = true;
                        option.Title = dOption.Title;
                        break;
                    }
                }
                if (!found)
                    removes.Add(option);
            }

            // Removal happens in a separate loop because a List cannot be changed while it is
            // being enumerated.
            foreach (Option option in removes)
                AvailableOptions.Remove(option);

            // if there is an option in the defaults missing from the available options, add it...
            foreach (Option dOption in defaultOptions)
            {
                bool found = false;
                foreach (Option option in AvailableOptions)
                {
                    if (dOption.Property == option.Property)
                    {
                        found = true;
                        break;
                    }
                }
                // The appended default is the same object its property has pointed to since
                // construction, because the first pass found nothing to replace it with.
                if (!found)
                    AvailableOptions.Add(dOption);
            }
        }

        /// <summary>
        /// Ordering uses string.CompareTo on UniqueID, which is culture-sensitive.
        /// </summary>
        public int CompareTo(OptionContainer other)
        {
            return UniqueID.CompareTo(other.UniqueID);
        }
        
    }
}
