namespace ValmeTec.Phone.Common.ViewModels
{
	/// <summary>
	/// Indicates the state of the panel
	/// </summary>
	public enum PanelState
	{
		/// <summary>
		/// Panel is loading, content not available
		/// </summary>
		Loading,

		/// <summary>
		/// Panel is ready, content is available
		/// </summary>
		Ready,

		/// <summary>
		/// An exception is occurred, content is not available, 
		/// network is available, panel refreshes automatically when network is connected
		/// </summary>
		Error = 4,

		/// <summary>
		/// Network is no available in the moment of the load/refresh request
		/// panel refreshes automatically when network is connected
		/// </summary>
		NoConnection
	}
}
