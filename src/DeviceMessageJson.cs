using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TcIoTCommunicator;

/// <summary>
/// Shape of a data message; the Values and MetaData keys map to internally named dictionaries.
/// </summary>
public class DataModelJson
{
    [JsonProperty("Timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty("GroupName")]
    public string GroupName { get; set; }

    [JsonProperty("ForceUpdate")]
    public bool ForceUpdate { get; set; }

    [JsonProperty("Values")]
    public IDictionary<string, object> internalValues { get; set; }

    [JsonProperty("MetaData")]
    public IDictionary<string, IDictionary<string, string>> internalMetaData { get; set; }

}

/// <summary>
/// Shape of a description message; Online is text and goes through DeviceModel.Online's
/// normalisation.
/// </summary>
public class DescModelJson
{
    public DateTime Timestamp { get; set; }
    public string Online { get; set; }

    public string Icon { get; set; }
}
