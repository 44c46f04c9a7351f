/*
 * Holds validation results. An Issue carries a description, a part class, related family names and
 * a count that starts at one, and a Summary carries six counters that start at zero. Two issues
 * are equal, and hash alike, whenever their PartClass-plus-description text matches, so count and
 * related families never affect equality.
 */
using CatalogBuilderUI.Models;
using System;
using System.Collections.Generic;

namespace CatalogBuilderUI.Validation
{
    public class Issue
    {
        public string IssueDescription { get; set; }

        public string PartClass { get; set; }


        public int count { get; set; }

        public List<string> RelatedFamiles { get; set; }
        public Issue(string description)
        {
            this.IssueDescription = description;
            this.RelatedFamiles = new List<string>();
            this.count = 1;  //default is one.
        }

        public override string ToString()
        {
            return this.PartClass + " " + this.IssueDescription;
        }


        /// <summary>
        /// Compares ToString text on both sides, so any object whose text matches counts as equal.
        /// A null PartClass reads as empty, making the text a space followed by the description.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (this == obj) return true;

            // compare the values.
            if (!obj.ToString().Equals(this.ToString()))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash comes from the same text as Equals, so issues that are Equal share a hash
            // bucket.
            return this.ToString().GetHashCode();
        }
    }

    public class Summary
    {
        public int ErrorNum { get; set; }

        public int WarningNum { get; set; }

        public int FamilyNum { get; set; }

        public int PartNum { get; set; }

        public int BlockGraphicDependencyNum { get; set; }
        public int CustomScriptGraphicDependencyNum { get; set; }
        public Summary()
        {
            this.ErrorNum = 0;
            this.WarningNum = 0;
            this.FamilyNum = 0;
            this.PartNum = 0;
            this.BlockGraphicDependencyNum = 0;
            this.CustomScriptGraphicDependencyNum = 0;
        }
    }
}
