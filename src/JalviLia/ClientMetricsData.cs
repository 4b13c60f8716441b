using Newtonsoft.Json;
using System;

namespace JalviLia
{
    /// <summary>
    /// Round trip to the client, in milliseconds.
    /// </summary>
    public struct ClientMetricsData
    {
        [JsonProperty(PropertyName = "latency")]
        public Int64 latency;
    }
}
