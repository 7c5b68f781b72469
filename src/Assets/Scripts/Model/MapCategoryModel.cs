/*
 * Serializable data for a map category: an id, a name and its list of packages.
 */
using System;
using System.Collections.Generic;

namespace Dramevio.PreSchool.Model
{
    [Serializable]
    public class MapCategoryModel
    {
        public string Id;
        public string Name;
        public List<MapPackageModel> PackagesList = new List<MapPackageModel>();
        
        /// <summary>
        /// Returns the Ids of the packages whose Owned is true, in list order, and an empty list
        /// when none are owned.
        /// </summary>
        public List<string> GetOwnedPackagesList()
        {
            var list = new List<string>();
            foreach (var package in PackagesList)
            {
                if (package.Owned) list.Add(package.Id);
            }
            return list;
        }
    }
}
