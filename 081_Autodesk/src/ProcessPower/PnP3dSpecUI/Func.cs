/*
 * Declares a parameterless delegate type that returns nothing, for code to invoke.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
	public delegate void Func();
}
