// Stand-in for the worksheet host's types (SMath.*), which no registry serves: only the members
// that the plug-in, the bridge and the example call.
using System;
using SMath.Math.Numeric;

namespace SMath.Manager
{
    public interface IPluginMathNumericEvaluation : IDisposable
    {
        void Initialize();
        TermInfo[] GetTermsHandled(SessionProfile sessionProfile);
        bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result);
    }

    public class SessionProfile
    {
    }

    public enum TermType
    {
        Function
    }

    public class Term
    {
        public Term(string text, TermType type, int argsCount) {
            Text = text;
            Type = type;
            ArgsCount = argsCount;
        }

        public string Text { get; }
        public TermType Type { get; }
        public int ArgsCount { get; }
    }

    public class TermInfo : Term
    {
        public TermInfo(string text, TermType type, int argsCount, string description) : base(text, type, argsCount) {
            Description = description;
        }

        public string Description { get; }
    }
}

namespace SMath.Math.Numeric
{
    /// <summary>
    /// One complex number.
    /// </summary>
    public struct TNumber
    {
        public TNumber(double re, double im) {
            Re = re;
            Im = im;
        }

        public double Re;
        public double Im;
    }
}
