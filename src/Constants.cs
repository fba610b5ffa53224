/*
 * Holds values shared across the app: a quality-of-service level, the variable type names treated
 * as numeric, the map from icon keys to image files, layout flags, the custom link scheme, an iOS
 * documents path placeholder and the app's colors. App reads TabletMode to pick the tablet or
 * phone page layout and uses the red color for navigation bars.
 */
namespace TcIoTCommunicator
{
    public static class Constants
    {
        /// <summary>
        /// A const, so its value is copied into each assembly that uses it when that assembly is
        /// compiled.
        /// </summary>
        public const byte QoS = 1;

        /// <summary>
        /// Read-only wrapper, so adding to it throws NotSupportedException. Contains compares with
        /// default string equality, which is case-sensitive, so "Int" would not match "INT".
        /// </summary>
        public static readonly IList<string> SupportedNumericVariables = new List<string> { "BYTE", "INT", "DINT", "DWORD", "REAL", "LREAL", "UDINT" }.AsReadOnly();
        /// <summary>
        /// Maps icon keys to image file names, with case-sensitive keys. Some keys share one file:
        /// Fan and Fan_Green both map to fan_black.png, Heat_Red uses heat_black.png, and two keys
        /// share twincat_cube.png.
        /// </summary>
        private static Dictionary<string, string> supportedDeviceIcons_Black = new Dictionary<string, string>()
        {
            {"Baby", "baby_black.png" },
            {"Bath", "bath_black.png" },
            {"Beach", "beach_black.png" },
            {"Bed", "bed_black.png" },
            {"Bell", "bell_black.png" },
            {"Blinds", "blinds_black.png" },
            {"Blinds_0", "blinds_0_black.png" },
            {"Blinds_25", "blinds_25_black.png" },
            {"Blinds_50", "blinds_50_black.png" },
            {"Blinds_75", "blinds_75_black.png" },
            {"Car", "car_black.png" },
            {"Charging_Station", "charging_station_black.png" },
            {"Clapboard", "clapboard_black.png" },
            {"Clock", "clock_black.png" },
            {"Clothes_Hook", "clothes_hook_black.png" },
            {"Cloud_Moon", "cloud_moon_black.png" },
            {"Cloud_Sun", "cloud_sun_black.png" },
            {"Co2", "co2_black.png" },
            {"Co2_Filled", "co2_filled_black.png" },
            {"Color_Palette", "color_palette_black.png" },
            {"Default", "twincat_cube.png" },
            {"Desk_Lamp", "desk_lamp_black.png" },
            {"Dining", "dining_black.png" },
            {"Door_Closed", "door_closed_black.png" },
            {"Door_Open", "door_open_black.png" },
            {"Droplet", "droplet_black.png" },
            {"Fan", "fan_black.png" },
            {"Fan_Green", "fan_black.png" },
            {"Fitness", "fitness_black.png" },
            {"Floor", "floor_black.png" },
            {"Floor_Lamp", "floor_lamp_black.png" },
            {"Garage", "garage_black.png" },
            {"Garden", "garden_black.png" },
            {"Gate", "gate_black.png" },
            {"Gear", "gear_black.png" },
            {"Guest", "guest_black.png" },
            {"Heat", "heat_black.png" },
            {"Heat_Red", "heat_black.png" },
            {"Home_Theater", "home_theater_black.png" },
            {"House", "house_black.png" },
            {"Key", "key_black.png" },
            {"Kitchen", "kitchen_black.png" },
            {"Laundry", "laundry_black.png" },
            {"Lightbulb", "lightbulb_black.png" },
            {"Lightning", "lightning_black.png" },
            {"Light_Group", "lights_group_black.png" },
            {"Lock", "lock_black.png" },
            {"Motion", "motion_black.png" },
            {"Music_Note", "music_note_black.png" },
            {"PC", "pc_black.png" },
            {"Plug", "plug_black.png" },
            {"Room", "room_black.png" },
            {"Shirt", "shirt_black.png" },
            {"Snowflake", "snowflake_black.png" },
            {"Snowflake_Blue", "snowflake_black.png" },
            {"Sofa", "sofa_black.png" },
            {"Storage", "storage_black.png" },
            {"Switch", "switch_black.png" },
            {"Teddy", "teddy_black.png" },
            {"Temperature", "temperature_black.png" },
            {"Terrace", "terrace_black.png" },
            {"Toilet", "toilet_black.png" },
            {"Toilet_Paper", "toilet_paper_black.png" },
            {"Tools", "tools_black.png" },
            {"TwinCAT", "twincat_cube.png" },
            {"Unlock", "unlock_black.png" },
            {"Window_Closed", "window_closed_black.png" },
            {"Window_Open", "window_open_black.png" },
        };

        /// <summary>
        /// Refers to the same dictionary instance, so a change made through either name shows in
        /// the other. Being a public field, it can also be pointed at another map.
        /// </summary>
        public static Dictionary<string, string> SupportedDeviceIcons = supportedDeviceIcons_Black;

        /// <summary>
        /// Tablets and desktops both count as tablet mode. The value is worked out again on every
        /// read from the current device idiom.
        /// </summary>
        public static bool TabletMode => DeviceInfo.Idiom == DeviceIdiom.Tablet || DeviceInfo.Idiom == DeviceIdiom.Desktop;

        public static bool TabletCompactMode { get; set; } = false;

        /// <summary>
        /// Holds only the scheme name, with no "://" part.
        /// </summary>
        public const string CustomUrlAppScheme = "tciotcommunicator";

        /// <summary>
        /// A static field rather than a const, so code can change it at runtime.
        /// </summary>
        public static string iOS_MyDocumentsPlaceholder = "/iOS_MyDocumentsFolder";

        /// <summary>
        /// Each color property builds a new Color from its hex string on every read; App uses this
        /// red for the navigation bar background.
        /// </summary>
        public static Color Color_PrivalixRed => Color.FromArgb("#EF0000");

        public static Color Color_PrivalixDarkGray => Color.FromArgb("#666666");

        public static Color Color_PrivalixMidGray => Color.FromArgb("#AEB3B8");

        public static Color Color_PrivalixLightGray => Color.FromArgb("#E5E9EC");

        public static Color Color_AppOnlineGreen => Color.FromArgb("#00AB00");
    }
}
