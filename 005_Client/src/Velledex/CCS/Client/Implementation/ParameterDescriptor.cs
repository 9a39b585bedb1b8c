namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Describes a member parameter, with its values held as StringOrStatusT.
    /// </summary>
    public class ParameterDescriptor : MemberParameterT
    {
        /// <summary>
        /// Private storage for the description value.
        /// </summary>
        private readonly StringOrStatusT _description;

        /// <summary>
        /// Private storage for the unit value.
        /// </summary>
        private readonly StringOrStatusT _unit;

        /// <summary>
        /// Private storage for the minimum value.
        /// </summary>
        private readonly StringOrStatusT _minimum;

        /// <summary>
        /// Private storage for the maximum value.
        /// </summary>
        private readonly StringOrStatusT _maximum;

        /// <summary>
        /// Private storage for the IsWritable value.
        /// </summary>
        private readonly bool _isWritable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterDescriptor" /> class
        /// from the supplied object.
        /// </summary>
        /// <param name="cloneExisting">The existing member parameter t object.</param>
        /// <param name="maximum">The supplied maximum.</param>
        /// <param name="minimum">The supplied minimum.</param>
        /// <param name="unit">The supplied unit.</param>
        /// <param name="description">The supplied description.</param>
        /// <param name="isWritable">Whether it is writable.</param>
        public ParameterDescriptor(MemberParameterT cloneExisting, StringOrStatusT maximum, StringOrStatusT minimum, StringOrStatusT unit, StringOrStatusT description, bool isWritable) :
            base(cloneExisting)
        {
            // The inherited members come from cloneExisting through the base constructor, and
            // these arguments are stored as given. Maximum comes before minimum in the parameter
            // list, so positional callers must keep that order.
            _maximum = maximum;
            _minimum = minimum;
            _unit = unit;
            _description = description;
            _isWritable = isWritable;
        }

        /// <summary>
        /// Returns the description.
        /// </summary>
        /// <returns>The description.</returns>
        public object GetDescription()
        {
            // Each getter returns whatever GetValue yields, typed as object, so callers check the
            // runtime type before use. The same holds for unit, minimum and maximum.
            return _description.GetValue();
        }

        /// <summary>
        /// Returns the unit.
        /// </summary>
        /// <returns>The unit.</returns>
        public object GetUnit()
        {
            return _unit.GetValue();
        }

        /// <summary>
        /// Returns the minimum.
        /// </summary>
        /// <returns>The minimum.</returns>
        public object GetMinimum()
        {
            return _minimum.GetValue();
        }

        /// <summary>
        /// Returns the maximum.
        /// </summary>
        /// <returns>The maximum.</returns>
        public object GetMaximum()
        {
            return _maximum.GetValue();
        }

        /// <summary>
        /// Whether this parameter is writable.
        /// </summary>
        /// <returns>Whether this parameter is writable.</returns>
        public bool IsWritable()
        {
            // Writability is fixed at construction and, unlike the other values, carries no
            // status.
            return _isWritable;
        }
    }
}
