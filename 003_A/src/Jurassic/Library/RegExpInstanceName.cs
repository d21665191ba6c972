namespace Jurassic.Library
{
    /// <summary>
    /// Represents one of the instance names of the built-in RegExp type.
    /// </summary>
    internal class RegExpInstanceName : TypeName
    {
        /// <summary>
        /// The primitive name of this type name.
        /// </summary>
        private string primitiveName;

        /// <summary>
        /// Private constructor, prevents any other class from instantiating.
        /// </summary>
        private RegExpInstanceName(string primitiveName)
        {
            // Rejecting null here means PrimitiveTypeName never returns null.
            if (primitiveName == null)
                throw new System.ArgumentNullException("primitiveName");
            // The setter is private, so the name never changes after construction.
            this.PrimitiveName = primitiveName;
        }

        /// <summary>
        /// Gets an object that represents the RegExp type.
        /// </summary>
        public static readonly RegExpInstanceName Instance = new RegExpInstanceName("RegExp");

        /// <summary>
        /// Gets the primitive name of this type name.
        /// </summary>
        public string PrimitiveName
        {
            get { return this.primitiveName; }
            private set { this.primitiveName = value; }
        }

        /// <summary>
        /// Gets the primitive name of this type name.
        /// </summary>
        public override string PrimitiveTypeName
        {
            get { return this.PrimitiveName; }
        }

        /// <summary>
        /// Gets an object that represents the given primitive name.
        /// </summary>
        /// <param name="primitiveName">The primitive name to lookup.</param>
        /// <returns>An object that represents the given primitive name.</returns>
        public static RegExpInstanceName Lookup(string primitiveName)
        {
            // Only the standard name returns the shared Instance, so callers comparing by
            // reference see it as one object; every other name gets a new object on each call, and
            // a null name reaches the constructor and throws.
            if (primitiveName == "RegExp")
                return Instance;
            return new RegExpInstanceName(primitiveName);
        }
    }
}
