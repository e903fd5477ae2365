/*
 * Fixed names used to find the plug-in entry point. The composed constants yield
 * MxTrayPlugIn.PlugInInterface and MxTrayPlugIn.PlugInInterface.AttachPlugin.
 */
using System.Runtime.InteropServices;

namespace MxTrayPlugIn
{
	[ComVisible(true)]
	public sealed class PlugIn
	{
		public const string InvokeNamespace = "MxTrayPlugIn";
		public const string InvokeClassName = "PlugInInterface";
		public const string InvokeMethod = "AttachPlugin";
		public const string InvokeFullClassName = InvokeNamespace + "." + InvokeClassName;
		public const string InvokeFullMethodName = InvokeFullClassName + "." + InvokeMethod;
	}
}
