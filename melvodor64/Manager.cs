/*
 * Reads the native library's function table on Initialize, keeping each entry's managed view
 * alongside a TermInfo for the host to list, and later evaluates a call by matching an entry on
 * name and argument count, copying the arguments into complex slots and calling the native
 * pointer. Initialize and FreeResources clear the two shared static lists, so reloading does not
 * duplicate entries. NumericEvaluation returns false when no entry matches and throws when the
 * native function returns nonzero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SMath.Manager;
using SMath.Math.Numeric;

namespace BriteRex
{
    /// <summary>
    /// The bridge to the native MELVODOR library, which the plug-in calls by reflection.
    /// </summary>
    public static class Manager
    {
        /// <summary>
        /// Filled in step with FunctionInfos, one entry per native function and in table order.
        /// </summary>
        public static List<TermInfo> TermInfos = new List<TermInfo>();
        private static readonly List<FunctionInfo> FunctionInfos = new List<FunctionInfo>();

        private struct Complex
        {
            public double Re, Im;
        }

        // cdecl: the caller clears the stack, so passing all ten argument slots serves every arity.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate int MelvodorFunction(Complex* result, Complex* a1, Complex* a2, Complex* a3, Complex* a4, Complex* a5, Complex* a6, Complex* a7, Complex* a8, Complex* a9, Complex* a10);

        [DllImport("melvodor", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe tagFUNCTIONINFO* GetFunctionTable(out int count);

        public static unsafe void Initialize() {
            // Clears earlier entries first, so calling Initialize twice lists each function once.
            FreeResources();
            int count;
            var table = GetFunctionTable(out count);
            for (var i = 0; i < count; i++) {
                var info = new FunctionInfo(table + i);
                FunctionInfos.Add(info);
                TermInfos.Add(new TermInfo(new string(info.lpstrName), TermType.Function, (int)info.nArgs, new string(info.lpstrDescription)));
            }
        }

        public static unsafe bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result) {
            // Both name and count must match, so csum asked with one argument finds nothing and
            // returns false.
            var found = FunctionInfos.Find(f => new string(f.lpstrName) == value.Text && f.nArgs == value.ArgsCount);
            if (found == null) {
                return false;
            }

            // The result, then the arguments.
            var values = new Complex[11];
            // Slot 0 stays zero for the result, so csum of 1+2i and 3-1i fills slots 1 and 2 and
            // leaves the rest zero.
            for (var i = 0; i < args.Length; i++) {
                values[i + 1] = new Complex { Re = args[i].Re, Im = args[i].Im };
            }

            var function = (MelvodorFunction)Marshal.GetDelegateForFunctionPointer((IntPtr)found.lpfnMyCFunction, typeof(MelvodorFunction));
            int error;
            // Pinning keeps the array in place while the native code writes through the pointers.
            fixed (Complex* v = values) {
                error = function(v, v + 1, v + 2, v + 3, v + 4, v + 5, v + 6, v + 7, v + 8, v + 9, v + 10);
            }

            // Low 16 bits: the error number; high 16 bits: the argument at fault.
            if (error != 0) {
                // A code of 65537 gives 65537 & 0xFFFF = 1 and 65537 >> 16 = 1, hence "error 1 in
                // argument 1".
                throw new Exception($"{value.Text}: error {error & 0xFFFF} in argument {error >> 16}");
            }

            result = new TNumber(values[0].Re, values[0].Im);
            return true;
        }

        /// <summary>
        /// Once both lists are empty, NumericEvaluation finds no entry and returns false.
        /// </summary>
        public static void FreeResources() {
            TermInfos.Clear();
            FunctionInfos.Clear();
        }
    }
}
