// Stand-in for the phone's application service: only the phone raises its events.
using System;

namespace Microsoft.Phone.Shell
{
	public class ActivatedEventArgs : EventArgs
	{
	}

	public class DeactivatedEventArgs : EventArgs
	{
	}

	public class PhoneApplicationService
	{
		public static readonly PhoneApplicationService Current = new();
		public event EventHandler<ActivatedEventArgs> Activated;
		public event EventHandler<DeactivatedEventArgs> Deactivated;
	}
}
