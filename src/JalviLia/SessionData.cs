/*
 * Declares value-type records that Newtonsoft.Json maps to fixed key names, with SessionData
 * gathering one session's window, client metric, FSLogix disk, user and network drive data.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace JalviLia
{
    public struct UserData
    {
        [JsonProperty(PropertyName = "userPrincipalName")]
        public String UserPrincipalName;
    }

    public struct NetworkDrive
    {
        [JsonProperty(PropertyName = "path")]
        public String path;
        [JsonProperty(PropertyName = "freeSpace")]
        public Int64 freeSpace;
        [JsonProperty(PropertyName = "capacity")]
        public Int64 capacity;
    }

    public struct SessionData
    {
        [JsonProperty(PropertyName = "activeWindowsData")]
        public ActiveWindowData activeWindowsData;
        [JsonProperty(PropertyName = "clientMetricsData")]
        public ClientMetricsData clientMetricsData;
        [JsonProperty(PropertyName = "fsLogixDisksData")]
        public FsLogixDisksData fsLogixDisksData;
        [JsonProperty(PropertyName = "userData")]
        public UserData userData;
        /// <summary>
        /// Unlike the other keys this one is capitalized, so renaming it changes the JSON shape.
        /// </summary>
        [JsonProperty(PropertyName = "NetworkDrives")]
        public List<NetworkDrive> NetworkDrives;
        /// <summary>
        /// Without JsonProperty, Json.NET uses the field name itself as the key.
        /// </summary>
        public LogLevel logLevel;
        public String logMsg;
    }
}
