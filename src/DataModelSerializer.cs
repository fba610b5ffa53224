/*
 * Turns a JSON snapshot of named values and their metadata into a flat list of DataModel rows, one
 * row per member of either the top level or a chosen sub-struct. Serialize deserializes the
 * document, gets the members through GetStructFromJson and builds a row from each member's JSON
 * kind. It then applies the metadata entry keyed by the member's full dotted path: display name,
 * icon, user permission, unit, read-only flag, progress limits, precision, colors and widget type.
 * A known widget type passes the member's JSON object to one of the Serialize...WidgetValue
 * helpers, which read fixed child keys plus metadata keyed by the struct path or the child's path,
 * and the model they return replaces the row's value. In several places malformed numeric or
 * boolean metadata text throws out of Serialize instead of being skipped.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Models;
using TcIoTCommunicator.Models.WidgetModels;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    /// <summary>
    /// The class holds no fields, so each call builds its own list and widget models and nothing
    /// built here is shared between calls.
    /// </summary>
    public static class DataModelSerializer
    {
        /// <summary>
        /// Returns the rows in the order GetStructFromJson yields the members, minus any row
        /// dropped for lack of permission. timestamp and forceUpdate are copied straight from the
        /// document, removable receives the keys of the "deleted" metadata entry, and
        /// nestedDisplayName receives the display name of the requested sub-struct. With
        /// nestedStructName empty, the top level is read and each identifier path equals its member
        /// key. Otherwise the path is the sub-struct path, a dot and the key, e.g. "Room" and
        /// "Lamp" give "Room.Lamp".
        /// </summary>
        public static List<DataModel> Serialize(string json, out DateTime timestamp, out bool forceUpdate, out string[] removable, out string nestedDisplayName, string nestedStructName = "")
        {
            // Deserialize json file
            DataModelJson deserialized = JsonConvert.DeserializeObject<DataModelJson>(json);
            // For the JSON literal null the deserializer returns null, and reading Timestamp then
            // throws a NullReferenceException, so the input must be a JSON object.
            timestamp = deserialized.Timestamp;
            forceUpdate = deserialized.ForceUpdate;
            // These are defaults for the two out values that only metadata fills. The code that
            // fills them runs inside the member loop, so they stay at these values when the
            // document has no metadata or the selected struct has no members.
            removable = [];
            nestedDisplayName = string.Empty;

            // Prepare data model
            List<DataModel> dataModel = [];

            // Get all values
            IEnumerable<KeyValuePair<string, object>> values = GetStructFromJson(deserialized, nestedStructName);

            // Iterate values
            foreach (var entry in values)
            {
                // Generate identifier path
                string identifierPath = string.IsNullOrEmpty(nestedStructName) ? entry.Key : $"{nestedStructName}.{entry.Key}";

                // A JSON null member still gets a row, built in the else branch further down with
                // a placeholder object, so the list keeps one row per member.
                if (entry.Value != null)
                {
                    // A JSON object becomes a NestedStruct row that holds the JObject itself as
                    // its value. Its members are not expanded here; a later call can list them by
                    // passing this row's path as nestedStructName. An object that carries a widget
                    // type also starts out here and is converted by the widget branch below.
                    if (entry.Value is JObject)
                    {
                        dataModel.Add(new DataModel(entry.Key, entry.Value, entry.Key, identifierPath, DataModelValueType.NestedStruct));
                    }
                    else
                    {
                        // Determine array values
                        if (entry.Value is JContainer && ((JToken)entry.Value).Type == JTokenType.Array)
                        {
                            // Every failure inside this block becomes a read-only error row, so an
                            // odd array never aborts the whole call. For example, an empty array
                            // has a null First, so reading its Type throws and the catch produces
                            // the same row as the nested case.
                            try
                            {
                                // The cast cannot fail here, because the token type was just
                                // checked to be Array.
                                var arrayValue = (JArray)entry.Value;
                                // Only the first element's kind decides the path. If the first
                                // element is a number, string or boolean, the whole array is
                                // converted to strings, e.g. [1,2,3] becomes "1", "2", "3".
                                if (arrayValue.First.Type != JTokenType.Array && arrayValue.First.Type != JTokenType.Object)
                                {
                                    // The row's value is a string array rather than a single
                                    // value, so numeric and boolean elements reach the view
                                    // already converted to strings.
                                    dataModel.Add(new DataModel(entry.Key, arrayValue.Values<string>().ToArray(), entry.Key, identifierPath, DataModelValueType.Value));
                                }
                                else
                                {
                                    // An array of arrays or of objects is not shown element by
                                    // element. Its row carries the localized error text and starts
                                    // read-only, though an "iot.ReadOnly" metadata key can still
                                    // change that below.
                                    dataModel.Add(new DataModel(entry.Key, LocalizationV2.LOCDataSerializeArrayError, entry.Key, identifierPath, DataModelValueType.Value) { ReadOnly = true });
                                }
                            }
                            catch (Exception) // For other types, some different struct definition is probably used, e.g. T_MaxString
                            {
                                // This is the same read-only error row as for nested arrays, so an
                                // array that the first-element check lets through but that later
                                // fails still produces exactly one row.
                                dataModel.Add(new DataModel(entry.Key, LocalizationV2.LOCDataSerializeArrayError, entry.Key, identifierPath, DataModelValueType.Value) { ReadOnly = true });
                            }
                        }
                        else // Value is no array
                        {
                            // Plain values start as the ordinary Value type. Only booleans switch
                            // to the toggle presentation, and only when the user setting asks for
                            // it.
                            DataModelValueType valueType = DataModelValueType.Value;
                            object dataValue;
                            if (entry.Value is JValue) // Determine known type
                            {
                                // A JValue is tested by its token type, while the fallback branch
                                // below tests the CLR type directly, so both routes honour
                                // DisplayBooleansAsSwitch in the same way.
                                if (((JValue)entry.Value).Type == JTokenType.Boolean && Settings.DisplayBooleansAsSwitch)
                                    valueType = DataModelValueType.Value_BoolSwitch;
                                // Unwrapping the JValue stores its underlying CLR value, such as a
                                // bool, a number or a string, in the row instead of the JSON
                                // token.
                                dataValue = ((JValue)entry.Value).Value;
                            }
                            else // Should never happen
                            {
                                if (entry.Value is bool && Settings.DisplayBooleansAsSwitch)
                                    valueType = DataModelValueType.Value_BoolSwitch;
                                // Any other non-null object is stored unchanged as the row's
                                // value.
                                dataValue = entry.Value;
                            }
                            // The metadata loop below matches this row through identifierPath, so
                            // the path has to be built the same way as the metadata keys for unit,
                            // icon and the other settings to apply.
                            dataModel.Add(new DataModel(entry.Key, dataValue, entry.Key, identifierPath, valueType));
                        }
                    }
                }
                else
                {
                    // The placeholder object carries the localized "undefined" text, so the row
                    // has something to show for a missing value. The metadata handling below still
                    // applies to this row like any other.
                    dataModel.Add(new DataModel(entry.Key, new CustomUndefinedObject() { Value = LocalizationV2.LOCDataListUndefined }, entry.Key, identifierPath, DataModelValueType.Value));
                }

                // The whole metadata block repeats for every member because it sits inside the
                // member loop. Without a MetaData section, every row keeps the properties it was
                // constructed with.
                if (deserialized.MetaData != null)
                {
                    // Is item flagged For deletion in MetaData
                    if (deserialized.MetaData.TryGetValue("deleted", out IDictionary<string, string> deletedItems))
                    {
                        // removable is rebuilt from the "deleted" entry's keys for every member
                        // and gets the same result each time. The values stored under those keys
                        // are ignored.
                        removable = [.. deletedItems.Keys];
                    }

                    // Looks up the display name of the requested sub-struct under its full dotted
                    // path. A null entry leaves it empty, an entry without "iot.DisplayName" null.
                    if (!string.IsNullOrEmpty(nestedStructName) && deserialized.MetaData.ContainsKey(nestedStructName))
                    {
                        deserialized.MetaData[nestedStructName]?.TryGetValue("iot.DisplayName", out nestedDisplayName);
                    }

                    // Meta data is supported, parse widget specific metadata
                    foreach (var metaDataEntry in deserialized.MetaData)
                    {
                        // Only the first metadata entry whose key equals identifierPath is
                        // applied, because the loop breaks after it. Every step below
                        // works on dataModel.Last(), which is the item added for this value just
                        // above.
                        if (identifierPath.Equals(metaDataEntry.Key))
                        {
                            // When present, the metadata name replaces the key-based display name.
                            // A widget helper's non-blank sDisplayName can later replace it again
                            // in the widget branch.
                            if (metaDataEntry.Value.TryGetValue("iot.DisplayName", out string displayName))
                            {
                                dataModel.Last().DisplayName = displayName;
                            }

                            // The || short-circuits, so "iot.NestedStructIcon" wins when both keys
                            // exist, and "iot.Icon" is only looked up when the first key is
                            // absent.
                            if (metaDataEntry.Value.TryGetValue("iot.NestedStructIcon", out string iconName) ||
                                metaDataEntry.Value.TryGetValue("iot.Icon", out iconName))
                            {
                                // The icon is applied according to the item's value type at this
                                // point. A widget type is set only later, so a
                                // widget-to-be is still a NestedStruct here.
                                if (dataModel.Last().ValueType == DataModelValueType.NestedStruct)
                                {
                                    // No "None" option because otherwise every nested struct would need an icon (which is not the case, as they might already be a widget themselves)
                                    dataModel.Last().NestedStructIconSource = Constants.SupportedDeviceIcons.TryGetValue(iconName, out string iconSource) ? iconSource : Constants.SupportedDeviceIcons["TwinCAT"];
                                }
                                // For booleans and text, enable showing the icons and additional content
                                else if (dataModel.Last().ValueType == DataModelValueType.Value || dataModel.Last().ValueType == DataModelValueType.Value_BoolSwitch)
                                {
                                    // For a plain value, an unknown icon name clears the icon and
                                    // hides it, unlike the nested-struct case above, which falls
                                    // back to a default entry.
                                    if (Constants.SupportedDeviceIcons.TryGetValue(iconName, out string iconSource))
                                    {
                                        dataModel.Last().NestedStructIconSource = iconSource;
                                        dataModel.Last().IconVisible = true;
                                    }
                                    else
                                    {
                                        dataModel.Last().NestedStructIconSource = string.Empty;
                                        dataModel.Last().IconVisible = false;
                                    }
                                }
                            }

                            // Handle user rights
                            if (metaDataEntry.Value.TryGetValue("iot.PermittedUsers", out string permittedUsers) &&
                                (string.IsNullOrWhiteSpace(Settings.BrokerUserName) || !permittedUsers.Split(",").Contains(Settings.BrokerUserName)))
                            {
                                // No permissions to display this element
                                if (dataModel.Count > 0)
                                    dataModel.RemoveAt(dataModel.Count - 1);
                                // The permission test passes only when a non-blank broker user
                                // name matches one of the comma-separated entries exactly. Split
                                // does not trim, so the list "A, B" admits "A" and " B" with its
                                // leading space. On failure the row just added is removed, and the
                                // break skips every remaining metadata step, including the widget
                                // handling, for this member.
                                break;
                            }

                            // The unit text is stored as given, with no check against the value's
                            // type.
                            if (metaDataEntry.Value.TryGetValue("iot.Unit", out string unit))
                            {
                                dataModel.Last().Unit = unit;
                            }

                            // Without the key the item stays as created: writable, or read-only
                            // for an array-error row.
                            if (metaDataEntry.Value.TryGetValue("iot.ReadOnly", out string readOnly))
                            {
                                // With the key present, any text other than "true" in any letter
                                // case makes the row writable. This includes an array-error row
                                // that was created read-only.
                                dataModel.Last().ReadOnly = readOnly.Equals("true", StringComparison.CurrentCultureIgnoreCase);
                                // ShowReadOnly only controls the read-only marker. It follows
                                // ReadOnly unless the user chose to hide read-only icons, in which
                                // case it stays false.
                                dataModel.Last().ShowReadOnly = dataModel.Last().ReadOnly && !Settings.HideReadOnlyIcons;
                            }

                            // Both limits must be present. A single limit is treated like no
                            // limits, and the else branch turns progress off.
                            if (metaDataEntry.Value.TryGetValue("iot.MinValue", out string minValue) && metaDataEntry.Value.TryGetValue("iot.MaxValue", out string maxValue))
                            {
                                try
                                {
                                    // The limits are read with a dot as the decimal separator,
                                    // whatever the phone's locale. Text that does not parse simply
                                    // disables the progress bar.
                                    if (double.TryParse(minValue, CultureInfo.InvariantCulture, out double minValueDouble) &&
                                        double.TryParse(maxValue, CultureInfo.InvariantCulture, out double maxValueDouble))
                                    {
                                        // double.TryParse accepts the invariant text "NaN", so
                                        // this check is the step that keeps "NaN" limits out of
                                        // the progress range.
                                        if (!Double.IsNaN(minValueDouble) && !Double.IsNaN(maxValueDouble))
                                        {
                                            // Progress needs a strictly increasing range. For
                                            // example, "0" and "100" enable a bar from 0 to 100,
                                            // while "100" and "0", or two equal limits, turn it
                                            // off.
                                            if (minValueDouble < maxValueDouble)
                                            {
                                                // Min and Max values used for progress visualization
                                                dataModel.Last().DataMinimum = minValueDouble;
                                                // The limits are stored only in this branch. In
                                                // every other path the row keeps the minimum and
                                                // maximum it was constructed with, and only
                                                // ShowProgress changes.
                                                dataModel.Last().DataMaximum = maxValueDouble;
                                                dataModel.Last().ShowProgress = true;
                                            }
                                            else
                                            {
                                                // MinValue MaxValue declaration flagged to not be shown with progress bar
                                                dataModel.Last().ShowProgress = false;
                                            }
                                        }
                                        else
                                        {
                                            // Not a number set for minimum/maximum value
                                            dataModel.Last().ShowProgress = false;
                                        }
                                    }
                                    else
                                    {
                                        // Minimum/maximum values flagged to not be shown with progress bar
                                        dataModel.Last().ShowProgress = false;
                                    }

                                }
                                catch
                                {
                                    // Minimum/maximum values flagged to not be shown with progress bar
                                    dataModel.Last().ShowProgress = false;
                                }
                            }
                            else
                            {
                                // Minimum/maximum values flagged to not be shown with progress bar
                                dataModel.Last().ShowProgress = false;
                            }

                            if (metaDataEntry.Value.TryGetValue("iot.DecimalPrecision", out string decimalPrecision))
                            {
                                // int.Parse uses the current culture and throws on non-integer
                                // text such as "2.0", which ends the whole Serialize call. The -1
                                // below marks that no precision was given.
                                dataModel.Last().DecimalPrecision = int.Parse(decimalPrecision);
                            }
                            else
                            {
                                // 'default'
                                dataModel.Last().DecimalPrecision = -1;
                            }

                            // The light-theme and dark-theme colors are kept as raw strings, and
                            // nothing here checks that they parse.
                            if (metaDataEntry.Value.TryGetValue("iot.ValueTextColor", out string valueTextColor))
                            {
                                dataModel.Last().ValueTextColorString = valueTextColor;
                            }

                            if (metaDataEntry.Value.TryGetValue("iot.ValueTextColorDark", out string valueTextColorDark))
                            {
                                dataModel.Last().ValueTextColorDarkString = valueTextColorDark;
                            }

                            if (metaDataEntry.Value.TryGetValue("iot.WidgetType", out string widgetType))
                            {
                                // Any "iot.WidgetType" switches the item to Widget, even for an
                                // unknown name, which then gets WidgetType.None and
                                // keeps its raw value.
                                dataModel.Last().ValueType = DataModelValueType.Widget;

                                // Each known name follows the same pattern: set the widget kind,
                                // rebuild the value from the member's JSON object and the
                                // metadata, and let a non-blank sDisplayName from the data
                                // override the display name. The names are compared
                                // case-sensitively.
                                if (widgetType == "Lighting")
                                {
                                    dataModel.Last().WidgetType = DataModelWidgetType.Lighting;
                                    // The cast requires the member to be a JSON object, so a
                                    // widget type placed on a plain value makes the cast throw out
                                    // of Serialize.
                                    var lightingWidgetData = SerializeLightingWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        // displayName is reused as the out target here, so the
                                        // metadata name read earlier in this loop is overwritten.
                                        // A blank sDisplayName still leaves that earlier name on
                                        // the row, because the row was already updated before this
                                        // call.
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    // From here on, Value holds the lighting model instead of the
                                    // raw JObject the row was created with.
                                    dataModel.Last().Value = lightingWidgetData;
                                }

                                else if (widgetType == "RGBW")
                                {
                                    // The name "RGBW" selects the RGBW kind and is filled by the
                                    // RGB helper, which also reads white and color temperature.
                                    dataModel.Last().WidgetType = DataModelWidgetType.RGBW;
                                    var rgbWidgetData = SerializeRGBWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = rgbWidgetData;
                                }

                                else if (widgetType == "RGBWEL2564")
                                {
                                    // The name "RGBWEL2564" selects the LED kind, whose helper
                                    // reads separate red, green, blue and white channels.
                                    dataModel.Last().WidgetType = DataModelWidgetType.LED;
                                    var ledWidgetData = SerializeLEDWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = ledWidgetData;
                                }

                                else if (widgetType == "Blinds")
                                {
                                    // Full blinds carry position and angle values. The
                                    // "SimpleBlinds" name below uses a reduced model with position
                                    // only.
                                    dataModel.Last().WidgetType = DataModelWidgetType.Blinds;
                                    var blindsWidgetData = SerializeBlindsWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = blindsWidgetData;
                                }

                                else if (widgetType == "SimpleBlinds")
                                {
                                    dataModel.Last().WidgetType = DataModelWidgetType.SimpleBlinds;
                                    var simpleBlindsWidgetData = SerializeSimpleBlindsWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = simpleBlindsWidgetData;
                                }

                                else if (widgetType == "Plug")
                                {
                                    // The plug model holds only power state and mode data.
                                    dataModel.Last().WidgetType = DataModelWidgetType.Plug;
                                    var plugWidgetData = SerializePlugWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = plugWidgetData;
                                }

                                else if (widgetType == "AC")
                                {
                                    // The AC helper also works out the decimal precision from the
                                    // child and struct metadata.
                                    dataModel.Last().WidgetType = DataModelWidgetType.AC;
                                    var acWidgetData = SerializeACWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = acWidgetData;
                                }

                                else if (widgetType == "Ventilation")
                                {
                                    // The ventilation helper reads the current and requested
                                    // values along with their child metadata.
                                    dataModel.Last().WidgetType = DataModelWidgetType.Ventilation;
                                    var ventilationWidgetData = SerializeVentilationWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = ventilationWidgetData;
                                }

                                else if (widgetType == "TimeSwitch")
                                {
                                    // The time switch helper also stores identifierPath in its
                                    // model.
                                    dataModel.Last().WidgetType = DataModelWidgetType.TimeSwitch;
                                    var timeSwitchWidgetData = SerializeTimeSwitchWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = timeSwitchWidgetData;
                                }

                                else if (widgetType == "BarChart")
                                {
                                    // The chart helper has no display name output. The chart title
                                    // comes from the struct's "iot.DisplayName" metadata, and the
                                    // row keeps the name it was given earlier.
                                    dataModel.Last().WidgetType = DataModelWidgetType.Chart;
                                    var chartWidgetData = SerializeChartWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData);
                                    dataModel.Last().Value = chartWidgetData;
                                }

                                else if (widgetType == "ChargingStation")
                                {
                                    // The charging station helper copies its per-phase arrays
                                    // without unit conversion.
                                    dataModel.Last().WidgetType = DataModelWidgetType.ChargingStation;
                                    var chargingStationWidgetData = SerializeChargingStationWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = chargingStationWidgetData;
                                }

                                else if (widgetType == "EnergyMonitoring")
                                {
                                    // The energy monitoring helper converts the values and units
                                    // of its first three phases before returning.
                                    dataModel.Last().WidgetType = DataModelWidgetType.EnergyMonitoring;
                                    var energyMonitoringWidgetData = SerializeEnergyMonitoringWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = energyMonitoringWidgetData;
                                }

                                else if (widgetType == "General")
                                {
                                    // The general widget helper reads three value groups and three
                                    // modes, and takes color and icon from the struct metadata.
                                    dataModel.Last().WidgetType = DataModelWidgetType.General;
                                    var generalWidgetData = SerializeGeneralWidgetValue(identifierPath, (JObject)entry.Value, deserialized.MetaData, out displayName);
                                    if (!string.IsNullOrWhiteSpace(displayName))
                                    {
                                        dataModel.Last().DisplayName = displayName;
                                    }
                                    dataModel.Last().Value = generalWidgetData;
                                }

                                else
                                {
                                    dataModel.Last().WidgetType = DataModelWidgetType.None;
                                }
                            }
                            // This break ends the metadata scan once the match has been handled,
                            // so no later entries are compared for this member.
                            break;
                        }
                    }
                }
            }
            // The list keeps no trace of rows dropped for missing permission. Widget rows hold
            // their models in Value, and every other row holds the value chosen above.
            return dataModel;
        }

        /// <summary>
        /// Finds the members to list. For an empty or blank name it returns the whole top level.
        /// Otherwise it returns the JSON object reached by following the dotted path from a
        /// top-level object member, converted to a string-keyed dictionary. When the path cannot be
        /// followed it returns an empty dictionary, and Serialize then produces an empty list.
        /// </summary>
        private static IDictionary<string, object> GetStructFromJson(DataModelJson json, string nestedStructName)
        {
            // Empty nested struct name -> return  the top level object
            if (string.IsNullOrWhiteSpace(nestedStructName))
                return json.Values;

            // For a nested struct name, search recursively for the wanted substruct
            foreach (var entry in json.Values)
            {
                // Members that are not objects are passed over. A key equal to the whole requested
                // name is returned before any splitting, so a top-level key that itself contains
                // dots matches as a single name. Otherwise the first path component must equal the
                // key, e.g. "Room.Lamp" is only tried on the member "Room". A walk that fails
                // moves on to the next top-level member instead of returning.
                if (entry.Value is JObject valueStruct)
                {
                    // Found the correct substruct
                    if (entry.Key == nestedStructName)
                        return valueStruct.ToObject<Dictionary<string, object>>();

                    // Split the nested struct name
                    string[] nestedStructNames = nestedStructName.Split(".");

                    // First level does not fit -> no need to compute further
                    if (entry.Key != nestedStructNames[0])
                        continue;

                    // Traverse the struct along the identifier path
                    JObject nestedStruct = valueStruct;
                    // Walks from the second path component on, because the first one was matched
                    // against entry.Key just above. For "A.B.C", A is entry.Key, then B and C are looked
                    // up below.
                    for (int i = 1; i < nestedStructNames.Length; i++)
                    {
                        // Indexing a JObject by a missing key gives null, and the as cast gives
                        // null for arrays and plain values. Either case ends the walk at that
                        // component.
                        string nestedStructNameComponent = nestedStructNames[i];

                        // Not reachable
                        if (nestedStruct == null)
                            break;

                        // Go to the next level
                        nestedStruct = nestedStruct[nestedStructNameComponent] as JObject;
                        // Not reachable
                        if (nestedStruct == null)
                            break;
                    }

                    // Record the nested struct if readable
                    if (nestedStruct != null)
                    {
                        // Also reached when the path has a single component equal to entry.Key, but
                        // that case has already returned above.
                        return nestedStruct.ToObject<Dictionary<string, object>>();
                    }
                }
            }

            // Reached when no top-level member starts the path or every walk hit a missing or
            // non-object step.
            return new Dictionary<string, object>();
        }


        /// <summary>
        /// Builds the lighting model from the struct's fixed child keys. Each child is read only if
        /// present, so absent keys leave the model's own defaults. Child metadata is looked up
        /// under the struct path plus the child name, e.g. "Room.Lamp.nLight", and the visibility
        /// flags under the struct path itself.
        /// </summary>
        public static LightingWidgetValueModel SerializeLightingWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new LightingWidgetValueModel();
            // The name stays empty unless the data carries sDisplayName, and Serialize only
            // applies a non-blank result.
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bLight
            if (data.TryGetValue("bLight", out jsonToken))
            {
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // nLight
            if (data.TryGetValue("nLight", out jsonToken))
            {
                // The slider limits and unit come from the child's own metadata entry. Nothing
                // here checks that DimmedPercent lies between them.
                widgetValue.DimmedPercent = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nLight", out IDictionary<string, string> nLightMetadata))
                {
                    if (nLightMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Unit = unit;
                    }
                    if (nLightMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        // Double.Parse throws on bad text, so
                        // malformed limits abort the whole Serialize call rather than just this
                        // widget.
                        widgetValue.DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nLightMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                // The current mode is copied as text and is not checked against the mode list read
                // next.
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                // Each element of aModes is converted to a string and collected into a new list.
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // bLightValueVisible
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> lightingWidgetMetadata))
            {
                // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
                // white space, and throws on any other text, which aborts Serialize. The four
                // flags are independent, so each one is set only when its own key is present.
                if (lightingWidgetMetadata.TryGetValue("iot.LightValueVisible", out string isValueVisible))
                {
                    widgetValue.IsValueVisible = Boolean.Parse(isValueVisible);
                }
                if (lightingWidgetMetadata.TryGetValue("iot.LightSliderVisible", out string isSliderVisible))
                {
                    widgetValue.IsSliderVisible = Boolean.Parse(isSliderVisible);
                }
                if (lightingWidgetMetadata.TryGetValue("iot.LightModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (lightingWidgetMetadata.TryGetValue("iot.LightModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Works like the lighting helper and adds color data. Hue and saturation from the struct
        /// are turned into an RGB color, and color temperature and white are copied, the
        /// temperature with its own limits.
        /// </summary>
        public static RGBWidgetValueModel SerializeRGBWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new RGBWidgetValueModel();
            displayName = "";

            // -1 marks a hue that has not been read yet. Without nHueValue no RGBColor is set.
            // Lightness starts at 0.5, the full-strength color, for data without nSaturation.
            double hueHSL = -1;
            double satHSL = 0.5;

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bLight
            if (data.TryGetValue("bLight", out jsonToken))
            {
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // nLight
            if (data.TryGetValue("nLight", out jsonToken))
            {
                widgetValue.DimmedPercent = jsonToken?.Value<int>();
                // Dimmer limits go into the DimmedPercent fields so they stay apart from the color
                // temperature limits below.
                if (metaData.TryGetValue(identifierPath + ".nLight", out IDictionary<string, string> nLightMetadata))
                {
                    if (nLightMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Unit = unit;
                    }
                    if (nLightMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.DimmedPercent_DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nLightMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.DimmedPercent_DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // nHue
            if (data.TryGetValue("nHueValue", out jsonToken))
            {
                var nHue = jsonToken?.Value<double>();
                if (nHue != null)
                {
                    // Hue arrives in degrees and is scaled to the 0 to 1 range that FromHsla
                    // expects, e.g. 180 becomes 0.5.
                    hueHSL = (double)nHue / 360.0;
                }
            }

            // nSat
            if (data.TryGetValue("nSaturation", out jsonToken))
            {
                var nSat = jsonToken?.Value<double>();
                if (nSat != null)
                {
                    // Saturation in percent is mapped to HSL lightness, while the color's own
                    // saturation is fixed at 1. For example, 100 gives 0.5, the pure hue; 50 gives
                    // 0.75; and 0 gives 1.0, which is white.
                    satHSL = ((double)nSat / 100 * -0.5 + 1);
                }
            }

            // nK
            if (data.TryGetValue("nColorTemperature", out jsonToken))
            {
                // Color temperature limits come from the ".nColorTemperature" child metadata,
                // separate from the dimmer limits.
                widgetValue.ColorTemperature = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nColorTemperature", out IDictionary<string, string> nKelvinMetadata))
                {
                    if (nKelvinMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.ColorTemperature_DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nKelvinMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.ColorTemperature_DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // nWhite
            if (data.TryGetValue("nWhite", out jsonToken))
            {
                // White is copied as an integer and gets no limits from metadata here.
                widgetValue.White = jsonToken?.Value<int>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // The color is built only after both inputs have been read, so the order of the keys
            // in the JSON does not matter.
            if (hueHSL != -1 && satHSL != -1)
            {
                // Alpha is fixed at 1, so the resulting color is opaque.
                widgetValue.RGBColor = Color.FromHsla(hueHSL, 1, satHSL, 1);
            }

            // bLightValueVisible
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> rgbWidgetMetadata))
            {
                if (rgbWidgetMetadata.TryGetValue("iot.LightValueVisible", out string isValueVisible))
                {
                    widgetValue.IsValueVisible = Boolean.Parse(isValueVisible);
                }
                if (rgbWidgetMetadata.TryGetValue("iot.LightSliderVisible", out string isSliderVisible))
                {
                    widgetValue.IsSliderVisible = Boolean.Parse(isSliderVisible);
                }
                // bLightColorPaletteVisible
                if (rgbWidgetMetadata.TryGetValue("iot.LightColorPaletteVisible", out string isColorPaletteVisible))
                {
                    widgetValue.IsColorPaletteVisible = Boolean.Parse(isColorPaletteVisible);
                }
                if (rgbWidgetMetadata.TryGetValue("iot.LightColorTemperatureSliderVisible", out string isColorTemperatureSliderVisible))
                {
                    widgetValue.IsColorTemperatureSliderVisible = Boolean.Parse(isColorTemperatureSliderVisible);
                }
                if (rgbWidgetMetadata.TryGetValue("iot.LightWhiteSliderVisible", out string isWhiteSliderVisible))
                {
                    widgetValue.IsWhiteSliderVisible = Boolean.Parse(isWhiteSliderVisible);
                }
                if (rgbWidgetMetadata.TryGetValue("iot.LightModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (rgbWidgetMetadata.TryGetValue("iot.LightModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads plain channel values and visibility flags. Unlike the lighting helpers it reads no
        /// child metadata, so the channels get no unit or limits from here.
        /// </summary>
        public static LEDWidgetValueModel SerializeLEDWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new LEDWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bOn
            if (data.TryGetValue("bOn", out jsonToken))
            {
                // This model takes its power state from "bOn", not from the "bLight" key the
                // lighting helpers use.
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // nRed
            if (data.TryGetValue("nRed", out jsonToken))
            {
                // Channel values are copied as integers, with no range check.
                widgetValue.Red = jsonToken?.Value<int>();
            }

            // nGreen
            if (data.TryGetValue("nGreen", out jsonToken))
            {
                widgetValue.Green = jsonToken?.Value<int>();
            }

            // nBlue
            if (data.TryGetValue("nBlue", out jsonToken))
            {
                widgetValue.Blue = jsonToken?.Value<int>();
            }

            // nWhite
            if (data.TryGetValue("nWhite", out jsonToken))
            {
                widgetValue.White = jsonToken?.Value<int>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> ledWidgetMetadata))
            {
                // The slider visibility keys here carry the Led prefix, not the Light prefix used
                // by the lighting widgets.
                if (ledWidgetMetadata.TryGetValue("iot.LedRedSliderVisible", out string isRedVisible))
                {
                    widgetValue.IsRedVisible = Boolean.Parse(isRedVisible);
                }
                if (ledWidgetMetadata.TryGetValue("iot.LedGreenSliderVisible", out string isGreenVisible))
                {
                    widgetValue.IsGreenVisible = Boolean.Parse(isGreenVisible);
                }
                if (ledWidgetMetadata.TryGetValue("iot.LedBlueSliderVisible", out string isBlueVisible))
                {
                    widgetValue.IsBlueVisible = Boolean.Parse(isBlueVisible);
                }
                if (ledWidgetMetadata.TryGetValue("iot.LedWhiteSliderVisible", out string isWhiteVisible))
                {
                    widgetValue.IsWhiteVisible = Boolean.Parse(isWhiteVisible);
                }
                if (ledWidgetMetadata.TryGetValue("iot.LedModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (ledWidgetMetadata.TryGetValue("iot.LedModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads the blind's direction flags, position and angle values, each value with its own
        /// child metadata for unit and limits, plus mode data and visibility flags.
        /// </summary>
        public static BlindsWidgetValueModel SerializeBlindsWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new BlindsWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bActive
            if (data.TryGetValue("bActive", out jsonToken))
            {
                // Active and the four direction flags are copied independently; nothing here stops
                // up and down from both being true.
                widgetValue.Active = jsonToken?.Value<bool>();
            }

            // bPositionUp
            if (data.TryGetValue("bPositionUp", out jsonToken))
            {
                widgetValue.PositionUp = jsonToken?.Value<bool>();
            }

            // bPositionDown
            if (data.TryGetValue("bPositionDown", out jsonToken))
            {
                widgetValue.PositionDown = jsonToken?.Value<bool>();
            }

            // bAngleUp
            if (data.TryGetValue("bAngleUp", out jsonToken))
            {
                widgetValue.AngleUp = jsonToken?.Value<bool>();
            }

            // bAngleDown
            if (data.TryGetValue("bAngleDown", out jsonToken))
            {
                widgetValue.AngleDown = jsonToken?.Value<bool>();
            }

            // nPositionValue
            if (data.TryGetValue("nPositionValue", out jsonToken))
            {
                widgetValue.PositionValue = jsonToken?.Value<int>();
                // Position limits are looked up under the struct path plus ".nPositionValue". The
                // angle limits below use their own key, so the two ranges are independent.
                if (metaData.TryGetValue(identifierPath + ".nPositionValue", out IDictionary<string, string> nPositionMetadata))
                {
                    if (nPositionMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.PositionUnit = unit;
                    }
                    if (nPositionMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.PositionDataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nPositionMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.PositionDataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // nAngleValue
            if (data.TryGetValue("nAngleValue", out jsonToken))
            {
                // The angle has its own unit and limits, read from the ".nAngleValue" child
                // metadata.
                widgetValue.AngleValue = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nAngleValue", out IDictionary<string, string> nAngleMetadata))
                {
                    if (nAngleMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.AngleUnit = unit;
                    }
                    if (nAngleMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.AngleDataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nAngleMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.AngleDataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> blindsWidgetMetadata))
            {
                // The visibility keys carry the Blinds prefix. The simple blinds helper reads only
                // the position slider flag from this same set.
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsPositionValueVisible", out string isPositionValueVisible))
                {
                    widgetValue.IsPositionValueVisible = Boolean.Parse(isPositionValueVisible);
                }
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsPositionSliderVisible", out string isPositionSliderVisible))
                {
                    widgetValue.IsPositionSliderVisible = Boolean.Parse(isPositionSliderVisible);
                }
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsAngleValueVisible", out string isAngleValueVisible))
                {
                    widgetValue.IsAngleValueVisible = Boolean.Parse(isAngleValueVisible);
                }
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsAngleSliderVisible", out string isAngleSliderVisible))
                {
                    widgetValue.IsAngleSliderVisible = Boolean.Parse(isAngleSliderVisible);
                }
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// A reduced blinds model with up, down and position, plus a precomputed progress fraction
        /// for the position.
        /// </summary>
        public static SimpleBlindsWidgetValueModel SerializeSimpleBlindsWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new SimpleBlindsWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bPositionUp
            if (data.TryGetValue("bPositionUp", out jsonToken))
            {
                widgetValue.PositionUp = jsonToken?.Value<bool>();
            }

            // bPositionDown
            if (data.TryGetValue("bPositionDown", out jsonToken))
            {
                widgetValue.PositionDown = jsonToken?.Value<bool>();
            }

            // nPositionValue
            if (data.TryGetValue("nPositionValue", out jsonToken))
            {
                widgetValue.PositionValue = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nPositionValue", out IDictionary<string, string> nPositionMetadata))
                {
                    if (nPositionMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.PositionDataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nPositionMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.PositionDataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                    // Progress is computed only when the child metadata exists, after both limits
                    // have been read; e.g. position 30 with limits 0 and 100 gives 0.3. A missing
                    // limit uses whatever value the model already holds. Equal limits give a zero
                    // divisor, which floating-point division turns into an infinite or NaN result
                    // rather than an exception.
                    widgetValue.Progress = (widgetValue.PositionValue - widgetValue.PositionDataMinimum) / (widgetValue.PositionDataMaximum - widgetValue.PositionDataMinimum);
                }
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> blindsWidgetMetadata))
            {
                if (blindsWidgetMetadata.TryGetValue("iot.BlindsPositionSliderVisible", out string isPositionSliderVisible))
                {
                    // This helper reads no other visibility flag; the blinds value, angle and mode
                    // flags do not apply here.
                    widgetValue.IsPositionSliderVisible = Boolean.Parse(isPositionSliderVisible);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// The simplest widget: power state, current mode, mode list and two mode flags.
        /// </summary>
        public static PlugWidgetValueModel SerializePlugWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new PlugWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bOn
            if (data.TryGetValue("bOn", out jsonToken))
            {
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> plugWidgetMetadata))
            {
                // The plug flags use the Plug prefix, so lighting or blinds mode keys on the same
                // struct have no effect here.
                if (plugWidgetMetadata.TryGetValue("iot.PlugModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (plugWidgetMetadata.TryGetValue("iot.PlugModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads the AC mode number, current and requested temperature, three mode selections each
        /// paired with its option list, and visibility flags.
        /// </summary>
        public static ACWidgetValueModel SerializeACWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new ACWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // nAcMode
            if (data.TryGetValue("nAcMode", out jsonToken))
            {
                // AcMode is kept as a raw integer, with no mapping to names here.
                widgetValue.AcMode = jsonToken?.Value<int>();
            }

            // nTemperature
            if (data.TryGetValue("nTemperature", out jsonToken))
            {
                // Temperature is read as a double, so fractional readings are kept. Its unit,
                // limits and precision come from the ".nTemperature" child metadata.
                widgetValue.CurrentTemperature = jsonToken?.Value<double>();
                if (metaData.TryGetValue(identifierPath + ".nTemperature", out IDictionary<string, string> nTemperatureMetadata))
                {
                    if (nTemperatureMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Unit = unit;
                    }
                    if (nTemperatureMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nTemperatureMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                    if (nTemperatureMetadata.TryGetValue("iot.DecimalPrecision", out string decimalPrecision))
                    {
                        // Int32.Parse throws on non-integer text, which ends Serialize. The
                        // struct-level key below can still replace this value.
                        widgetValue.DecimalPrecision = Int32.Parse(decimalPrecision);
                    }
                }
            }

            // nTemperatureRequest
            if (data.TryGetValue("nTemperatureRequest", out jsonToken))
            {
                // The requested temperature is also a double and has no metadata of its own.
                widgetValue.TemperatureRequest = jsonToken?.Value<double>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // sMode_Strength
            if (data.TryGetValue("sMode_Strength", out jsonToken))
            {
                // Strength and lamella modes follow the same pairing of value and list as sMode
                // and aModes.
                widgetValue.ModeStrength = jsonToken?.Value<string>();
            }

            // aModes_Strength
            if (data.TryGetValue("aModes_Strength", out jsonToken))
            {
                widgetValue.ModesStrength = jsonToken?.Values<string>().ToList();
            }

            // sMode_Lamella
            if (data.TryGetValue("sMode_Lamella", out jsonToken))
            {
                widgetValue.ModeLamella = jsonToken?.Value<string>();
            }

            // aModes_Lamella
            if (data.TryGetValue("aModes_Lamella", out jsonToken))
            {
                widgetValue.ModesLamella = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> acWidgetMetadata))
            {
                // The struct-level precision is applied after the child one, so it wins when it
                // parses to a non-zero integer. For example, child "1" and struct "2" give 2,
                // while struct "0" or "x" keeps 1. Unlike the child key, bad text here is ignored
                // instead of thrown.
                if (acWidgetMetadata.TryGetValue("iot.DecimalPrecision", out string decimalPrecision) &&
                    Int32.TryParse(decimalPrecision, out int decimalPrecisionInt) && decimalPrecisionInt != 0)
                {
                    widgetValue.DecimalPrecision = decimalPrecisionInt;
                }
                if (acWidgetMetadata.TryGetValue("iot.ACValueRequestVisible", out string isTemperatureRequestVisible))
                {
                    widgetValue.IsTemperatureRequestVisible = Boolean.Parse(isTemperatureRequestVisible);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACSliderVisible", out string isSliderVisible))
                {
                    widgetValue.IsSliderVisible = Boolean.Parse(isSliderVisible);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeStrengthVisible", out string isModeStrengthVisible))
                {
                    widgetValue.IsModeStrengthVisible = Boolean.Parse(isModeStrengthVisible);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeStrengthChangeable", out string isModeStrengthChangeable))
                {
                    widgetValue.IsModeStrengthChangeable = Boolean.Parse(isModeStrengthChangeable);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeLamellaVisible", out string isModeLamellaVisible))
                {
                    widgetValue.IsModeLamellaVisible = Boolean.Parse(isModeLamellaVisible);
                }
                if (acWidgetMetadata.TryGetValue("iot.ACModeLamellaChangeable", out string isModeLamellaChangeable))
                {
                    widgetValue.IsModeLamellaChangeable = Boolean.Parse(isModeLamellaChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads power state, the current value with its child metadata, the requested value, modes
        /// and visibility flags.
        /// </summary>
        public static VentilationWidgetValueModel SerializeVentilationWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            VentilationWidgetValueModel widgetValue = new();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bOn
            if (data.TryGetValue("bOn", out jsonToken))
            {
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // nValue
            if (data.TryGetValue("nValue", out jsonToken))
            {
                // The unit and limits of the current value come from the ".nValue" child metadata;
                // the requested value gets none of its own.
                widgetValue.CurrentValue = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nValue", out IDictionary<string, string> nValueMetadata))
                {
                    if (nValueMetadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Unit = unit;
                    }
                    if (nValueMetadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nValueMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // nValueRequest
            if (data.TryGetValue("nValueRequest", out jsonToken))
            {
                widgetValue.ValueRequest = jsonToken?.Value<int>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> ventilationWidgetMetadata))
            {
                // Five independent flags; each one is set only when its key is present.
                if (ventilationWidgetMetadata.TryGetValue("iot.VentilationOnSwitchVisible", out string isOnSwitchVisible))
                {
                    widgetValue.IsOnSwitchVisible = Boolean.Parse(isOnSwitchVisible);
                }
                if (ventilationWidgetMetadata.TryGetValue("iot.VentilationValueRequestVisible", out string isValueRequestVisible))
                {
                    widgetValue.IsValueRequestVisible = Boolean.Parse(isValueRequestVisible);
                }
                if (ventilationWidgetMetadata.TryGetValue("iot.VentilationSliderVisible", out string isSliderVisible))
                {
                    widgetValue.IsSliderVisible = Boolean.Parse(isSliderVisible);
                }
                if (ventilationWidgetMetadata.TryGetValue("iot.VentilationModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (ventilationWidgetMetadata.TryGetValue("iot.VentilationModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads the on state, start and end time of day, start and end date, a yearly flag, the
        /// seven weekday flags, modes and visibility flags.
        /// </summary>
        public static TimeSwitchWidgetValueModel SerializeTimeSwitchWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            // StructName keeps the full path of the struct. It is the only widget model in this
            // class that records the path.
            var widgetValue = new TimeSwitchWidgetValueModel()
            {
                StructName = identifierPath
            };
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bOn
            if (data.TryGetValue("bOn", out jsonToken))
            {
                widgetValue.IsTurnedOn = jsonToken?.Value<bool>();
            }

            // tStartTime
            if (data.TryGetValue("tStartTime", out jsonToken))
            {
                double? milliseconds = jsonToken?.Value<double>();
                // Times arrive in milliseconds, e.g. 3600000 becomes one hour. A null result from
                // the token leaves the time null.
                widgetValue.StartTime = milliseconds.HasValue ? TimeSpan.FromMilliseconds(milliseconds.Value) : null;
            }

            // tEndTime
            if (data.TryGetValue("tEndTime", out jsonToken))
            {
                double? milliseconds = jsonToken?.Value<double>();
                widgetValue.EndTime = milliseconds.HasValue ? TimeSpan.FromMilliseconds(milliseconds.Value) : null;
            }

            // dStartDate
            if (data.TryGetValue("dStartDate", out jsonToken))
            {
                double? seconds = jsonToken?.Value<double>();
                // Dates arrive as seconds since the Unix epoch and become UTC DateTime values,
                // because DateTime.UnixEpoch has UTC kind; e.g. 86400 is one day after the epoch
                // at midnight.
                widgetValue.StartDate = seconds.HasValue ? DateTime.UnixEpoch.AddSeconds(seconds.Value) : null;
            }

            // dEndDate
            if (data.TryGetValue("dEndDate", out jsonToken))
            {
                double? seconds = jsonToken?.Value<double>();
                widgetValue.EndDate = seconds.HasValue ? DateTime.UnixEpoch.AddSeconds(seconds.Value) : null;
            }

            // bYearly
            if (data.TryGetValue("bYearly", out jsonToken))
            {
                // The yearly flag and the weekday flags are copied as they are; nothing here
                // checks them against the dates.
                widgetValue.Yearly = jsonToken?.Value<bool>();
            }

            // bMonday
            if (data.TryGetValue("bMonday", out jsonToken))
            {
                // Each weekday has its own key, so a struct missing some days leaves those flags
                // at the model's defaults.
                widgetValue.Monday = jsonToken?.Value<bool>();
            }

            // bTuesday
            if (data.TryGetValue("bTuesday", out jsonToken))
            {
                widgetValue.Tuesday = jsonToken?.Value<bool>();
            }

            // bWednesday
            if (data.TryGetValue("bWednesday", out jsonToken))
            {
                widgetValue.Wednesday = jsonToken?.Value<bool>();
            }

            // bThursday
            if (data.TryGetValue("bThursday", out jsonToken))
            {
                widgetValue.Thursday = jsonToken?.Value<bool>();
            }

            // bFriday
            if (data.TryGetValue("bFriday", out jsonToken))
            {
                widgetValue.Friday = jsonToken?.Value<bool>();
            }

            // bSaturday
            if (data.TryGetValue("bSaturday", out jsonToken))
            {
                widgetValue.Saturday = jsonToken?.Value<bool>();
            }

            // bSunday
            if (data.TryGetValue("bSunday", out jsonToken))
            {
                widgetValue.Sunday = jsonToken?.Value<bool>();
            }

            // sMode
            if (data.TryGetValue("sMode", out jsonToken))
            {
                widgetValue.Mode = jsonToken?.Value<string>();
            }

            // aModes
            if (data.TryGetValue("aModes", out jsonToken))
            {
                widgetValue.Modes = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> timeSwitchWidgetMetadata))
            {
                // The visibility keys carry the TimeSwitch prefix, and one flag covers all seven
                // weekdays together.
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchStartTimeVisible", out string isStartTimeVisible))
                {
                    widgetValue.IsStartTimeVisible = Boolean.Parse(isStartTimeVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchEndTimeVisible", out string isEndTimeVisible))
                {
                    widgetValue.IsEndTimeVisible = Boolean.Parse(isEndTimeVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchStartDateVisible", out string isStartDateVisible))
                {
                    widgetValue.IsStartDateVisible = Boolean.Parse(isStartDateVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchEndDateVisible", out string isEndDateVisible))
                {
                    widgetValue.IsEndDateVisible = Boolean.Parse(isEndDateVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchDateYearlyVisible", out string isDateYearlyVisible))
                {
                    widgetValue.IsDateYearlyVisible = Boolean.Parse(isDateYearlyVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchDaysVisible", out string isDaysVisible))
                {
                    widgetValue.IsDaysVisible = Boolean.Parse(isDaysVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchModeVisible", out string isModeVisible))
                {
                    widgetValue.IsModeVisible = Boolean.Parse(isModeVisible);
                }
                if (timeSwitchWidgetMetadata.TryGetValue("iot.TimeSwitchModeChangeable", out string isModeChangeable))
                {
                    widgetValue.IsModeChangeable = Boolean.Parse(isModeChangeable);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Builds the bar chart model from up to two integer series, series identifiers and legend
        /// labels. It then applies title, legend, value labels, axis titles, unit, limits and bar
        /// colors from the struct metadata, and finally rebuilds the chart.
        /// </summary>
        public static ChartWidgetValueModel SerializeChartWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData)
        {
            var widgetValue = new ChartWidgetValueModel();

            // aDataSeries
            if (data.TryGetValue("aDataSeries", out JToken jsonToken))
            {
                ObservableCollection<int> firstDataSeries = [];
                // Each element is converted to int and added to a new observable collection, so
                // the model receives a fresh collection rather than a view of the JSON.
                foreach (var item in jsonToken.Values<int>())
                {
                    firstDataSeries.Add(item);
                }
                widgetValue.FirstDataSeries = firstDataSeries;
            }

            // aComparismDataSeries
            if (data.TryGetValue("aComparismDataSeries", out jsonToken))
            {
                // The optional second series goes into ComparismDataSeries and is built the same
                // way.
                ObservableCollection<int> comparismDataSeries = [];
                foreach (var item in jsonToken.Values<int>())
                {
                    comparismDataSeries.Add(item);
                }
                widgetValue.ComparismDataSeries = comparismDataSeries;
            }

            // aDataSeriesIdentifier
            if (data.TryGetValue("aDataSeriesIdentifier", out jsonToken))
            {
                // Identifiers and legend labels are copied into string arrays.
                List<string> dataSeriesIdentifiers = [.. jsonToken.Values<string>()];
                widgetValue.DataSeriesIdentifier = dataSeriesIdentifiers.ToArray();
            }

            // aLegendLabels
            if (data.TryGetValue("aLegendLabels", out jsonToken))
            {
                List<string> legendLabels = [.. jsonToken.Values<string>()];
                widgetValue.LegendLabels = legendLabels.ToArray();
            }

            // Chart Metadata Values
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> chartWidgetMetadata))
            {
                if (chartWidgetMetadata.TryGetValue("iot.DisplayName", out string displayName))
                {
                    // The metadata name is used only when the model has no title yet.
                    widgetValue.ChartTitle = string.IsNullOrWhiteSpace(widgetValue.ChartTitle) ? displayName : widgetValue.ChartTitle;
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartLegendVisible", out string isLegendVisible))
                {
                    // The flag maps to a legend at the top or a hidden legend, and Boolean.Parse
                    // throws on any other text.
                    widgetValue.LegendVisible = Boolean.Parse(isLegendVisible) ? LiveChartsCore.Measure.LegendPosition.Top : LiveChartsCore.Measure.LegendPosition.Hidden;
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartValuesVisible", out string isValuesVisible))
                {
                    widgetValue.ValuesVisible = Boolean.Parse(isValuesVisible);
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartYAxisLabel", out string yAxisLabel))
                {
                    // The Y-axis label is stored as IdentifierAxisTitle and the X-axis label as
                    // ValueAxisTitle.
                    widgetValue.IdentifierAxisTitle = yAxisLabel;
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartXAxisLabel", out string xAxisLabel))
                {
                    widgetValue.ValueAxisTitle = xAxisLabel;
                }
                if (chartWidgetMetadata.TryGetValue("iot.Unit", out string unit))
                {
                    widgetValue.ValueAxisUnit = unit;
                }
                if (chartWidgetMetadata.TryGetValue("iot.MinValue", out string minValue))
                {
                    // Chart limits are parsed as integers with Int32.Parse, so "10.5" throws,
                    // unlike the double limits used elsewhere.
                    widgetValue.DataMinimum = Int32.Parse(minValue);
                }
                if (chartWidgetMetadata.TryGetValue("iot.MaxValue", out string maxValue))
                {
                    widgetValue.DataMaximum = Int32.Parse(maxValue);
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartBarColor1", out string barFillColor1))
                {
                    // Both bar colors are kept as strings.
                    widgetValue.BarFillColor1 = barFillColor1;
                }
                if (chartWidgetMetadata.TryGetValue("iot.ChartBarColor2", out string barFillColor2))
                {
                    widgetValue.BarFillColor2 = barFillColor2;
                }
            }

            // Trigger bar chart creation
            widgetValue.ReloadBarChart();

            // Returned after ReloadBarChart has run with every property set above.
            return widgetValue;
        }

        /// <summary>
        /// Reads status text, battery level, total power, per-phase arrays for maximum power,
        /// current power, amperage and voltage, charging time and energy, plus three visibility
        /// flags. Unlike the energy monitoring helper, it converts no units.
        /// </summary>
        public static ChargingStationWidgetValueModel SerializeChargingStationWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new ChargingStationWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // sStatus
            if (data.TryGetValue("sStatus", out jsonToken))
            {
                widgetValue.Status = jsonToken?.Value<string>();
            }

            // nBatteryLevel
            if (data.TryGetValue("nBatteryLevel", out jsonToken))
            {
                // The battery level is read as a ushort.
                widgetValue.BatteryLevel = jsonToken?.Value<ushort>();
            }

            // nCurrentPower
            if (data.TryGetValue("nCurrentPower", out jsonToken))
            {
                widgetValue.CurrentPower = jsonToken?.Value<double>();
            }

            // aThreePhaseMaxPower
            if (data.TryGetValue("aThreePhaseMaxPower", out jsonToken))
            {
                List<double> threePhasePowers = [];
                // Each phase array is copied into a fresh double array of whatever length the data
                // has; nothing here enforces three entries.
                threePhasePowers.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseMaxPower = threePhasePowers.ToArray();
            }

            // aThreePhaseCurrentPower
            if (data.TryGetValue("aThreePhaseCurrentPower", out jsonToken))
            {
                List<double> threePhasePowers = [];
                threePhasePowers.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseCurrentPower = threePhasePowers.ToArray();
            }

            // aThreePhaseAmperage
            if (data.TryGetValue("aThreePhaseAmperage", out jsonToken))
            {
                List<double> threePhaseAmperages = [];
                threePhaseAmperages.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseAmperage = threePhaseAmperages.ToArray();
            }

            // aThreePhaseVoltage
            if (data.TryGetValue("aThreePhaseVoltage", out jsonToken))
            {
                List<double> threePhaseVoltages = [];
                threePhaseVoltages.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseVoltage = threePhaseVoltages.ToArray();
            }

            // nChargingTime
            if (data.TryGetValue("nChargingTime", out jsonToken))
            {
                // Charging time is read as an unsigned integer.
                widgetValue.ChargingTime = jsonToken?.Value<uint>();
            }

            // nChargingEnergy
            if (data.TryGetValue("nChargingEnergy", out jsonToken))
            {
                widgetValue.ChargingEnergy = jsonToken?.Value<double>();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> chargingStationWidgetMetadata))
            {
                if (chargingStationWidgetMetadata.TryGetValue("iot.ChargingStationReserveVisible", out string isReserveButtonVisible))
                {
                    widgetValue.IsReserveButtonVisible = Boolean.Parse(isReserveButtonVisible);
                }
                // Phase 2 and phase 3 each have their own visibility flag; there is none for phase
                // 1.
                if (chargingStationWidgetMetadata.TryGetValue("iot.ChargingStationPhase2Visible", out string isPhase2Visible))
                {
                    widgetValue.IsPhase2Visible = Boolean.Parse(isPhase2Visible);
                }
                if (chargingStationWidgetMetadata.TryGetValue("iot.ChargingStationPhase3Visible", out string isPhase3Visible))
                {
                    widgetValue.IsPhase3Visible = Boolean.Parse(isPhase3Visible);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads status, per-phase power, amperage and voltage arrays each with a parallel unit
        /// array, a power quality factor, and total power and energy with their units. It then
        /// normalizes the values and units of the first three phases through
        /// ElectricalUnitsConverter before applying the phase visibility flags.
        /// </summary>
        public static EnergyMonitoringWidgetValueModel SerializeEnergyMonitoringWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new EnergyMonitoringWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // sStatus
            if (data.TryGetValue("sStatus", out jsonToken))
            {
                widgetValue.Status = jsonToken?.Value<string>();
            }

            // aThreePhaseMaxPower
            if (data.TryGetValue("aThreePhaseMaxPower", out jsonToken))
            {
                List<double> threePhasePowers = [];
                threePhasePowers.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseMaxPower = threePhasePowers.ToArray();
            }

            // aThreePhaseCurrentPower
            if (data.TryGetValue("aThreePhaseCurrentPower", out jsonToken))
            {
                List<double> threePhasePowers = [];
                threePhasePowers.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseCurrentPower = threePhasePowers.ToArray();
            }

            // aThreePhasePowerUnits
            if (data.TryGetValue("aThreePhasePowerUnits", out jsonToken))
            {
                List<string> threePhasePowerUnits = [];
                // Unit arrays pair with value arrays by index: the unit at position i belongs to
                // the value at position i.
                threePhasePowerUnits.AddRange(jsonToken.Values<string>());
                widgetValue.ThreePhasePowerUnits = threePhasePowerUnits.ToArray();
            }

            // aThreePhaseAmperage
            if (data.TryGetValue("aThreePhaseAmperage", out jsonToken))
            {
                List<double> threePhaseAmperages = [];
                threePhaseAmperages.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseAmperage = threePhaseAmperages.ToArray();
            }

            // aThreePhaseAmperageUnits
            if (data.TryGetValue("aThreePhaseAmperageUnits", out jsonToken))
            {
                List<string> threePhaseAmperageUnits = [];
                threePhaseAmperageUnits.AddRange(jsonToken.Values<string>());
                widgetValue.ThreePhaseAmperageUnits = threePhaseAmperageUnits.ToArray();
            }
            
            // nPowerQualityFactor
            if (data.TryGetValue("nPowerQualityFactor", out jsonToken))
            {
                // The quality factor is copied as a plain double, with no unit and no conversion.
                widgetValue.PowerQualityFactor = jsonToken?.Value<double>();
            }

            // aThreePhaseVoltage
            if (data.TryGetValue("aThreePhaseVoltage", out jsonToken))
            {
                List<double> threePhaseVoltages = [];
                threePhaseVoltages.AddRange(jsonToken.Values<double>());
                widgetValue.ThreePhaseVoltage = threePhaseVoltages.ToArray();
            }

            // aThreePhaseVoltageUnits
            if (data.TryGetValue("aThreePhaseVoltageUnits", out jsonToken))
            {
                List<string> threePhaseVoltageUnits = [];
                threePhaseVoltageUnits.AddRange(jsonToken.Values<string>());
                widgetValue.ThreePhaseVoltageUnits = threePhaseVoltageUnits.ToArray();
            }

            // nCurrentPower
            if (data.TryGetValue("nCurrentPower", out jsonToken))
            {
                widgetValue.CurrentPower = jsonToken?.Value<double>();
            }

            // sPowerUnit
            if (data.TryGetValue("sPowerUnit", out jsonToken))
            {
                // The total power and energy keep the unit text they arrive with; only the
                // per-phase arrays are converted below.
                widgetValue.PowerUnit = jsonToken?.Value<string>();
            }

            // nEnergy
            if (data.TryGetValue("nEnergy", out jsonToken))
            {
                widgetValue.Energy = jsonToken?.Value<double>();
            }

            // sEnergyUnit
            if (data.TryGetValue("sEnergyUnit", out jsonToken))
            {
                widgetValue.EnergyUnit = jsonToken?.Value<string>();
            }

            // Internal unit conversion
            for (int i = 0; i < 3; i++)
            {
                // Each quantity of each of the first three phases is handled only when both the
                // value and its unit exist at that index; a phase missing from either array is
                // left unchanged. Enum.TryParse here is case-sensitive and also accepts numeric
                // text.
                if (widgetValue.ThreePhaseAmperage.Length > i && widgetValue.ThreePhaseAmperageUnits.Length > i && Enum.TryParse(widgetValue.ThreePhaseAmperageUnits[i], out CurrentUnit amperageUnit))
                {
                    // Value and unit are passed by reference, so the converter rewrites the array
                    // element and the local unit in place, and the new unit is then written back
                    // as text.
                    ElectricalUnitsConverter.ConvertCurrent(ref widgetValue.ThreePhaseAmperage[i], ref amperageUnit, 3);
                    widgetValue.ThreePhaseAmperageUnits[i] = amperageUnit.ToString();
                }
                else if (widgetValue.ThreePhaseAmperage.Length > i && widgetValue.ThreePhaseAmperageUnits.Length > i)
                {
                    // Unit text that names no known unit becomes "#?", and the value stays
                    // unconverted.
                    widgetValue.ThreePhaseAmperageUnits[i] = "#?";
                }

                if (widgetValue.ThreePhaseVoltage.Length > i && widgetValue.ThreePhaseVoltageUnits.Length > i && Enum.TryParse(widgetValue.ThreePhaseVoltageUnits[i], out VoltageUnit voltageUnit))
                {
                    ElectricalUnitsConverter.ConvertVoltage(ref widgetValue.ThreePhaseVoltage[i], ref voltageUnit, 3);
                    widgetValue.ThreePhaseVoltageUnits[i] = voltageUnit.ToString();
                }
                else if (widgetValue.ThreePhaseVoltage.Length > i && widgetValue.ThreePhaseVoltageUnits.Length > i)
                {
                    widgetValue.ThreePhaseVoltageUnits[i] = "#?";
                }

                if (widgetValue.ThreePhaseCurrentPower.Length > i && widgetValue.ThreePhasePowerUnits.Length > i && Enum.TryParse(widgetValue.ThreePhasePowerUnits[i], out PowerUnit powerUnit))
                {
                    // Current and maximum power for a phase are converted together, so both share
                    // one unit. A phase missing from a shorter max-power array converts with 0.
                    double maxPower = widgetValue.ThreePhaseMaxPower.Length > i ? widgetValue.ThreePhaseMaxPower[i] : 0;
                    ElectricalUnitsConverter.ConvertPower(ref widgetValue.ThreePhaseCurrentPower[i], ref maxPower, ref powerUnit, 3);
                    // maxPower is a local copy, so it is written back only where the max power
                    // array has that phase.
                    if (widgetValue.ThreePhaseMaxPower.Length > i)
                        widgetValue.ThreePhaseMaxPower[i] = maxPower;
                    widgetValue.ThreePhasePowerUnits[i] = powerUnit.ToString();
                }
                else if (widgetValue.ThreePhaseCurrentPower.Length > i && widgetValue.ThreePhasePowerUnits.Length > i)
                {
                    widgetValue.ThreePhasePowerUnits[i] = "#?";
                }
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> energyMonitoringWidgetMetadata))
            {
                if (energyMonitoringWidgetMetadata.TryGetValue("iot.EnergyMonitoringPhase2Visible", out string isPhase2Visible))
                {
                    widgetValue.IsPhase2Visible = Boolean.Parse(isPhase2Visible);
                }
                if (energyMonitoringWidgetMetadata.TryGetValue("iot.EnergyMonitoringPhase3Visible", out string isPhase3Visible))
                {
                    widgetValue.IsPhase3Visible = Boolean.Parse(isPhase3Visible);
                }
            }

            return widgetValue;
        }

        /// <summary>
        /// Reads a boolean Value1, two numeric values each with child metadata and up/down flags,
        /// and three mode selections with their lists. From the struct metadata it also reads many
        /// visibility flags, a color and an icon.
        /// </summary>
        public static GeneralWidgetValueModel SerializeGeneralWidgetValue(string identifierPath, JObject data, IDictionary<string, IDictionary<string, string>> metaData, out string displayName)
        {
            var widgetValue = new GeneralWidgetValueModel();
            displayName = "";

            if (data.TryGetValue("sDisplayName", out JToken jsonToken))
            {
                displayName = jsonToken?.Value<string>();
            }

            // bValue1
            if (data.TryGetValue("bValue1", out jsonToken))
            {
                widgetValue.Value1 = jsonToken?.Value<bool>();
            }

            // nValue2
            if (data.TryGetValue("nValue2", out jsonToken))
            {
                // Value2 and Value3 are handled alike, each with its own child metadata key, e.g.
                // the struct path plus ".nValue2".
                widgetValue.Value2 = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nValue2", out IDictionary<string, string> nValue2Metadata))
                {
                    if (nValue2Metadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Value2Unit = unit;
                    }
                    if (nValue2Metadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.Value2DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nValue2Metadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.Value2DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // bValue2Up
            if (data.TryGetValue("bValue2Up", out jsonToken))
            {
                // The up and down flags of each value are copied independently of the value and
                // its limits.
                widgetValue.Value2Up = jsonToken?.Value<bool>();
            }

            // bValue2Down
            if (data.TryGetValue("bValue2Down", out jsonToken))
            {
                widgetValue.Value2Down = jsonToken?.Value<bool>();
            }

            // nValue3
            if (data.TryGetValue("nValue3", out jsonToken))
            {
                widgetValue.Value3 = jsonToken?.Value<int>();
                if (metaData.TryGetValue(identifierPath + ".nValue3", out IDictionary<string, string> nValue3Metadata))
                {
                    if (nValue3Metadata.TryGetValue("iot.Unit", out string unit))
                    {
                        widgetValue.Value3Unit = unit;
                    }
                    if (nValue3Metadata.TryGetValue("iot.MinValue", out string minValue))
                    {
                        widgetValue.Value3DataMinimum = Double.Parse(minValue, CultureInfo.InvariantCulture);
                    }
                    if (nValue3Metadata.TryGetValue("iot.MaxValue", out string maxValue))
                    {
                        widgetValue.Value3DataMaximum = Double.Parse(maxValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            // bValue3Up
            if (data.TryGetValue("bValue3Up", out jsonToken))
            {
                widgetValue.Value3Up = jsonToken?.Value<bool>();
            }

            // bValue3Down
            if (data.TryGetValue("bValue3Down", out jsonToken))
            {
                widgetValue.Value3Down = jsonToken?.Value<bool>();
            }

            // sMode1
            if (data.TryGetValue("sMode1", out jsonToken))
            {
                // The three modes each pair a current text with an option list, in the same form
                // as sMode and aModes elsewhere.
                widgetValue.Mode1 = jsonToken?.Value<string>();
            }

            // aModes1
            if (data.TryGetValue("aModes1", out jsonToken))
            {
                widgetValue.Modes1 = jsonToken?.Values<string>().ToList();
            }

            // sMode2
            if (data.TryGetValue("sMode2", out jsonToken))
            {
                widgetValue.Mode2 = jsonToken?.Value<string>();
            }

            // aModes2
            if (data.TryGetValue("aModes2", out jsonToken))
            {
                widgetValue.Modes2 = jsonToken?.Values<string>().ToList();
            }

            // sMode3
            if (data.TryGetValue("sMode3", out jsonToken))
            {
                widgetValue.Mode3 = jsonToken?.Value<string>();
            }

            // aModes3
            if (data.TryGetValue("aModes3", out jsonToken))
            {
                widgetValue.Modes3 = jsonToken?.Values<string>().ToList();
            }

            // Visibility metadata
            if (metaData.TryGetValue(identifierPath, out IDictionary<string, string> generalWidgetMetadata))
            {
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue1SwitchVisible", out string isValue1SwitchVisible))
                {
                    widgetValue.IsValue1SwitchVisible = Boolean.Parse(isValue1SwitchVisible);
                }

                if (generalWidgetMetadata.TryGetValue("iot.GeneralWidgetColor", out string color))
                {
                    // Color text that does not parse falls back to white. Without the key, the
                    // model keeps its own default color.
                    widgetValue.Color = Color.TryParse(color, out Color parsedColor) && parsedColor != null ? parsedColor : Colors.White;
                }

                // As for row icons, "iot.GeneralWidgetIcon" takes precedence and "iot.Icon" is
                // only read when it is absent. The name is stored as given and is not looked up in
                // the icon table.
                if (generalWidgetMetadata.TryGetValue("iot.GeneralWidgetIcon", out string icon) ||
                    generalWidgetMetadata.TryGetValue("iot.Icon", out icon))
                {
                    widgetValue.Icon = icon;
                }

                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue2Visible", out string isValue2Visible))
                {
                    // The value 2 and value 3 flag groups mirror each other, each governing its
                    // value's visibility, slider, slider values and slider buttons.
                    widgetValue.IsValue2Visible = Boolean.Parse(isValue2Visible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue2SliderVisible", out string isValue2SliderVisible))
                {
                    widgetValue.IsValue2SliderVisible = Boolean.Parse(isValue2SliderVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue2SliderValuesVisible", out string isValue2SliderValuesVisible))
                {
                    widgetValue.IsValue2SliderValuesVisible = Boolean.Parse(isValue2SliderValuesVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue2SliderButtonsVisible", out string isValue2SliderButtonsVisible))
                {
                    widgetValue.IsValue2SliderButtonsVisible = Boolean.Parse(isValue2SliderButtonsVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue2SliderButtonsInverted", out string isValue2SliderButtonsInverted))
                {
                    widgetValue.IsValue2SliderButtonsInverted = Boolean.Parse(isValue2SliderButtonsInverted);
                }

                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue3Visible", out string isValue3Visible))
                {
                    widgetValue.IsValue3Visible = Boolean.Parse(isValue3Visible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue3SliderVisible", out string isValue3SliderVisible))
                {
                    widgetValue.IsValue3SliderVisible = Boolean.Parse(isValue3SliderVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue3SliderValuesVisible", out string isValue3SliderValuesVisible))
                {
                    widgetValue.IsValue3SliderValuesVisible = Boolean.Parse(isValue3SliderValuesVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue3SliderButtonsVisible", out string isValue3SliderButtonsVisible))
                {
                    widgetValue.IsValue3SliderButtonsVisible = Boolean.Parse(isValue3SliderButtonsVisible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralValue3SliderButtonsInverted", out string isValue3SliderButtonsInverted))
                {
                    widgetValue.IsValue3SliderButtonsInverted = Boolean.Parse(isValue3SliderButtonsInverted);
                }

                // The mode flags come in visible and changeable pairs, one pair for each of the
                // three modes.
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode1Visible", out string isMode1Visible))
                {
                    widgetValue.IsMode1Visible = Boolean.Parse(isMode1Visible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode1Changeable", out string isMode1Changeable))
                {
                    widgetValue.IsMode1Changeable = Boolean.Parse(isMode1Changeable);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode2Visible", out string isMode2Visible))
                {
                    widgetValue.IsMode2Visible = Boolean.Parse(isMode2Visible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode2Changeable", out string isMode2Changeable))
                {
                    widgetValue.IsMode2Changeable = Boolean.Parse(isMode2Changeable);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode3Visible", out string isMode3Visible))
                {
                    widgetValue.IsMode3Visible = Boolean.Parse(isMode3Visible);
                }
                if (generalWidgetMetadata.TryGetValue("iot.GeneralMode3Changeable", out string isMode3Changeable))
                {
                    widgetValue.IsMode3Changeable = Boolean.Parse(isMode3Changeable);
                }
            }

            return widgetValue;
        }
    }

}
