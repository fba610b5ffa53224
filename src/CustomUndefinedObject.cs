namespace TcIoTCommunicator
{
    //https://github.com/dotnet/maui/issues/5862
    //Quick fix for XamlParse-Issue because of generic named Undefined-View in current MAUI Version (9.0.100),
    //Custom name is needed for solving this problem
    public class CustomUndefinedObject
    {
        /// <summary>
        /// Set by callers. Reading it while null makes ToString return null and makes Equals or
        /// GetHashCode throw.
        /// </summary>
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Two instances are equal when their Value strings are equal, using ordinal string
        /// comparison.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not CustomUndefinedObject other)
                return false;
            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
