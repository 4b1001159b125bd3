using Prism.Interactivity.InteractionRequest;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// Base of the view models and of FolderDiff: notification and confirmation requests, made on
	/// first use, and the progress of a running job, whose changes are raised again here under the
	/// same names.
	/// </summary>
	public abstract class ExtendedBaseInfo : BaseNotify
	{
		//--------------------------------------------------------------------------
		protected InteractionRequest<Confirmation> _Confirm;
		InteractionRequest<Notification> _Notify;
		//--------------------------------------------------------------------------
		public InteractionRequest<Confirmation> Confirm => _Confirm ??= new InteractionRequest<Confirmation>();
		//--------------------------------------------------------------------------
		public InteractionRequest<Notification> Notify => _Notify ??= new InteractionRequest<Notification>();
		//--------------------------------------------------------------------------
		public bool IsConfirmAlive => _Confirm != null;
		//--------------------------------------------------------------------------
		public bool IsNotifyAlive => _Notify != null;
		//--------------------------------------------------------------------------
		public ProgressStatus WaitForProcess { get; } = new ProgressStatus();
		//--------------------------------------------------------------------------
		protected ExtendedBaseInfo()
		{
			WaitForProcess.PropertyChanged += (sender, e) => OnPropertyChanged(e.PropertyName);
		}
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
