using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TcIoTCommunicator;

/// <summary>
/// Shape of a data message; the Values and MetaData keys map to the dictionaries of the same name.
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
    public IDictionary<string, object> Values { get; set; }

    [JsonProperty("MetaData")]
    public IDictionary<string, IDictionary<string, string>> MetaData { get; set; }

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
