/*
 * Copies a native tagFUNCTIONINFO's fields into a managed FunctionInfo through an unsafe pointer.
 */
namespace BriteRex
{
	public partial class FunctionInfo
	{
		public unsafe FunctionInfo(tagFUNCTIONINFO* pFuncInfo)
		{
			this.lpstrName = pFuncInfo->lpstrName;
			this.lpstrParameters = pFuncInfo->lpstrParameters;
			this.lpstrDescription = pFuncInfo->lpstrDescription;
			this.lpfnMyCFunction = pFuncInfo->lpfnMyCFunction;
			this.returnType = pFuncInfo->returnType;
			this.nArgs = pFuncInfo->nArgs;
			this.argType = new uint[10];
			// Only the first nArgs types are copied; nArgs must not exceed 10, and unused slots
			// stay zero.
			for (uint i = 0; i < this.nArgs; i++)
			{
				this.argType[i] = pFuncInfo->argType[i];
			}
		}
	}
}
