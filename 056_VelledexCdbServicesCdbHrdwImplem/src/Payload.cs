namespace Velledex.CdbServices.CdbHrdwImplementation
{
    /// <summary>
    /// Limits and loop values used when the terminal pairs are measured before a configuration.
    /// </summary>
    public static class Payload
    {
        // Range check limits (converter counts) that let any voltage pass.
        public const short EMABVAL_VOLT_MIN = short.MinValue;
        public const short EMABVAL_VOLT_MAX = short.MaxValue;

        // Below this many volts a FF or HART segment counts as low voltage.
        public const float FF_VOLT_MIN = 9.0f;

        // Loop resistors (ohms); volts / ohms * SCALING_VALUE gives milliamps.
        public const float HART_EXT_RESISTOR = 250.0f;
        public const float HART_1K_ONE_RESIST = 1000.0f;
        public const float HART_167_RESIST = 167.0f;
        public const float SCALING_VALUE = 1000.0f;

        // Time (ms) a HART output is given to drop to its loop voltage.
        public const int MIN_HART_OUT = 1000;
    }
}
