/*
 * Loads the suit-part table once, on first use, from a comma-separated text asset, and filters it
 * by part type and gender. PlayerSuitCloth holds the part ids a character wears, parsed from a
 * '|'-separated string. The table is cached in a static list for the life of the process, so the
 * asset is read only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerSuitClothHelper
{
    public enum Gender
    {
        Male,
        Female
    }

    /// <summary>The parts a character's suit is made of.</summary>
    public enum PlyerClothConfEnum
    {
        Hair,
        Face,
        Body,
        HairColor,
        FaceSkin
    }

    /// <summary>One suit part: its id, which part it is, for whom, and whether it may be chosen.</summary>
    public class PlyerSuitClothConf
    {
        public int id;
        public PlyerClothConfEnum type;
        public Gender gender;
        public bool usable = true;
    }

    /// <summary>The suit parts, from the TextAsset "config/PlayerSuitClothConf" (one "id,type,gender,usable" a line).</summary>
    public static class PlayerSuitClothConfManager
    {
        static List<PlyerSuitClothConf> confs;

        static List<PlyerSuitClothConf> Confs
        {
            get
            {
                if (confs == null)
                {
                    confs = new List<PlyerSuitClothConf>();
                    TextAsset asset = Resources.Load<TextAsset>("config/PlayerSuitClothConf");
                    // A missing asset gives an empty table rather than an error.
                    string[] lines = asset == null ? new string[0] : asset.text.Split('\n');
                    foreach (string line in lines)
                    {
                        // Trimming also drops a trailing '\r'. Lines with fewer than four fields,
                        // such as a blank last line, are skipped.
                        string[] f = line.Trim().Split(',');
                        if (f.Length < 4) continue;
                        // Only a usable field of exactly "1" marks a part usable; any other text,
                        // "true" included, makes it unusable.
                        confs.Add(new PlyerSuitClothConf
                        {
                            id = int.Parse(f[0]),
                            type = (PlyerClothConfEnum)Enum.Parse(typeof(PlyerClothConfEnum), f[1]),
                            gender = (Gender)Enum.Parse(typeof(Gender), f[2]),
                            usable = f[3] == "1"
                        });
                    }
                }
                return confs;
            }
        }

        public static List<PlyerSuitClothConf> GetConfUsbaleByType(PlyerClothConfEnum type, Gender gender)
        {
            return Confs.FindAll(c => c.usable && c.type == type && c.gender == gender);
        }
    }

    /// <summary>The suit a character wears: its part ids ("3|7|9") and whose it is.</summary>
    public class PlayerSuitCloth : MonoBehaviour
    {
        public ulong ownerId;
        public int[] partIds = new int[0];

        public void SetCloth(ulong uid, string suit)
        {
            ownerId = uid;
            List<int> ids = new List<int>();
            // A null suit counts as empty, and parts that are not integers are skipped, so
            // "3||x|9" gives [3, 9].
            foreach (string part in (suit ?? string.Empty).Split('|'))
            {
                int id;
                if (int.TryParse(part, out id)) ids.Add(id);
            }
            partIds = ids.ToArray();
        }
    }
}
