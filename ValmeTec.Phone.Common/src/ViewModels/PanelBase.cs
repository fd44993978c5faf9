using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Phone.Controls;
using Platform.Logging;
using Platform.Networking;

namespace ValmeTec.Phone.Common.ViewModels
{
	/// <summary>
	/// Base class for any panel viewmodel, defines load/refresh methods, initialization and
	/// panel states
	/// </summary>
	public abstract class PanelBase : ViewModelBase, IPanelViewModel
	{
		/// <summary>
		/// State starts as Ready, so the first change to Loading adds a progress event.
		/// </summary>
		private PanelState state = PanelState.Ready;
		private string id = string.Empty;
		protected IProgressService ProgressService;
		protected ILoggingService panelLogger;
		private bool bindStateToProgress;
		private string title;

		/// <summary>
		/// Gets and sets current panel state.
		/// </summary>
		public PanelState State
		{
			get
			{
				return this.state;
			}
			set
			{
				// This must run before SetProperty because it compares the old State with the new
				// one.
				if (bindStateToProgress)
				{
					BindStateToProgress(this.State, value);
				}

				SetProperty(ref this.state, value);
			}
		}

		/// <summary>
		/// Gets and sets panel title.
		/// <seealso cref="PanoramaView"/>
		/// </summary>
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				SetProperty(ref this.title, value);
			}
		}

		/// <summary>
		/// Gets and sets panel Id.
		/// </summary>
		public string Id
		{
			get
			{
				return this.id;
			}
			set
			{
				SetProperty(ref this.id, value);
			}
		}

		public RelayCommand PanelRefreshCommand { get; private set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected PanelBase(bool bindStateToProgress = true)
		{
			// When false, State changes never touch the progress service. The refresh wrapper
			// still adds and removes its own event.
			this.bindStateToProgress = bindStateToProgress;
			this.ProgressService = ApplicationService.Container.Resolve<IProgressService>();

			// The command ignores its parameter and is always enabled.
			this.PanelRefreshCommand = new RelayCommand(p => this.PanelRefresh());
			// The logger is resolved with the runtime subclass type, not PanelBase.
			this.panelLogger = ApplicationService.Container.Resolve<ILoggingService, Type>(this.GetType());
		}

		private void BindStateToProgress(PanelState prevState, PanelState newState)
		{
			// Only moves into or out of Loading touch the progress service. Entering Loading adds
			// one event and leaving it removes one; Ready to Error does nothing.
			if (prevState == PanelState.Loading && newState != PanelState.Loading)
			{
				this.ProgressService.RemoveEvent();
			}
			else if (prevState != PanelState.Loading && newState == PanelState.Loading)
			{
				this.ProgressService.AddEvent();
			}
		}

        /// <summary>
        /// Load method, to be overriden in child classes.
        /// </summary>
        public virtual void PanelLoad()
        {

        }

		/// <summary>
		/// Refresh method must be overriden in child classes.
		/// </summary>
		public virtual void PanelRefresh()
		{

		}

		/// <summary>
		/// Exceptions from the loader are caught and always end in Error, whatever the network
		/// state. They never reach the caller.
		/// </summary>
		protected async Task PanelLoadWrapper(Func<Task> dataLoadMethod)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			this.panelLogger.LogInfo("Load start");
			// Loading is set before the await, so the progress event is added before the load
			// starts.
			this.State = PanelState.Loading;


			try
			{
				await dataLoadMethod();

				this.State = PanelState.Ready;
				this.panelLogger.LogInfo("Load successful");
			}
			catch (Exception ex)
			{
				this.State = PanelState.Error;
				this.panelLogger.LogException("Load exception", ex);
			}

			stopwatch.Stop();
			this.panelLogger.LogPerf(string.Format("Load finished in: {0} milliseconds", stopwatch.ElapsedMilliseconds));
		}

		/// <summary>
		/// Generic Network wrapper
		/// </summary>
		/// <param name="dataLoadMethod"></param>
		/// <returns></returns>
		protected async Task NetworkPanelLoadWrapper(Func<Task> dataLoadMethod)
		{
			// For loaders that signal failure only by throwing: finishing normally counts as
			// success.
			await NetworkPanelLoadWrapper(async () =>
			{
				await dataLoadMethod();

				// it's well known that dataLoadMethod() for most panels return true 99% of time otherwise throws expetions
				// let's have a return here to allow dev explicitly return false in the panels-specific wrapper
				return true;
			});
		}

		/// <param name="dataLoadMethodWithValidation">returns true when data loaded/validated successfuly </param>
		protected async Task NetworkPanelLoadWrapper(Func<Task<bool>> dataLoadMethodWithValidation)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			this.panelLogger.LogInfo("Load start");
			this.State = PanelState.Loading;

			var isSuccessful = false;

			try
			{
				// A false result is handled the same way as a thrown exception.
				isSuccessful = await dataLoadMethodWithValidation();
			}
			catch (Exception ex)
			{
				isSuccessful = false;

				// data loaded or config is failed, errors are properly handled in each panel
				this.panelLogger.LogException("Load exception", ex);
			}

			if (isSuccessful)
			{
				this.State = PanelState.Ready;
				this.panelLogger.LogInfo("Load successful");
			}
			else
			{
				// Failure becomes OfflineError if the network is down when this is checked,
				// otherwise Error. Either way OnResume and OnConnected will refresh.
				this.State = NetworkManager.Instance.IsNetworkAvailable ? PanelState.Error : PanelState.OfflineError;
				this.panelLogger.LogInfo("Load fail");
			}

			stopwatch.Stop();
			this.panelLogger.LogPerf(string.Format("Load finished in: {0} milliseconds", stopwatch.ElapsedMilliseconds));
		}

		protected async Task NetworkPanelRefreshWrapper(Func<Task> dataRefreshMethod)
		{
			await NetworkPanelRefreshWrapperAsync(async () =>
			{
				await dataRefreshMethod();

				// it's well known that dataLoadMethod() for most panels return true 99% of time otherwise throws expetions
				// let's have a return here to allow dev explicitly return false in the panels-specific wrapper
				return true;
			});
		}

		/// <summary>
		/// Refresh never sets Loading, so the panel keeps its current content and State until the
		/// result is known. Progress is shown through its own add/remove pair.
		/// </summary>
		protected async Task NetworkPanelRefreshWrapperAsync(Func<Task<bool>> dataRefreshMethod)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			this.panelLogger.LogInfo("Refresh start");

			var isSuccessful = false;

			try
			{
				ProgressService.AddEvent();

				isSuccessful = await dataRefreshMethod();
			}
			catch (Exception ex)
			{
				isSuccessful = false;

				// data loaded or config is failed, errors are properly handled in each panel
				this.panelLogger.LogException("Refresh exception", ex);
			}
			finally
			{
				// finally removes the progress event even when the refresh throws, keeping adds
				// and removes paired.
				ProgressService.RemoveEvent();
			}

			if (isSuccessful)
			{
				this.State = PanelState.Ready;
				this.panelLogger.LogInfo("Refresh successful");
			}
			else
			{
				this.State = NetworkManager.Instance.IsNetworkAvailable ? PanelState.Error : PanelState.OfflineError;
				this.panelLogger.LogInfo("Refresh fail");
			}

			stopwatch.Stop();
			this.panelLogger.LogPerf(string.Format("Refresh finished in: {0} milliseconds", stopwatch.ElapsedMilliseconds));
		}

		/// <summary>
		/// Called when view is created/navigated to
		/// </summary>
		public virtual void OnInitialize()
		{
		}

		/// <summary>
		/// Called when view is unpinned from a tab
		/// </summary>
		public virtual void OnReturn()
		{
		}

		/// <summary>
		/// Called when view is Resumed, refreshes the view if it's in error state(Error/OfflineError)
		/// </summary>
		public virtual void OnResume()
		{
			this.RefreshIfError();
		}

		/// <summary>
		/// Called when view is Suspended
		/// </summary>
		public virtual void OnSuspend()
		{
		}

		/// <summary>
		/// Called when network is available, refreshes the view if it's in error state(Error/OfflineError)
		/// </summary>
		public virtual void OnConnected()
		{
			this.RefreshIfError();
		}

		/// <summary>
		/// Called when network is not available
		/// </summary>
		public virtual void OnDisconnected()
		{
		}

		private void RefreshIfError()
		{
			// Loading also counts as not Ready, so a resume or reconnect during a load starts a
			// refresh.
			if (this.State != PanelState.Ready)
			{
				// Panels implementing IVirtualized skip the refresh while IsVirtualized is true.
				var virtualized = this as ValmeTec.Phone.Controls.IVirtualized;
				if (virtualized != null && virtualized.IsVirtualized)
				{
					// don't refresh the detail panel
					// unless it's virtualized
					return;
				}

				this.PanelRefresh();
			}
		}

		/// <summary>
		/// Determines whether this instance and a specified object, which must also be a <see cref="T:PanoramaItem"/> object, have the same value. 
		/// </summary>
		/// <returns>
		/// true if obj is a <see cref="T:PanoramaItem"/> and its <see cref="PanoramaItem.Header"/> value is the same as this instance; otherwise, false.
		/// </returns>
		/// <param name="obj">The <see cref="T:Platform.ViewModels.ViewModelBase"/> to compare to this instance. </param>
		public override bool Equals(object obj)
		{
			// base.Equals compares references, so this is true only when the item's Header is this
			// exact view model.
			var panoramaItem = obj as PanoramaItem;
			if (panoramaItem != null)
			{
				return base.Equals(panoramaItem.Header);
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer that is the hash code for this instance.
		/// </returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}
}
