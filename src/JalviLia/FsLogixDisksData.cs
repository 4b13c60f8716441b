/*
 * Carries two 64-bit FSLogix disk sizes, mapped to camel-case JSON property names by
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;

namespace JalviLia
{
    public struct FsLogixDisksData 
    {
        [JsonProperty(PropertyName = "fsLogixProfileDiskSize")]
        public Int64 fsLogixProfileDiskSize;
        [JsonProperty(PropertyName = "fsLogixOfficeDiskSize")]
        public Int64 fsLogixOfficeDiskSize;
    }
}
