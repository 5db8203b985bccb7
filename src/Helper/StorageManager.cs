/*
 * Saves and loads the options list and the high-score list as XML files in a storage container,
 * which each call opens on the given device and disposes at its end. Save errors are swallowed
 * entirely, so the caller gets no sign of a failed save. A load replaces the container's list only
 * after a successful, non-null deserialisation; a missing file or unreadable content leaves the
 * existing list in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using Labs.Games.RGC.Entity.HighScore;
using Labs.Games.RGC.Entity.Options;

namespace Labs.Games.RGC.Helper
{
    public class StorageManager
    {
        

        public static void SaveOptions(StorageDevice device, OptionContainer optc)
        {
            // Every method opens the same container name, so options and high scores share one
            // save area.
            StorageContainer container = device.OpenContainer("Rail Gun Charlie (Save)");

            string filename = Path.Combine(container.Path, "RGCOptions.sav");

            try
            {
                // FileMode.Create replaces any existing file's contents.
                using (FileStream fs = File.Open(filename, FileMode.Create))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(List<Option>));
                        xs.Serialize(fs, optc.AvailableOptions);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            container.Dispose();
        }

        public static void LoadOptions(StorageDevice device, OptionContainer optc)
        {
            StorageContainer container = device.OpenContainer("Rail Gun Charlie (Save)");

            string filename = Path.Combine(container.Path, "RGCOptions.sav");

            try
            {
                // FileMode.Open throws FileNotFoundException for a missing file, which is caught
                // below; other exceptions from opening propagate to the caller.
                using (FileStream fs = File.Open(filename, FileMode.Open))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(List<Option>));
                        object ob = xs.Deserialize(fs);
                        if (ob != null)
                        {
                            // SynchroniseReferences runs only after the new list is in place, so
                            // it works on the loaded options.
                            optc.AvailableOptions = (List<Option>)ob;
                            optc.SynchroniseReferences();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (FileNotFoundException)
            {

            }

            container.Dispose();
        }


        /// <summary>
        /// Serialises hsc.HighScores as a List&lt;HighScore&gt; to RGCHighScores.sav, replacing any
        /// earlier file.
        /// </summary>
        public static void SaveHighScores(StorageDevice device, HighScoreContainer hsc)
        {
            StorageContainer container = device.OpenContainer("Rail Gun Charlie (Save)");

            string filename = Path.Combine(container.Path, "RGCHighScores.sav");

            try
            {
                using (FileStream fs = File.Open(filename, FileMode.Create))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(List<HighScore>));
                        xs.Serialize(fs, hsc.HighScores);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            container.Dispose();
        }

        public static void LoadHighScores(StorageDevice device, HighScoreContainer hcs)
        {
            StorageContainer container = device.OpenContainer("Rail Gun Charlie (Save)");

            string filename = Path.Combine(container.Path, "RGCHighScores.sav");

            try
            {
                using (FileStream fs = File.Open(filename, FileMode.Open))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(List<HighScore>));
                        object ob = xs.Deserialize(fs);
                        if (ob != null)
                        {
                            // Only the high-score list itself is replaced; no follow-up call is
                            // made, unlike the options load.
                            hcs.HighScores = (List<HighScore>)ob;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (FileNotFoundException)
            {

            }

            container.Dispose();
        }
    }
}
