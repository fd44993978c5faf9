using System;

using Platform.Configuration;
using Platform.Configuration.Manifest;

namespace Platform
{
	/// <summary>
	/// This class will un-require the necessity of having todo a using statement
	/// to use the properties here.
	/// </summary>
	public static class ServicesAccessor
	{
		#region Public Members
		/// <summary>
		/// Gets the Process.
		/// </summary>
		/// <value>
		/// The Process.
		/// </value>
		public static Process Process
		{
			get
			{
				// Forwards to the singleton on every read, so all callers share one Process
				// instance.
				return Process.Instance;
			}
		}

		/// <summary>
		/// Gets the Custom Server Dictionary Configuration item.
		/// </summary>
		/// <value>
		/// The Custom Server Dictionary Configuration item.
		/// </value>
		public static DictionaryConfigurationItem Configuration
		{
			get
			{
				// Read through ConfigurationManager on each access; nothing is cached here, so
				// callers always see the current Custom item.
				return ConfigurationManager.Custom;
			}
		}

		/// <summary>
		/// Boolean Property indicating whether Configuration is initialized.
		/// </summary>
		/// <value>
		/// True if Configuration is initialized and false otherwise.
		/// </value>
		public static bool IsConfigurationInitialized
		{
			get
			{
				return ConfigurationManager.Instance.IsInitialized;
			}
		}

		/// <summary>
		/// Gets the Application Manifest.
		/// </summary>
		/// <value>
		/// The Application Manifest.
		/// </value>
		public static AppManifest Manifest
		{
			get
			{
				return ConfigurationManager.Manifest;
			}
		}
		#endregion
	}
}
