namespace BriteRex
{
    /// <summary>
    /// Holds one function's description from the native library; string fields point to native
    /// memory.
    /// </summary>
    public partial class FunctionInfo
    {
        public unsafe sbyte* lpstrName;            //function name
        public unsafe sbyte* lpstrParameters;	    //function parameters stored separated by commas
        public unsafe sbyte* lpstrDescription;     //function description
        public unsafe void* lpfnMyCFunction;       //function address
        public uint returnType;		            //return type
        /// <summary>
        /// Argument count; argType should hold this many entries.
        /// </summary>
        public uint nArgs;
        public uint[] argType;
    }
}
