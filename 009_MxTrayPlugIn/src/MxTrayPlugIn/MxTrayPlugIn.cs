using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace MxTrayPlugIn
{
    // Error levels of the PlugIn
	public enum Levels { DebugOnly = 0, Information = 1, Warning = 2, Error = 3, NoProblem = 4, Critical = 5 };
	// Mode of the MxTray Tooltip
	public enum ShowModes { Normal = 0, Turbo = 1, Hint = 2 };

	// Interface to all PlugIns
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPlugIn
	{
		string Name { get; }
		string Description { get; }
		bool SharedExecution { get; }
		/// <summary>
		/// Takes an identifying string and returns the plug-in's answer. The exchange is defined by
		/// the host.
		/// </summary>
		string Authenticate(string identify);
		Settings Settings { get; }
	}

	// Interface to all Input PlugIns
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface InputPlugIn : IPlugIn
	{
		/// <summary>
		/// How often the host runs ExecuteTest.
		/// </summary>
		Interval Interval { get; }
		IEnumerable<Result> ExecuteTest();
		Result ExecuteResolve(Result result);
	}

	// Interface to all Output PlugIns
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface OutputPlugIn : IPlugIn
	{
		/// <summary>
		/// resolveCallback lets an output plug-in pass a result back to be resolved by the sender.
		/// </summary>
		void OutputData(InputPlugIn sender, IEnumerable<Result> result, Action<Result> resolveCallback);
	}

	// Interface to all Notification PlugIns
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface NotificationPlugIn : IPlugIn
	{
		event EventHandler<EventArgs<Notification>> Notify;
		void DeviceArrivedNotify(string drive);
		void DeviceRemovedNotify(string drive);
	}


	// Interfaces for the extended PlugIns
	public interface ExtendedPlugIn : IPlugIn
	{
		/// <summary>
		/// Extended plug-ins receive callbacks instead of exposing a Notify event as
		/// NotificationPlugIn does.
		/// </summary>
		void SetNotificationCallback(Action<Notification> notificationCallback);
		void DeviceArrivedNotify(string drive);
		void DeviceRemovedNotify(string drive);
		void SetSilentCallback(Action<bool> silentCallback);
		event EventHandler ShowSettings;
	}
	public interface ExtendedOutputPlugIn : IPlugIn
	{
		/// <summary>
		/// Asks the host to change the tooltip display mode.
		/// </summary>
		event EventHandler<EventArgs<ShowModes>> SwitchMode;
		event EventHandler ShowSettings;
	}

}
