using System.Runtime.InteropServices;

namespace BriteRex
{
    /// <summary>
    /// One function's description as the native library lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct tagFUNCTIONINFO
    {
        public sbyte* lpstrName;            //function name
        public sbyte* lpstrParameters;      //function parameters stored separated by commas
        public sbyte* lpstrDescription;     //function description
        public void* lpfnMyCFunction;       //function address
        public uint returnType;             //return type
        public uint nArgs;
        public fixed uint argType[10];
    }
}
