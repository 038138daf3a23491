/*
 * Identifies an item choice by name and color index. serialize writes it as "name:colorId", and
 * the string constructor parses that form back. Value equality and hashing let two choices be
 * compared or used as keys.
 */
using System;
using Assets.Code.Screens;

namespace Assets.Code.Pony {
    public struct PonyItemData {
        public string name;
        public int colorId;

        public PonyItemData(string name, int colorId) {
            this.name = name;
            this.colorId = colorId;
        }

        /// <summary>
        /// For example, "mane:3" gives name "mane" and colorId 3. Input without a colon throws when
        /// split[1] is read, and a non-numeric id throws from int.Parse.
        /// </summary>
        public PonyItemData(string serialized) {
            var split = serialized.Split(':');
            name = split[0];
            colorId = int.Parse(split[1]);
        }

        public PonyItemData(PonyCustomizeScreen.ItemWithColor item) {
            name = item.item.name;
            colorId = item.colorData.index;
        }

        public string serialize() { return name + ":" + colorId; }

        public bool Equals(PonyItemData other) {
            return string.Equals(name, other.name) && colorId == other.colorId;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            return obj is PonyItemData && Equals((PonyItemData) obj);
        }

        /// <summary>
        /// A null name hashes as 0. The name hash is multiplied by 397 before being XORed with
        /// colorId, so the two fields mix; unchecked lets the product wrap without an overflow
        /// error.
        /// </summary>
        public override int GetHashCode() { unchecked { return ((name != null ? name.GetHashCode() : 0)*397) ^ colorId; } }
    }
}
