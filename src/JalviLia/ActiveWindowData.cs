using Newtonsoft.Json;
using System;

namespace JalviLia
{
    /// <summary>
    /// Title of the user's active window; Definitions.NoActiveWindowStr when no window is active.
    /// </summary>
    public struct ActiveWindowData
    {
        [JsonProperty(PropertyName = "windowTitle")]
        public String windowTitle;
    }
}
