namespace PelteLin.NET
{
    /// <summary>
    /// Constants shared by the service and the administration site.
    /// </summary>
    public static class SWConst
    {
        /// <summary>
        /// The key types of an activation (tblWASActivation.Keytype), as plain ints so that they
        /// can be assigned where an int is expected.
        /// </summary>
        public static class myKeyType
        {
            ///<summary>activation key</summary>
            public const int AKey = 1;
            ///<summary>manual (module) activation, serial numbers</summary>
            public const int MAKey = 2;
            ///<summary>licence information (verification) key</summary>
            public const int LIKey = 3;
        }
    }
}
